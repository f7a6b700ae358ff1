// Test helper: a test class whose tests each start the game server stand-in, and put back what they changed.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;

public abstract class ServerTest : IDisposable
{
    protected WebApplication server;
    protected RawPlayer other;

    public void Dispose()
    {
        other?.Dispose();
        server?.StopAsync(new System.Threading.CancellationTokenSource(200).Token).Wait();
        Environment.SetEnvironmentVariable("CARDGAME_SETTINGS", null);
        NPBinding.NetworkConnectivity.IsConnected = true;
        GoogleMobileAds.Api.RewardBasedVideoAd.ClosedEarly = false;
    }

    static PlayerBehaviour Me => CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>();

    /// <summary>Plays the person's part online: bids 2 and plays the first card the game lights.</summary>
    protected static void PlayUntil(Func<bool> done)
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

    /// <summary>A new guest, signed in with the daily bonus taken: 5500 coins.</summary>
    protected void SignedInAsGuest(double turnSeconds = 20, double waitSeconds = 0.2)
    {
        server = Game.StartServer(turnSeconds, waitSeconds: waitSeconds);
        Game.Start();
        Game.WaitFor(() => MultiPlayerManager.instance.isServerConnected);
        Game.Click("LoginPanel/Guest");
        Game.WaitFor(() => Game.Find("DailyBonusPanel/OK") != null);
        Game.Click("DailyBonusPanel/OK");
        Game.WaitFor(() => MultiPlayerManager.instance.userCoin == 5500);
    }
}
