// Test helper: a test class whose tests each start the game server stand-in, and put back what they changed.
using System;
using Microsoft.AspNetCore.Builder;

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
