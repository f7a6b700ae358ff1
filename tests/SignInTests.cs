/*
 * Drives the game end to end against a test server to check sign-in: guest and social accounts,
 * reuse of saved preferences across restarts, the once-a-day bonus, offline messages, the update
 * notice and push logging. Each test reaches a connected main screen through Connected, then
 * clicks UI paths and waits on MultiPlayerManager state or PlayerPrefs. A test restarts only the
 * game, keeping prefs, to show that the saved account comes back.
 */
using System;
using System.Globalization;
using System.Linq;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SignInTests : ServerTest
{
    /// <summary>
    /// Starts the game and blocks until MultiPlayerManager reports a server connection. The default
    /// social user leaves a social sign-in on the login panel, as the cancel test shows.
    /// </summary>
    void Connected(string facebookUser = "null", string androidVersion = "1.0", bool keepPrefs = false)
    {
        // Because of ??=, the server and its arguments are set only on the first call in a test. A
        // later call, such as the one in the daily bonus test, reuses the running server.
        server ??= Game.StartServer(facebookUser: facebookUser, androidVersion: androidVersion);
        // With keepPrefs true, the saved login kind, token and user id survive, so the game signs
        // the same account back in without the login panel.
        Game.Start(keepPrefs);
        Game.WaitFor(() => MultiPlayerManager.instance.isServerConnected);
    }

    [Fact]
    public void AGuestGetsAnAccountAndATokenAndAReturningStartFetchesTheSameProfile()
    {
        Connected();
        Assert.True(Game.Find("MainScreen/Online").GetComponent<Button>().interactable);
        Game.Click("LoginPanel/Guest");
        Game.WaitFor(() => Game.Find("DailyBonusPanel") != null);
        Assert.Equal(2, PlayerPrefs.GetInt("isLoginWith"));
        Assert.NotEqual("", PlayerPrefs.GetString("authGuestToken"));
        string user = PlayerPrefs.GetString("user_id"), name = MultiPlayerManager.userName;
        Assert.StartsWith("stand-in-token-", PlayerPrefs.GetString("fcm_token"));

        // The next start: the loading bar until the server answers, then the same account's profile.
        Game.Start(keepPrefs: true);
        Assert.NotNull(Game.Find("Canvas/loadingProgressBar"));
        // The name recorded before the restart is the proof that the same profile was fetched.
        Game.WaitFor(() => MultiPlayerManager.userName == name);
        Assert.Null(Game.Find("Canvas/loadingProgressBar"));
        Assert.True(Game.Find("MainScreen/Online").GetComponent<Button>().interactable);
        Assert.NotNull(Game.Find("MainScreen/Profile"));

        // Signed out, the guest button reuses the token: the same account again.
        Game.Click("MainScreen/Logout");
        Assert.Equal(MultiPlayerManager.LOGOUT, PlayerPrefs.GetInt("isLoginWith"));
        Assert.NotNull(Game.Find("LoginPanel/Guest"));
        Game.Click("LoginPanel/Guest");
        Game.WaitFor(() => PlayerPrefs.GetInt("isLoginWith") == 2);
        Assert.Equal(user, PlayerPrefs.GetString("user_id"));
    }

    [Fact]
    public void AGuestKeepsTheAccountAndCoinsWhenTheServerAndTheGameRestart()
    {
        SignedInAsGuest();
        string name = MultiPlayerManager.userName;
        // Reassigned so the field refers to the restarted server rather than the old handle.
        server = Game.RestartServer(server);
        Game.Start(keepPrefs: true);
        Game.WaitFor(() => MultiPlayerManager.userName == name);
        // 5500 is the balance after the first day's 500 bonus, so it shows that coins persisted
        // through both restarts.
        Assert.Equal(5500, MultiPlayerManager.instance.userCoin);
        Assert.Null(Game.Find("LoginPanel"));
    }

    [Fact]
    public void TheDailyBonusIsCreditedOnceADay()
    {
        Connected();
        Game.Click("LoginPanel/Guest");
        Game.WaitFor(() => Game.Find("DailyBonusPanel/OK") != null);
        Assert.Equal("500", Game.TextOf("DailyBonusPanel/Coin/Text"));
        Game.Click("DailyBonusPanel/OK");
        // A second tap during the coin animation asks for nothing more.
        Assert.EndsWith("does not take a click now", Host.Click("DailyBonusPanel/OK"));
        // The panel showed 500, and the balance settles at 5500 once the animation ends.
        Game.WaitFor(() => MultiPlayerManager.instance.userCoin == 5500);
        Assert.Null(Game.Find("DailyBonusPanel"));

        Connected(keepPrefs: true);
        // The same 5500 together with a daily bonus of 0 on the next start means no second credit.
        Game.WaitFor(() => MultiPlayerManager.instance.userCoin == 5500 && MultiPlayerManager.instance.dailyBonusCoin == 0);
        // Gives a late-opening bonus panel time to appear before checking that it is absent.
        Game.Wait(0.5f);
        Assert.Null(Game.Find("DailyBonusPanel"));
    }

    [Fact]
    public void FacebookSignInMakesAnAccountWithTheProfilePicture()
    {
        Connected("{\"id\":\"1001\",\"name\":\"Ann Example\",\"email\":\"ann@example.com\",\"friends\":[]}");
        Game.Click("LoginPanel/Facebook");
        Game.WaitFor(() => PlayerPrefs.GetInt("isLoginWith") == MultiPlayerManager.FB_LOGIN);
        Assert.Equal("Ann Example", MultiPlayerManager.userName);
        Assert.Equal(128, MultiPlayerManager.instance.userDP.width);
        Assert.NotNull(Game.Find("MainScreen/FBFriends"));
        Game.Click("DailyBonusPanel/OK");
        Game.WaitFor(() => Game.Find("DailyBonusPanel") == null);
        Game.Click("MainScreen/Profile");
        // Same checks that the profile shows the very texture loaded at sign-in.
        Assert.Same(MultiPlayerManager.instance.userDP, Game.Find("PlayerProfilePanel/ImageProfilePanel/Image/RawImageDP").GetComponent<RawImage>().texture);
        Assert.Equal("Level: 1", Game.TextOf("PlayerProfilePanel/ImageProfilePanel/Level"));
    }

    [Fact]
    public void ACancelledFacebookSignInLeavesTheLoginPanel()
    {
        Connected();
        Game.Click("LoginPanel/Facebook");
        Game.Wait(0.5f);
        Assert.Null(Game.Find("ProgressBar"));
        Assert.NotNull(Game.Find("LoginPanel/Facebook"));
        Assert.Equal(MultiPlayerManager.LOGOUT, PlayerPrefs.GetInt("isLoginWith"));
    }

    [Fact]
    public void WithoutInternetOrServerTheMessageBoxSaysSo()
    {
        // The server is started and then stopped, so the game has an address but gets no answer.
        server = Game.StartServer();
        server.StopAsync().Wait();
        Game.Start();
        Game.Wait(1);
        Game.Click("LoginPanel/Guest");
        Assert.Equal("You are not connected with server.", Game.TextOf("MessageBox/Message"));
        Game.Click("MessageBox/OK");

        // With connectivity reported off, the game shows a different message than for a dead
        // server.
        NPBinding.NetworkConnectivity.IsConnected = false;
        Game.Start();
        Game.Click("LoginPanel/Guest");
        Assert.Equal("Please check yor Connection.", Game.TextOf("MessageBox/Message"));
        // Cleared because the stopped server must not be reused.
        server = null;
    }

    [Fact]
    public void ANewerVersionInRemoteConfigOpensTheUpdateNotice()
    {
        // On a device whose locale writes decimals with a comma, too.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma. The dialog opening with version "2.0" shows that the
        // version check still works under this locale.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Connected(androidVersion: "2.0");
            Assert.Equal("Bug fixes", Game.TextOf("UpdateDialog/Note"));
            Game.Click("UpdateDialog/Update");
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.callbreak.card.game", UnityEngine.Debug.Lines);
            Game.Click("UpdateDialog/Close");
            Assert.Null(Game.Find("UpdateDialog"));
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void APushMessageIsLogged()
    {
        Game.Start();
        // The text is split at the colon: "Bonus: Come back today" logs the title Bonus and the
        // body "Come back today".
        Assert.Equal("pushed", Host.Command("push Bonus: Come back today"));
        Assert.Contains("title: Bonus", UnityEngine.Debug.Lines);
        Assert.Contains("body: Come back today", UnityEngine.Debug.Lines);
    }
}
