/*
 * Drives the offline game through its user interface. Each test begins a fresh app start with
 * Game.Start, clicks scene paths through Host, steps simulated time, and checks texts, PlayerPrefs
 * and manager statics. StartOffline passes the login panel and opens an offline table, and most
 * tests build on it. The first test and the language test stop at the main screen instead. Scores
 * are checked two ways: from a whole game played by the helper, and from totals written straight
 * into UIManager.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OfflineGameTests
{
    /// <summary>
    /// Seat i is the PlayerBehaviour on currentPlayers[i]; seat 0 is the hand the tests play
    /// themselves.
    /// </summary>
    static PlayerBehaviour Seat(int i) => CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>();

    static void StartOffline()
    {
        Game.Start();
        Game.Click("Skip");
        Game.Click("MainScreen/Offline");
    }

    [Fact]
    public void StartShowsTheMainScreenStoresFirstRunSettingsAndTheLoginPanelSkips()
    {
        Game.Start();
        // Start deleted the prefs file, so these values come from the first run, and each is
        // expected to be 1.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "music", "sound", "vibrate" }.Select(k => PlayerPrefs.GetInt(k)));
        Assert.NotNull(Game.Find("MainScreen/Offline"));
        Game.Click("LoginPanel/Skip");
        Assert.Null(Game.Find("LoginPanel"));

        // A signed-in user with no server: the loading bar, and Online disabled.
        PlayerPrefs.SetInt("isLoginWith", 2);
        // keepPrefs keeps the file holding the isLoginWith value just set. CARDGAME_SETTINGS is
        // still set, so Start keeps the settings with an empty server_url.
        Game.Start(keepPrefs: true);
        Assert.NotNull(Game.Find("Canvas/loadingProgressBar"));
        Assert.False(Game.Find("MainScreen/Online").GetComponent<Button>().interactable);
    }

    [Fact]
    public void AWholeOfflineGameEndsOnTheWinnerBoardRankedByTotalAndHomeReturns()
    {
        StartOffline();
        // The helper gives up after 40000 frames of 0.05 s, then fails on the missing winner
        // panel.
        Game.PlayOfflineUntilWinnerBoard();
        Assert.Empty(Engine.Errors);
        Assert.Equal("Round 5/5", Game.TextOf("GameHud/Round"));
        // The four points are read in display order, from ImagePlayer1 to ImagePlayer4.
        float[] points = Enumerable.Range(1, 4).Select(i => float.Parse(Game.TextOf("WinnerPanel/ImagePlayer" + i + "/Points"))).ToArray();
        // Matching the descending order checks the board is ranked highest first; equal totals
        // pass in either order.
        Assert.Equal(points.OrderByDescending(p => p), points);
        // 20 entries fit four players times five rounds, the "Round 5/5" checked above.
        Assert.Equal(20, UIManager.instance.playerScore.Count);
        Game.Click("WinnerPanel/Home");
        Game.Wait(0.1f);
        Assert.NotNull(Game.Find("MainScreen/Offline"));
    }

    [Fact]
    public void TheScoreTableShowsTheFinishedRoundAndCloses()
    {
        StartOffline();
        Game.Click("GameHud/Score");
        Game.Click("ScorePanel/Close");
        Assert.Null(Game.Find("ScorePanel"));
        // Bid and tricks are sampled before each step, so they still hold seat 0's round 1 values
        // on the frame the round counter moves on.
        int bid0 = 0, won0 = 0;
        // The loop stops when round leaves 1, or after 20000 frames.
        for (int i = 0; i < 20000 && UIManager.instance.round == 1; i++)
        {
            bid0 = Seat(0).chooseBid;
            won0 = Seat(0).bid;
            Engine.Step(0.05f);
            if (Game.Find("UserBidPanel/OK") != null) Game.Click("UserBidPanel/OK");
            if (CallBreakManager.turnIndex == 0 && CallBreakManager.isBidComplete && !CardBehaviour.oneClick)
                foreach (GameObject card in Seat(0).playerCard.ToList())
                    if (!CardBehaviour.oneClick && card.activeInHierarchy) Host.Click("Deck/" + card.name);
        }
        // Worked cases: bid 3 and won 3 gives 3; bid 4 and won 1 gives -4; bid 3 and won 5 builds
        // "3.2", parsed with the invariant culture so the dot reads as a decimal point.
        float expected = won0 == bid0 ? bid0 : won0 < bid0 ? -bid0 : float.Parse(bid0 + "." + (won0 - bid0), System.Globalization.CultureInfo.InvariantCulture);
        Assert.Equal(expected.ToString(), Game.TextOf("ScorePanel/Row0/Round1"));
        // After a single round the total equals the round's score.
        Assert.Equal(expected.ToString(), Game.TextOf("ScorePanel/Row0/Total"));
    }

    [Fact]
    public void BackAsksFirstNoKeepsTheGameYesGoesHomeAndOnTheMainScreenItQuits()
    {
        StartOffline();
        Game.Wait(0.1f);
        Game.Click("GameHud/Back");
        Game.Click("ConfirmationPanel/No");
        Game.Wait(0.1f);
        Assert.Null(Game.Find("ConfirmationPanel"));
        // The main screen staying absent shows that No left the game running.
        Assert.Null(Game.Find("MainScreen"));
        Game.Click("GameHud/Back");
        Game.Click("ConfirmationPanel/Yes");
        Game.Wait(0.1f);
        Assert.NotNull(Game.Find("MainScreen"));

        Game.Click("MainScreen/Quit");
        Assert.Equal("Quit the game?", Game.TextOf("ConfirmationPanelQuit/Title"));
        Game.Click("ConfirmationPanelQuit/Yes");
        // QuitRequested is the engine's record that the app asked to quit.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TableInfoShowsTheStakeAndPrizesAndOkCloses()
    {
        StartOffline();
        Game.Click("GameHud/TableInfo");
        // The offline table shows a stake and first prize of 0.
        Assert.Equal("0", Game.TextOf("TabelDataPanel/BetAmount/Image/Text"));
        Assert.Equal("0", Game.TextOf("TabelDataPanel/1stPrize/Image/Text"));
        Game.Click("TabelDataPanel/OK");
        Assert.Null(Game.Find("TabelDataPanel"));
    }

    [Fact]
    public void ALanguageButtonLoadsItsTextsAndThePanelCloses()
    {
        Game.Start();
        Game.Click("Skip");
        Game.Click("MainScreen/Language");
        Game.Click("LanguagePanel/Spanish");
        Assert.Equal("Jugar sin conexión", Game.TextOf("MainScreen/Offline/txt_offline"));
        // Switching back to English checks that the texts are reloaded each time, not only once.
        Game.Click("LanguagePanel/English");
        Assert.Equal("Play Offline", Game.TextOf("MainScreen/Offline/txt_offline"));
        Game.Click("LanguagePanel/Close");
        Assert.Null(Game.Find("LanguagePanel"));
    }

    [Fact]
    public void TheWinnerBoardShowsEachTotalToOneDecimalAndSharesTheStoreLink()
    {
        StartOffline();
        // Round points such as 3.2 and 1.1 add up with float error.
        float[] totals = { 3.2f + 1.1f + 3.1f + 2.2f + 1.1f, 0.1f + 0.1f, -3 + 2.1f + 1.1f, -2.1f };
        // Totals go straight into UIManager.totalScore, so no rounds need to be played.
        for (int i = 0; i < 4; i++) UIManager.instance.totalScore[i].totalPoints = totals[i];
        UIManager.instance.winnerBoard();
        // Worked sums: 3.2+1.1+3.1+2.2+1.1 is about 10.7 in float, and -3+2.1+1.1 is about 0.2.
        // Each total must come out rounded to one decimal.
        Assert.Equal(new[] { "10.7", "0.2", "0.2", "-2.1" }, Enumerable.Range(1, 4).Select(i => Game.TextOf("WinnerPanel/ImagePlayer" + i + "/Points")));
        Game.Click("WinnerPanel/Share");
        // The share link is found in Debug.Lines, which Start cleared, so only this run's lines
        // are searched.
        Assert.Contains(UnityEngine.Debug.Lines, l => l.StartsWith("Share: https://play.google.com/"));
    }
}
