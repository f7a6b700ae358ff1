using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineMatchTests : ServerTest
{
    static PlayerBehaviour Me => CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>();

    /// <summary>Plays the person's part online: bids 2 and plays the first card the game lights.</summary>
    static void PlayUntil(Func<bool> done)
    {
        Game.WaitFor(() =>
        {
            if (Game.Find("UserBidPanel/2") != null)
            {
                Game.Click("UserBidPanel/2");
                Game.Click("UserBidPanel/OK");
            }
            GameObject card = Me.playerCard.FirstOrDefault(c => c.activeInHierarchy && c.GetComponent<BoxCollider2D>().enabled);
            if (MultiPlayerManager.CURRENT_TURN_ID_INDEX == 0 && card != null) Game.Click("Deck/" + card.name);
            return done();
        }, 600);
    }

    [Fact]
    public void AMatchDealsBidsPlaysScoresAndEndsWithTheWinnersCoins()
    {
        SignedInAsGuest();
        Game.Click("MainScreen/Online");
        Game.WaitFor(() => MultiPlayerManager.instance.roomPlayers.Count == 4);
        Assert.Equal("Bot 1", Game.TextOf("Player_1/Profile_Pannel/Canvas/Name"));
        PlayUntil(() => Game.Find("ScorePanel") != null);
        Assert.Equal("(Me)" + MultiPlayerManager.userName, Game.TextOf("ScorePanel/Row0/Name"));
        PlayUntil(() => Game.Find("WinnerPanel") != null);
        Assert.Empty(Engine.Errors);
        Assert.Equal(4, UnityEngine.Debug.Lines.Count(l => l == "Interstitial ad shown: between-rounds"));
        int rank = MultiPlayerManager.instance.winningScoreList.FindIndex(w => w.peerID == MultiPlayerManager.PEER_ID.ToString());
        Game.WaitFor(() => MultiPlayerManager.instance.totalGamePlay == 1);
        Assert.Equal(5500 + new[] { 1000, 0, -500, -500 }[rank], MultiPlayerManager.instance.userCoin);
        Game.Click("WinnerPanel/Home");
        Game.WaitFor(() => Game.Find("MainScreen/Profile") != null);
        Game.Click("MainScreen/Profile");
        Assert.Equal("1", Game.TextOf("PlayerProfilePanel/GamesPlayed/Text"));
    }
}
