/*
 * Tests the offline card rules by setting game state directly instead of playing it out. OurTurn
 * brings a real offline game to the person's turn, and Lead fakes the card led on the table.
 * BotPlays and TrickWinner build hands from cardDeckMajorCopy by card name. The scoring test
 * writes bids and tricks straight into the seats. Every helper calls Game.Start, so each scenario
 * begins with fresh statics and a new scene. Whether a click was accepted is read from
 * CardBehaviour.oneClick.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OfflineRuleTests
{
    static PlayerBehaviour Seat(int i) => CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>();
    /// <summary>
    /// Single throws if no card, or more than one card, has that name.
    /// </summary>
    static GameObject Card(string name) => CallBreakManager.instanse.cardDeckMajorCopy.Single(c => c.name == name);
    static CardType Suit(GameObject card) => card.GetComponent<CardBehaviour>().currentCardType;

    /// <summary>An offline game up to the person's turn, with one card of another seat led on the table.</summary>
    static PlayerBehaviour OurTurn()
    {
        Game.Start();
        Game.Click("Skip");
        Game.Click("MainScreen/Offline");
        Game.WaitFor(() => Game.Find("UserBidPanel/OK") != null);
        Game.Click("UserBidPanel/OK");
        // Waits until bidding is done and every card in seat 0's hand has its collider on, then
        // forces the turn to seat 0.
        Game.WaitFor(() => CallBreakManager.isBidComplete && Seat(0).playerCard.All(c => c.GetComponent<BoxCollider2D>().enabled));
        CallBreakManager.turnIndex = 0;
        return Seat(0);
    }

    static void Lead(CardType suit, int value)
    {
        GameObject lead = Seat(1).playerCard.First();
        // Seat 1's first card is rewritten in place. PlayerBehaviour.firstCard gets the same suit,
        // so the led suit and the table card agree.
        lead.GetComponent<CardBehaviour>().currentCardType = PlayerBehaviour.firstCard = suit;
        lead.GetComponent<CardBehaviour>().currentCardValue = value;
        // The table then holds only this one led card.
        CallBreakManager.instanse.checkCardList = new List<GameObject> { lead };
    }

    static bool Throw(GameObject card)
    {
        Host.Click("Deck/" + card.name);
        // oneClick is true only if the click was accepted as a play.
        return CardBehaviour.oneClick;
    }

    [Fact]
    public void ThePersonMustFollowSuitElseTrumpWithABeatingSpadeElseMayPlayAnything()
    {
        PlayerBehaviour me = OurTurn();
        // Taking the suit of a card in hand means the person holds the led suit.
        CardType held = Suit(me.playerCard.Last());
        Lead(held, 2);
        // First throws if every card in hand is of the held suit.
        Assert.False(Throw(me.playerCard.First(c => Suit(c) != held)));
        Assert.True(Throw(me.playerCard.First(c => Suit(c) == held)));

        // No card of the led suit, a spade above the table's top card: only spades.
        me = OurTurn();
        Lead(CardType.Diamond, 14);
        // Only the per-suit list is cleared, so the hand still holds its diamond GameObjects in
        // playerCard.
        me.cardTypeList[(int)CardType.Diamond].Clear();
        me.cardTypeList[(int)CardType.Spade].Insert(0, Card("AS"));
        Assert.False(Throw(me.playerCard.First(c => Suit(c) != CardType.Spade)));
        // If playerCard holds no spade, the click goes to AS, which was added only to the spade
        // list.
        Assert.True(Throw(me.playerCard.FirstOrDefault(c => Suit(c) == CardType.Spade) ?? Card("AS")));

        // The top of the table beats every spade in hand: any card.
        me = OurTurn();
        // The test's own comment says a value of 30 beats every spade in hand.
        Lead(CardType.Diamond, 30);
        me.cardTypeList[(int)CardType.Diamond].Clear();
        Assert.True(Throw(me.playerCard.First(c => Suit(c) != CardType.Spade)));
    }

    static GameObject BotPlays(CardType led, string tableTop, params string[] hand)
    {
        Game.Start();
        PlayerBehaviour bot = Seat(1);
        // Four empty lists, indexed by (int)CardType.
        bot.cardTypeList = new List<List<GameObject>> { new List<GameObject>(), new List<GameObject>(), new List<GameObject>(), new List<GameObject>() };
        // Each suit list gets its cards highest value first, the order RuleTests expects
        // startMethodCode to produce.
        foreach (GameObject card in hand.Select(Card).OrderByDescending(c => c.GetComponent<CardBehaviour>().currentCardValue))
            bot.cardTypeList[(int)Suit(card)].Add(card);
        CallBreakManager.instanse.checkCardList = new List<GameObject> { Card(tableTop) };
        PlayerBehaviour.firstCard = led;
        CallBreakManager.turnIndex = 1;
        bot.PerformTurn();
        // The bot's play is appended to checkCardList, so Last is the card it played.
        return CallBreakManager.instanse.checkCardList.Last();
    }

    [Fact]
    public void ABotFollowsWithItsHighestWhenItWinsElseItsLowestAndTrumpsWhenVoid()
    {
        // Hearts led. Over 10H, KH wins, so the highest heart is played. Over AH, or over a
        // trumping 2S, only the lowest heart 3H is expected. Void in hearts over AH, QS is
        // expected.
        Assert.Equal("KH", BotPlays(CardType.Heart, "10H", "3H", "KH", "AD").name);
        Assert.Equal("3H", BotPlays(CardType.Heart, "AH", "3H", "KH", "AS").name);
        Assert.Equal("3H", BotPlays(CardType.Heart, "2S", "3H", "KH").name);
        Assert.Equal("QS", BotPlays(CardType.Heart, "AH", "2S", "QS", "AD").name);
    }

    static int TrickWinner(CardType led, params string[] played)
    {
        Game.Start();
        // Each seat also holds one club filler. The second assert then checks that the trick took
        // exactly one card from every hand.
        for (int i = 0; i < 4; i++) Seat(i).playerCard = new List<GameObject> { Card(played[i]), Card(new[] { "2C", "3C", "4C", "5C" }[i]) };
        CallBreakManager.instanse.checkCardList = played.Select(Card).ToList();
        PlayerBehaviour.firstCard = led;
        // The test expects this call to settle the trick, move turnIndex to the winner and give
        // that seat one trick.
        Seat(0).bidOfPlayer();
        Assert.Equal(1, Seat(CallBreakManager.turnIndex).bid);
        Assert.All(Enumerable.Range(0, 4), i => Assert.Single(Seat(i).playerCard));
        return CallBreakManager.turnIndex;
    }

    [Fact]
    public void ATrickGoesToTheHighestOfTheLedSuitUnlessASpadeWasPlayed()
    {
        // With hearts led, AD is off-suit, so QH at seat 3 wins. A 2S at seat 2 takes the trick
        // over every heart. With clubs led, KS beats 2S, so seat 0 wins.
        Assert.Equal(3, TrickWinner(CardType.Heart, "5H", "10H", "AD", "QH"));
        Assert.Equal(2, TrickWinner(CardType.Heart, "5H", "10H", "2S", "QH"));
        Assert.Equal(0, TrickWinner(CardType.Club, "KS", "10H", "2S", "QC"));
    }

    [Fact]
    public void ARoundScoresTheBidWhenMetMinusTheBidWhenShortAndBidDotExtraWhenOver()
    {
        Game.Start();
        UIManager.instance.uimanagerStart();
        // Bid and tricks per seat, giving the expected round scores 3, -4, 3.2 and 2.2.
        int[,] bidAndWon = { { 3, 3 }, { 4, 1 }, { 3, 5 }, { 2, 4 } };
        for (int i = 0; i < 4; i++)
        {
            Seat(i).chooseBid = bidAndWon[i, 0];
            Seat(i).bid = bidAndWon[i, 1];
        }
        UIManager.instance.clickScoreButton();
        UIManager.instance.scoreBoard();
        Assert.Equal(new[] { "3", "-4", "3.2", "2.2" }, Enumerable.Range(0, 4).Select(i => Game.TextOf("ScorePanel/Row" + i + "/Round1")));
        // A negative round score is shown in red.
        Assert.Equal(Color.red, Game.Find("ScorePanel/Row1/Round1").GetComponent<Text>().color);
        // After one round, each seat's total equals its round score.
        Assert.Equal(new[] { 3f, -4f, 3.2f, 2.2f }, UIManager.instance.totalScore.Select(s => s.totalPoints));
    }
}
