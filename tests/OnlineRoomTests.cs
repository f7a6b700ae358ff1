using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineRoomTests : ServerTest
{
    static PlayerBehaviour Seat(int i) => CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>();

    /// <summary>Signed in and seated; with another person the room waits for them, then bots fill it and it deals.</summary>
    void Seated(double turnSeconds = 20, bool withOther = false)
    {
        // With another person, the server's wait is 1.5 s instead of 0.2 s, so the second socket
        // can join before bots fill the room.
        SignedInAsGuest(turnSeconds, withOther ? 1.5 : 0.2);
        Game.Click("MainScreen/Online");
        if (withOther)
        {
            // other is the ServerTest field, so Dispose closes this socket after the test.
            other = new RawPlayer(Game.Url);
            other.Send("{\"event\":\"joinRoom\"}");
        }
        // A 13-card hand in seat 0 shows that the deal has arrived.
        Game.WaitFor(() => MultiPlayerManager.instance.roomPlayers.Count == 4 && Seat(0).playerCard.Count == 13);
    }

    void OurPlayTurn() => Game.WaitFor(() =>
    {
        if (Game.Find("UserBidPanel/OK") != null) Game.Click("UserBidPanel/OK");
        // Done when seat 0 holds the turn, bidding is over and at least one card in hand has its
        // collider on.
        return MultiPlayerManager.CURRENT_TURN_ID_INDEX == 0 && !MultiPlayerManager.instance.isForBid && Seat(0).playerCard.Any(c => c.GetComponent<BoxCollider2D>().enabled);
    });

    [Fact]
    public void TableInfoShowsTheRoomsStakeAndAnotherSeatsProfileItsPlayer()
    {
        Seated();
        Game.Click("GameHud/TableInfo");
        // The room's stake is 500, first prize 1500 and second prize 500.
        Assert.Equal(new[] { "500", "1500", "500" }, new[] { "BetAmount", "1stPrize", "2ndPrize" }.Select(p => Game.TextOf("TabelDataPanel/" + p + "/Image/Text")));
        Game.Click("TabelDataPanel/OK");
        Game.Click("Player_2/Profile_Pannel/Canvas/Image");
        // currentPlayerTurnMap turns seat 2 into an index in roomPlayers.
        Assert.Equal(MultiPlayerManager.instance.roomPlayers[MultiPlayerManager.instance.currentPlayerTurnMap[2]].userName, Game.TextOf("PlayerProfilePanel/ImageProfilePanel/Name"));
        Assert.Equal("4500", Game.TextOf("PlayerProfilePanel/ImageProfilePanel/Coin/Text"));
    }

    [Fact]
    public void ChatShowsOverTheSendersSeatOnTheOtherScreen()
    {
        Seated(withOther: true);
        // other's seat is found by its peer_id, taken from the last roomPlayers message it
        // received.
        int otherSeat = Array.IndexOf(MultiPlayerManager.instance.currentPlayerTurnMap, (int)other.Last("roomPlayers")["peer_id"]);
        other.Send("{\"event\":\"chat\",\"emoji\":2}");
        Game.WaitFor(() => Game.Find("Player_" + otherSeat + "/Profile_Pannel/Canvas/ShowEmojis") != null);
        Assert.Equal("emoji 2", Game.Find("Player_" + otherSeat + "/Profile_Pannel/Canvas/ShowEmojis/Image").GetComponent<Image>().sprite.name);
        other.Send("{\"event\":\"chat\",\"message\":\"Hi there\"}");
        Game.WaitFor(() => Game.Find("Player_" + otherSeat + "/Profile_Pannel/Canvas/ShowMessages/Text") != null);
        Assert.Equal("Hi there", Game.TextOf("Player_" + otherSeat + "/Profile_Pannel/Canvas/ShowMessages/Text"));

        Game.Click("GameHud/Chat");
        Game.Click("ChatPanel/3");
        Game.Click("GameHud/Chat");
        Game.Click("ChatPanel/Message1");
        // Waits until both of the person's chat messages reach other: first the emoji, then the
        // text.
        Game.WaitFor(() => other.Received.Count(m => (string)m["event"] == "chat") == 2);
        Assert.Equal(3, (int)other.Received.First(m => (string)m["event"] == "chat")["emoji"]);
        Assert.Equal("Well played!", (string)other.Last("chat")["message"]);
        // The sender's own message also shows over seat 0.
        Assert.Equal("Well played!", Game.TextOf("Player_0/Profile_Pannel/Canvas/ShowMessages/Text"));
    }

    [Fact]
    public void LeavingAsksFirstThenBreaksTheRoomUpForTheOthers()
    {
        Seated(withOther: true);
        Game.Click("GameHud/Back");
        Game.Click("ConfirmationPanel/No");
        Assert.Null(Game.Find("ConfirmationPanel"));
        Game.Click("GameHud/Back");
        Game.Click("ConfirmationPanel/Yes");
        // Waits for two things: the person's main screen and other's roomBroken message.
        Game.WaitFor(() => Game.Find("MainScreen/Online") != null && other.Has("roomBroken"));
        Assert.EndsWith("left the table.", (string)other.Last("roomBroken")["message"]);
    }

    [Fact]
    public void WhenTheRoomBreaksUpSitAgainSeatsThePlayerAtANewTable()
    {
        Seated(withOther: true);
        other.Send("{\"event\":\"leaveRoom\"}");
        Game.WaitFor(() => Game.Find("SitAgainPanel/Yes") != null);
        Assert.EndsWith("left the table.", Game.TextOf("SitAgainPanel/ConfirmationText"));
        Game.Click("SitAgainPanel/Yes");
        Game.WaitFor(() => Game.Find("GameHud/Waiting") != null);
        Game.WaitFor(() => MultiPlayerManager.instance.roomPlayers.Count == 4 && Seat(0).playerCard.Count == 13);
        // The new table must not include other, matched by the user name from its profile message.
        Assert.DoesNotContain(MultiPlayerManager.instance.roomPlayers, p => p.userName == (string)other.Last("profile")["user_name"]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ARestartedAppRejoinsTheRunningMatchWithItsHandAndTableAndPlaysOnToTheWinners()
    {
        Seated();
        OurPlayTurn();
        Game.Click("Deck/" + Seat(0).playerCard.First(c => c.GetComponent<BoxCollider2D>().enabled).name);
        OurPlayTurn();
        // The hand is sorted because its order after rejoining may differ. The table cards are
        // compared in order.
        string[] hand = Seat(0).playerCard.Select(c => c.name).OrderBy(n => n).ToArray();
        string[] table = MultiPlayerGame.instance.cardsOnTableList.Select(c => c.name).ToArray();

        // CARDGAME_SETTINGS still points at the running server, so this restart stays online.
        // Prefs are kept, so the sign-in is kept too.
        Game.Start(keepPrefs: true);
        Game.WaitFor(() => Game.Find("MainScreen/Profile") != null);
        Game.Click("MainScreen/Online");
        Game.WaitFor(() => Seat(0).playerCard.Count > 0);
        Assert.Equal(hand, Seat(0).playerCard.Select(c => c.name).OrderBy(n => n).ToArray());
        Assert.Equal(table, MultiPlayerGame.instance.cardsOnTableList.Select(c => c.name).ToArray());
        Assert.All(MultiPlayerGame.instance.cardsOnTableList, c => Assert.True(c.activeInHierarchy));
        PlayUntil(() => Game.Find("WinnerPanel") != null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TimeAwayFromTheAppComesOffTheTurnTimerOnce()
    {
        Seated();
        OurPlayTurn();
        float before = MultiPlayerGame.instance.timeLeft;
        Host.Command("pause");
        // Real time passes while paused, and Host.Frame runs frames throughout the roughly 2.1 s
        // away.
        for (var away = System.Diagnostics.Stopwatch.StartNew(); away.Elapsed.TotalSeconds < 2.1; System.Threading.Thread.Sleep(20)) Host.Frame();
        Host.Command("resume");
        Host.Frame();
        // The away time must come off once: between 2 and 3 seconds. Counting it again would take
        // off more than 3.
        Assert.InRange(MultiPlayerGame.instance.timeLeft, before - 3, before - 2);
    }

    [Fact]
    public void WhenTheTurnTimeRunsOutTheServerBidsAndPlaysForThePlayer()
    {
        Seated(turnSeconds: 0.5);
        // With 0.5 s turns, the wait ends once a card has left seat 0's hand.
        Game.WaitFor(() => Seat(0).playerCard.Count < 13);
        // The part after the slash in the bid text is expected to be 1.
        Assert.Equal("1", Seat(0).playerBidText.text.Split('/')[1]);
        Assert.Null(Game.Find("UserBidPanel"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OnlyLegalCardsAreLitAndTheTricksTopCardFollowsSuitWithSpadesAbove()
    {
        Seated();
        OurPlayTurn();
        PlayerBehaviour me = Seat(0);
        MultiPlayerGame game = MultiPlayerGame.instance;
        GameObject Card(string key) => CallBreakManager.instanse.cardDeck.Single(c => c.name == key);
        bool Lit(GameObject c) => c.GetComponent<BoxCollider2D>().enabled;
        CardType Suit(GameObject c) => c.GetComponent<CardBehaviour>().currentCardType;

        CardType held = Suit(me.playerCard[0]);
        // The table card is of the held suit but not in the hand.
        game.cardsOnTableList = new System.Collections.Generic.List<GameObject> { CallBreakManager.instanse.cardDeck.First(c => Suit(c) == held && !me.playerCard.Contains(c)) };
        // Every collider is switched on first, so the result comes only from
        // availableToThrowCardsAnimation.
        foreach (GameObject c in me.playerCard) c.GetComponent<BoxCollider2D>().enabled = true;
        game.availableToThrowCardsAnimation();
        // A card must be lit exactly when its suit matches the led suit.
        Assert.All(me.playerCard, c => Assert.Equal(Suit(c) == held, Lit(c)));

        // Void in the led suit: with a spade that beats the table, only spades.
        game.cardsOnTableList = new System.Collections.Generic.List<GameObject> { Card("AD") };
        me.cardTypeList[(int)CardType.Diamond].Clear();
        bool spades = me.cardTypeList[(int)CardType.Spade].Count > 0;
        foreach (GameObject c in me.playerCard) c.GetComponent<BoxCollider2D>().enabled = true;
        game.availableToThrowCardsAnimation();
        // With no spades in hand, every card is expected to be lit.
        Assert.All(me.playerCard, c => Assert.Equal(!spades || Suit(c) == CardType.Spade, Lit(c)));

        game.cardsOnTableList = new System.Collections.Generic.List<GameObject> { Card("10H"), Card("QH"), Card("AD"), Card("2S") };
        // With hearts led, 2S is the only spade, so it is the top card.
        game.findHigestCard();
        Assert.Equal("2S", game.highestCard.name);
        game.cardsOnTableList.RemoveAt(3);
        // Without the spade, QH beats 10H, and AD is off-suit.
        game.findHigestCard();
        Assert.Equal("QH", game.highestCard.name);
    }
}
