// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): an ad loads for any unit id it is given, and a
// shown ad plays through at once (opening, started, rewarded, closed). Nothing is drawn. A test may set
// RewardBasedVideoAd.ClosedEarly to play the person who closes a video before its reward.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public abstract class FullScreenAd
    {
        protected bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public bool IsLoaded() => loaded;

        /// <summary>
        /// Events fire before LoadAd returns here, whereas the SDK loads over the network and
        /// raises OnAdLoaded or OnAdFailedToLoad later.
        /// </summary>
        protected void Load(string adUnitId)
        {
            loaded = !string.IsNullOrEmpty(adUnitId);
            if (loaded) OnAdLoaded?.Invoke(this, EventArgs.Empty);
            else OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "no ad unit id" });
        }

        protected void Open() => OnAdOpening?.Invoke(this, EventArgs.Empty);
        protected void Close()
        {
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class BannerView : FullScreenAd
    {
        readonly string adUnitId;
        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => Load(adUnitId);
        public void Show() { }
        public void Hide() { }
        public void Destroy() { }
    }

    public class InterstitialAd : FullScreenAd
    {
        readonly string adUnitId;
        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request) => Load(adUnitId);
        public void Show()
        {
            if (!loaded) return;
            UnityEngine.Debug.Log("Interstitial ad shown: " + adUnitId);
            Open();
            Close();
        }
        public void Destroy() => loaded = false;
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public static bool ClosedEarly;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        string adUnitId;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            Load(adUnitId);
        }

        public void Show()
        {
            if (!loaded) return;
            UnityEngine.Debug.Log("Rewarded video shown: " + adUnitId);
            Open();
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward is always one of type coins here, whereas the SDK reports the reward type
            // and amount set for the ad unit.
            if (!ClosedEarly) OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            Close();
        }
    }
}
