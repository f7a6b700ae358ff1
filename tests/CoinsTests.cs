/*
 * Drives the game's coin features end to end against a game server: the coin shop's packs and
 * prices, store purchases whose receipts the server must accept before coins are added, rewarded
 * videos, and Facebook friends. Each test works the game by clicking and reading UI paths through
 * Game, lets frames pass with Game.Wait or Game.WaitFor, and checks both the screen and
 * MultiPlayerManager.instance.userCoin. Most tests begin with SignedInAsGuest. In the first test a
 * declined payment leaves that guest's balance at 5500, and the balances asserted after purchases
 * and rewards are that figure plus what was added.
 */
using System;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class CoinsTests : ServerTest
{
    [Fact]
    public void TheShopListsTheServersPacksTheStoreRefusesPaymentAndAPaidPurchaseCreditsItsCoins()
    {
        SignedInAsGuest();
        Game.Click("MainScreen/BuyCoins");
        // The buttons of the packs at content indices 0, 1 and 2 show these prices in that order;
        // the pack at index 1 carries the BestOffer badge and the one at index 0 does not.
        Assert.Equal(new[] { "$0.99", "$4.99", "$9.99" }, Enumerable.Range(0, 3).Select(i => Game.TextOf("HorizontalView/Content/" + i + "/Button/Text")));
        Assert.Equal("6,000 coins", Game.TextOf("HorizontalView/Content/1/Text"));
        Assert.NotNull(Game.Find("HorizontalView/Content/1/BestOffer"));
        Assert.Null(Game.Find("HorizontalView/Content/0/BestOffer"));

        // The store refuses this purchase. Its failure is logged with PaymentDeclined, and two
        // seconds later the balance is still 5500.
        Game.Click("HorizontalView/Content/1");
        Assert.Contains(UnityEngine.Debug.Lines, l => l.StartsWith("AI : OnPurchaseFailed") && l.Contains("PaymentDeclined"));
        Game.Wait(2);
        Assert.Equal(5500, MultiPlayerManager.instance.userCoin);

        // Only a test can pay, at the store and at the server: the receipt goes to the server, then the coins after the animation.
        GameServer.MarkPaid("paid-1");
        // The pack at index 1 is coins_pack_2, and the server has marked this transaction paid.
        // The AfterInApp panel shows 6000, and once the balance reaches 11500 = 5500 + 6000 the
        // panel is gone.
        Store.Current.Pay("coins_pack_2", "paid-1");
        Game.WaitFor(() => Game.Find("AfterInApp") != null);
        Assert.Equal("6000", Game.TextOf("AfterInApp/Coin/Text"));
        Game.WaitFor(() => MultiPlayerManager.instance.userCoin == 11500);
        Assert.Null(Game.Find("AfterInApp"));
    }

    [Fact]
    public void AReplayedOrMadeUpReceiptOrAnUnknownProductGetsNoCoins()
    {
        SignedInAsGuest();
        // The test expects 1 from BoughtCoin for a product id that matches no pack.
        Assert.Equal(1, InAppManager.instance.BoughtCoin("no_such_pack"));
        Game.Click("MainScreen/BuyCoins");
        Game.Click("HorizontalView/Content/0");
        GameServer.MarkPaid("paid-2");
        Store.Current.Pay("coins_pack_1", "paid-2");
        // The pack at index 0 is coins_pack_1, so 6500 means it added 1000 to the guest's 5500.
        Game.WaitFor(() => MultiPlayerManager.instance.userCoin == 6500);
        string receipt = Store.Current.products.WithID("coins_pack_1").receipt;
        // The receipt that was already credited is sent again, and the test expects the
        // not-verified message rather than more coins.
        MultiPlayerManager.instance.RequestRecieptValidation(receipt);
        Game.WaitFor(() => Game.Find("MessageBox/Message") != null);
        Assert.Equal("The purchase could not be verified.", Game.TextOf("MessageBox/Message"));
        Game.Click("MessageBox/OK");
        // The server never marked this transaction id paid.
        MultiPlayerManager.instance.RequestRecieptValidation("{\"Store\":\"StandIn\",\"TransactionID\":\"made-up\",\"ProductID\":\"coins_pack_3\"}");
        Game.WaitFor(() => Game.Find("MessageBox/Message") != null);
        // The test expects the balance to stay at 6500 a second later, so neither the made-up
        // receipt nor this direct InAppPurchaseAddCoin(6000) adds coins.
        MultiPlayerManager.instance.InAppPurchaseAddCoin(6000);
        Game.Wait(1);
        Assert.Equal(6500, MultiPlayerManager.instance.userCoin);
    }

    [Fact]
    public void TheShopOpensWithItsPricesAndClosesAfterTheGameReconnects()
    {
        SignedInAsGuest();
        // The test waits first for the drop and then for the new connection, so the shop opens
        // only after a real reconnect. Waiting only for isServerConnected could pass before the
        // drop was seen.
        server = Game.RestartServer(server);
        Game.WaitFor(() => !MultiPlayerManager.instance.isServerConnected);
        Game.WaitFor(() => MultiPlayerManager.instance.isServerConnected);
        Game.Click("MainScreen/BuyCoins");
        Assert.Equal("$4.99", Game.TextOf("HorizontalView/Content/1/Button/Text"));
        Game.Click("PurchaseCoinPanel/CloseButton");
        Assert.Null(Game.Find("PurchaseCoinPanel"));
        // No script exception was caught in any frame of this test.
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AWatchedVideoGivesTheRewardAndOneClosedEarlyGivesNothing()
    {
        SignedInAsGuest();
        Game.Click("MainScreen/BuyCoins");
        Assert.Equal("Watch video", Game.TextOf("PurchaseCoinPanel/PlayVideoButton/Image/Text"));
        Game.Click("PurchaseCoinPanel/PlayVideoButton");
        Game.WaitFor(() => Game.Find("RewardPanel/OK") != null);
        Game.Click("RewardPanel/OK");
        // After this second click, through Host, the test still expects 5600, a single reward of
        // 100 over 5500.
        Host.Click("RewardPanel/OK");
        Game.WaitFor(() => MultiPlayerManager.instance.userCoin == 5600);
        Assert.Null(Game.Find("RewardPanel"));

        // With ClosedEarly set, the next video brings no reward panel and no coins.
        RewardBasedVideoAd.ClosedEarly = true;
        Game.Click("PurchaseCoinPanel/PlayVideoButton");
        Game.Wait(2);
        Assert.Null(Game.Find("RewardPanel"));
        Assert.Equal(5600, MultiPlayerManager.instance.userCoin);

        // The banner shows and hides when asked.
        AdmobManager.instance.ShowBanner();
        AdmobManager.instance.HideBanner();
    }

    [Fact]
    public void WithoutAnAdTheVideoButtonSaysNoVideo()
    {
        // No SignedInAsGuest here, only Skip. With no ad available, the video button reads No
        // Video and cannot be clicked.
        Game.Start();
        Game.Click("Skip");
        Game.Click("MainScreen/BuyCoins");
        Assert.Equal("No Video", Game.TextOf("PurchaseCoinPanel/PlayVideoButton/Image/Text"));
        Assert.False(Game.Find("PurchaseCoinPanel/PlayVideoButton").GetComponent<Button>().interactable);
    }

    [Fact]
    public void FacebookFriendsShowWithTheirCoinsAndOnlineStateAlsoAfterARestart()
    {
        // The profile lists friends 1002 and 1003, but only 1002 is registered at the server
        // through the raw player, so the friends list is expected to hold one entry.
        server = Game.StartServer(facebookUser: "{\"id\":\"1001\",\"name\":\"Ann Example\",\"email\":\"ann@example.com\",\"friends\":[{\"id\":\"1002\",\"name\":\"Ben Example\"},{\"id\":\"1003\",\"name\":\"Cy Unknown\"}]}");
        other = new RawPlayer(Game.Url);
        other.Send("{\"event\":\"addFacebookUser\",\"fb_id\":\"1002\",\"name\":\"Ben Example\",\"email\":\"\"}");
        Game.Start();
        Game.WaitFor(() => MultiPlayerManager.instance.isServerConnected);
        Game.Click("LoginPanel/Facebook");
        Game.WaitFor(() => FBFriendManager.instance.FBFriendsList.Count == 1);
        Game.Click("DailyBonusPanel/OK");
        Game.WaitFor(() => Game.Find("DailyBonusPanel") == null);
        Game.Click("MainScreen/FBFriends");
        Assert.Equal("Ben Example", Game.TextOf("PlayWithFriends/ScrollView/Content/0/PlayerName"));
        Assert.Equal("5000", Game.TextOf("PlayWithFriends/ScrollView/Content/0/Coin"));
        Assert.Equal("Ben Example is online", Game.TextOf("OnlineToast/Text"));
        Game.Click("PlayWithFriends/ScrollView/Content/0/Send");
        // Clicking Send logs the picture URL of friend 1002 as a fbUrl line.
        Assert.Contains("fbUrl https://graph.facebook.com/1002/picture?g&width=128&height=128", UnityEngine.Debug.Lines);
        Game.Click("PlayWithFriends/CloseButton");
        Assert.Null(Game.Find("PlayWithFriends"));

        // The next start finds the Facebook session: the picture, and the friends' ids go to the server again.
        Game.Start(keepPrefs: true);
        Game.WaitFor(() => FBFriendManager.instance.FBFriendsList.Count == 1);
        // The picture loaded from the kept session is 128 pixels wide, the width that the picture
        // URL asks for.
        Assert.Equal(128, MultiPlayerManager.instance.userDP.width);
    }
}
