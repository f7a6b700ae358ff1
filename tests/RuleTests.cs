/*
 * Unit tests that need no running scene. AbbreviateNumber is checked for B, M, a negative value
 * and a number just under a million. A hand of bare GameObjects with CardBehaviour is sorted by
 * PlayerBehaviour.startMethodCode after Engine.Reset. The test then checks both the order of
 * playerCard and the split of cards into cardTypeList.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
    [Fact]
    public void AbbreviateNumberUsesMAndBAboveAMillionAndKeepsSmallerNumbers()
    {
        Assert.Equal("2.5B", AbbrevationUtility.AbbreviateNumber(2500000000f));
        Assert.Equal("3.4M", AbbrevationUtility.AbbreviateNumber(3400000f));
        Assert.Equal("-3.4M", AbbrevationUtility.AbbreviateNumber(-3400000f));
        // 999999 is just below a million and stays as plain digits.
        Assert.Equal("999999", AbbrevationUtility.AbbreviateNumber(999999f));
    }

    static GameObject Card(CardType suit, int value)
    {
        // The GameObject's name is the suit and value, which the asserts below compare.
        var g = new GameObject(suit + " " + value);
        CardBehaviour card = g.AddComponent<CardBehaviour>();
        card.currentCardType = suit;
        card.currentCardValue = value;
        return g;
    }

    [Fact]
    public void SortCardSplitsTheSuitsHighestFirstInTheOrderSpadesHeartsClubsDiamonds()
    {
        Engine.Reset();
        PlayerBehaviour player = new GameObject("Player").AddComponent<PlayerBehaviour>();
        var hand = new List<GameObject> { Card(CardType.Diamond, 9), Card(CardType.Club, 3), Card(CardType.Spade, 16), Card(CardType.Heart, 14), Card(CardType.Spade, 27), Card(CardType.Club, 12) };
        player.playerCard = hand;
        // startMethodCode is expected to reorder playerCard and fill cardTypeList by suit.
        player.startMethodCode();

        List<string> sorted = player.playerCard.Select(c => c.name).ToList();
        // Spades, hearts, clubs, then diamonds, each suit highest value first.
        Assert.Equal(new[] { "Spade 27", "Spade 16", "Heart 14", "Club 12", "Club 3", "Diamond 9" }, sorted);
        Assert.Equal(new[] { "Club 12", "Club 3" }, player.cardTypeList[(int)CardType.Club].Select(c => c.name));
        Assert.Equal(2, player.cardTypeList[(int)CardType.Spade].Count);
    }
}
