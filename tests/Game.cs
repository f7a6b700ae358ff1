// Test helper: a new start of the app through the scene the start builds, with its own PlayerPrefs
// file, and simulated time stepped frame by frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    static Dictionary<FieldInfo, object> initialStatics;

    public static void Start(bool keepPrefs = false)
    {
        if (Environment.GetEnvironmentVariable("CARDGAME_SETTINGS") == null)
        {
            online = false;
            Settings(string.Empty);
        }
        lock (UnityEngine.Debug.Lines) UnityEngine.Debug.Lines.Clear();
        string prefs = Path.Combine(Path.GetTempPath(), "cardgame-test-prefs.json");
        Environment.SetEnvironmentVariable("CARDGAME_PREFS", prefs);
        if (!keepPrefs) File.Delete(prefs);
        PlayerPrefs.Reload();
        UnityEngine.Debug.Echo = false;
        Engine.Reset();
        // A new process starts the scripts' and the Facebook SDK's static fields afresh, with the values they had before any game code ran.
        initialStatics ??= typeof(CallBreakManager).Assembly.GetTypes().Append(typeof(Facebook.Unity.FB))
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
            .ToDictionary(f => f, f => f.GetValue(null));
        foreach (KeyValuePair<FieldInfo, object> field in initialStatics) field.Key.SetValue(null, field.Value);
        UnityEngine.Random.InitState(7);
        // The ads stand-in's one rewarded video outlives a test; a new start has none loaded.
        GoogleMobileAds.Api.RewardBasedVideoAd.Instance.LoadAd(new GoogleMobileAds.Api.AdRequest(), null);
        Scene0.Register();
        Engine.LoadSceneNow(0);
        Engine.Step(0.02f);
    }

    /// <summary>Starts the game server stand-in on a free loopback port and points Remote Config's server_url at it.</summary>
    public static WebApplication StartServer(double turnSeconds = 20, string facebookUser = "null", string androidVersion = "1.0", double waitSeconds = 0.2)
    {
        serverOptions = new Options
        {
            Port = 0, TurnSeconds = turnSeconds, WaitSeconds = waitSeconds, BotSeconds = 0.01, PauseSeconds = 0.05,
            AccountsFile = Path.Combine(Path.GetTempPath(), "cardgame-test-accounts.json"),
        };
        File.Delete(serverOptions.AccountsFile);
        WebApplication server = Program.Start(serverOptions);
        Url = server.Urls.First().Replace("http", "ws") + "/";
        Settings(Url, facebookUser, androidVersion);
        online = true;
        return server;
    }

    static Options serverOptions;

    /// <summary>Stops the server stand-in and starts it again on the same port and accounts file.</summary>
    public static WebApplication RestartServer(WebApplication server)
    {
        server.StopAsync(new System.Threading.CancellationTokenSource(200).Token).Wait();
        serverOptions.Port = new Uri(Url).Port;
        return Program.Start(serverOptions);
    }

    public static string Url;

    static void Settings(string url, string facebookUser = "null", string androidVersion = "1.0")
    {
        string settings = Path.Combine(Path.GetTempPath(), "cardgame-test-settings.json");
        File.WriteAllText(settings, "{\"remote_config\":{\"server_url\":\"" + url + "\",\"android_version\":\"" + androidVersion + "\",\"android_note\":\"Bug fixes\","
            + "\"android_admob_fullscreen_ad_id\":\"between-rounds\",\"android_admob_reward_ad_id\":\"coins\"},\"facebook_user\":" + facebookUser
            + ",\"store_prices\":{\"coins_pack_1\":\"$0.99\",\"coins_pack_2\":\"$4.99\",\"coins_pack_3\":\"$9.99\"}}");
        Environment.SetEnvironmentVariable("CARDGAME_SETTINGS", settings);
    }

    static bool online;

    public static void Wait(float seconds) => Engine.Advance(seconds);

    /// <summary>Steps simulated time until the condition holds; with a server, each frame also gives it real
    /// time, and the limit is in real seconds.</summary>
    public static void WaitFor(Func<bool> condition, float seconds = 30)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (float t = 0; (online ? clock.Elapsed.TotalSeconds : t) < seconds && !condition(); t += 0.05f)
        {
            Engine.Step(0.05f);
            if (online) System.Threading.Thread.Sleep(2);
        }
        Assert.True(condition(), "timed out");
    }

    public static string Click(string path)
    {
        string reply = Host.Click(path);
        Assert.StartsWith("clicked", reply);
        return reply;
    }

    public static GameObject Find(string path) => Host.Find(path);
    public static string TextOf(string path) => Find(path).GetComponent<Text>().text;

    /// <summary>Plays the person's part of an offline game until the winner board: bids with OK, then
    /// clicks the hand's cards in order until one is taken.</summary>
    public static void PlayOfflineUntilWinnerBoard()
    {
        for (int frame = 0; frame < 40000 && Find("WinnerPanel") == null; frame++)
        {
            Engine.Step(0.05f);
            if (Find("UserBidPanel/OK") != null) Click("UserBidPanel/OK");
            if (CallBreakManager.turnIndex == 0 && CallBreakManager.isBidComplete && !CardBehaviour.oneClick)
                foreach (GameObject card in CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.ToList())
                {
                    if (card.activeInHierarchy && card.GetComponent<BoxCollider2D>().enabled) Host.Click("Deck/" + card.name);
                    if (CardBehaviour.oneClick) break;
                }
        }
        Assert.NotNull(Find("WinnerPanel"));
    }
}
