using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineMatchTests : ServerTest
{
    [Fact]
    public void AMatchDealsBidsPlaysScoresAndEndsWithTheWinnersCoins()
    {
        SignedInAsGuest();
        Game.Click("MainScreen/Online");
        Game.WaitFor(() => MultiPlayerManager.instance.roomPlayers.Count == 4);
        Assert.Equal("Bot 1", Game.TextOf("Player_1/Profile_Pannel/Canvas/Name"));
        PlayUntil(() => Game.Find("ScorePanel") != null);
        Game.Click("ScorePanel/Close");
        Game.Click("GameHud/Score");
        Assert.Equal("(Me)" + MultiPlayerManager.userName, Game.TextOf("ScorePanel/Row0/Name"));
        Assert.NotEqual("", Game.TextOf("ScorePanel/Row0/Round1"));
        Game.Click("ScorePanel/Close");
        PlayUntil(() => Game.Find("WinnerPanel") != null);
        Assert.Empty(Engine.Errors);
        Assert.Equal(4, UnityEngine.Debug.Lines.Count(l => l == "Interstitial ad shown: between-rounds"));
        int rank = MultiPlayerManager.instance.winningScoreList.FindIndex(w => w.peerID == MultiPlayerManager.PEER_ID.ToString());
        // Coins are read only after totalGamePlay reaches 1.
        Game.WaitFor(() => MultiPlayerManager.instance.totalGamePlay == 1);
        // The winner list index picks the payout: rank 0 gives 6500, rank 1 stays 5500, ranks 2
        // and 3 give 5000.
        Assert.Equal(5500 + new[] { 1000, 0, -500, -500 }[rank], MultiPlayerManager.instance.userCoin);
        Game.Click("WinnerPanel/Home");
        Game.WaitFor(() => Game.Find("MainScreen/Profile") != null);
        Game.Click("MainScreen/Profile");
        Assert.Equal("1", Game.TextOf("PlayerProfilePanel/GamesPlayed/Text"));
    }
}
