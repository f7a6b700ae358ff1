/*
 * Loads and shows Google Mobile Ads banner, interstitial and rewarded video ads from one object
 * that persists across scenes and is reached through the static instance. Awake builds one shared
 * AdRequest and takes the reward video singleton, but no ad loads until SetAdID supplies the unit
 * IDs. SetAdID then loads the interstitial and reward ads and attaches their handlers. The SDK
 * callbacks only set static flags, and Update polls those flags each frame to run the follow-up
 * work. A finished reward video leads, one second later, to PerformPendingTask, which either
 * rewards the user over an open socket or marks the reward as pending and opens a connection.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdmobManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened manager is the one other scripts reach.
    /// </summary>
    public static AdmobManager instance;
    private BannerView bannerView;

    private InterstitialAd interstitial;

    private RewardBasedVideoAd rewardBasedVideo;

    /// <summary>
    /// Built once in Awake and reused for every banner, interstitial and reward video load.
    /// </summary>
    private AdRequest adRequest;

    private string adUnitIdBanner;

    private string adUnitIdInterstitial;
    private string adUnitIdRewardVideo;

    private string adUnitAN;

    /// <summary>
    /// Set by the reward callback and cleared by Update on the next frame it sees it, so each
    /// reward is handled once.
    /// </summary>
    private static bool isAdWatched = false;

    /// <summary>
    /// Set only when the reward video closes without a reward having been granted first.
    /// </summary>
    private static bool isAdSkipped = false;

    /// <summary>
    /// Tells the close handler whether a reward arrived before the close; it is reset there after a
    /// rewarded close.
    /// </summary>
    private static bool isVideoFinished = false;

    private bool isANLoaded = false;

    /// <summary>
    /// Set when a reward could not be delivered because the socket was closed; nothing in this
    /// class clears it.
    /// </summary>
    public static bool isRewardPending = false;

    /// <summary>
    /// Must run before any interstitial or reward ad can load, because the unit IDs start out
    /// empty.
    /// </summary>
    public void SetAdID(string admobFullscreen, string admobReward)
    {
        adUnitIdInterstitial = admobFullscreen;
        adUnitIdRewardVideo = admobReward;
        Debug.Log("Ad id successfully set");
        Debug.Log(adUnitIdInterstitial);
        // The interstitial must be created before AdEventsSubscribe runs, because that method
        // attaches handlers to the interstitial field, which is null until now.
        RequestInterstitial();
        RequestRewardBasedVideo();
        AdEventsSubscribe();
    }

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        // One request object is shared by all ad loads, so it must exist before SetAdID can
        // trigger any of them.
        adRequest = new AdRequest.Builder().Build();
        // The reward video object is a single SDK instance, so later reloads reuse it and keep its
        // handlers attached.
        rewardBasedVideo = RewardBasedVideoAd.Instance;
    }

    private void Start()
    {
        Application.targetFrameRate = 60;
    }

    private void AdEventsSubscribe()
    {
        /*interstitial add Listner*/
        interstitial.OnAdLoaded += HandleOnAdLoadedInterstitial;
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoadInterstitial;
        interstitial.OnAdOpening += HandleOnAdOpeningInterstitial;
        interstitial.OnAdClosed += HandleOnAdClosedInterstitial;
        interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplicationInterstitial;
        /*interstitial add Listenr End*/

        /*RewardbasedvideoAd add Listner*/
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        /*RewardbasedvideoAd add Listenr End*/
    }

    private void OnDisable()
    {
        // Cleanup runs only when all three ad objects exist; if the banner was never requested,
        // nothing is destroyed or unsubscribed here.
        if (bannerView != null && interstitial != null && rewardBasedVideo != null)
        {
            /*destroy the ad*/
            bannerView.Destroy();
            interstitial.Destroy();
            /*ad destroyed*/

            /*unsubscrbe the events*/

            interstitial.OnAdLoaded -= HandleOnAdLoadedInterstitial;
            interstitial.OnAdFailedToLoad -= HandleOnAdFailedToLoadInterstitial;
            interstitial.OnAdOpening -= HandleOnAdOpeningInterstitial;
            interstitial.OnAdClosed -= HandleOnAdClosedInterstitial;
            interstitial.OnAdLeavingApplication -= HandleOnAdLeavingApplicationInterstitial;

            rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
        }
    }

    void Update()
    {
        // Polled every frame: the reward handler only sets the flag, and the reward work runs from
        // here in the frame loop.
        if (isAdWatched == true)
        {
            isAdWatched = false;
            // Delays the pending task by one second after the reward is seen.
            Invoke("PerformPendingTask", 1);
            /*
                       if video has been watched by user, this code will execute,
                       you can perform your task here,
                       */
        }
        // The flag is cleared so a skip is noticed once; no further action is taken in this class.
        if (isAdSkipped == true)
        {
            isAdSkipped = false;

            // if video has been skipped by the user, this code will execute

        }
    }


    private void PerformPendingTask()
    {
        Debug.Log("ad watching completed, performing pending task");
        Debug.Log("Ad fully complete");
        // A reward is granted at once only when the socket is open; otherwise it is flagged as
        // pending and a connection is started.
        if (MultiPlayerManager.instance.IsSocketAvailableAndOpen() == true)
        {
            Debug.Log("Socket is available and open");
            MainScreenScripts.instanse.RewardUser();
        }
        else
        {
            isRewardPending = true;
            Debug.Log("Socket is not available and open");
            MultiPlayerManager.instance.CreateSocketConnection();
        }
    }
    /*banner add Request*/
    private void RequestBanner()
    {
        // Each call makes a new bottom smart banner and replaces the previous reference.
        bannerView = new BannerView(adUnitIdBanner, AdSize.SmartBanner, AdPosition.Bottom);

        bannerView.LoadAd(adRequest);
    }

    private void RequestInterstitial()
    {
        // Each request creates a fresh InterstitialAd and overwrites the field before loading.
        interstitial = new InterstitialAd(adUnitIdInterstitial);
        interstitial.LoadAd(adRequest);
    }
    private void RequestRewardBasedVideo()
    {
        // Reloads the same reward video instance with the stored unit ID.
        rewardBasedVideo.LoadAd(adRequest, adUnitIdRewardVideo);
    }
    /*banner add Request End*/


    // banner add Event Handlers//
    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("OnAdLoaded event received.");
        // Shows the banner as soon as it has loaded.
        bannerView.Show();
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("banner Failed to load: " + args.Message);

        // A failed banner load immediately requests a new banner.
        RequestBanner();
    }


    public void HandleOnAdOpening(object sender, EventArgs args)
    {
        MonoBehaviour.print("AdOpening");
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("AdClosed");
    }

    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("LeavingApplication");
    }
    //banner add Event Handlers End//


    /*interstetial Ad Event Handlers*/
    public void HandleOnAdLoadedInterstitial(object sender, EventArgs args)
    {
        MonoBehaviour.print("OnAdLoaded event received.");
    }

    public void HandleOnAdFailedToLoadInterstitial(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("Interstitial Failed to load: " + args.Message);

        // A failed interstitial load immediately requests another one.
        RequestInterstitial();
    }

    public void HandleOnAdOpeningInterstitial(object sender, EventArgs args)
    {
        MonoBehaviour.print("AdOpening");
    }

    public void HandleOnAdClosedInterstitial(object sender, EventArgs args)
    {
        MonoBehaviour.print("AdClosed");
    }

    public void HandleOnAdLeavingApplicationInterstitial(object sender, EventArgs args)
    {
        MonoBehaviour.print("LeavingApplication");
    }
    /*interstetial Ad Event Handlers end */


    /*Reward Based Video Ad Event Event Handlers*/
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Marks both that the reward should be handled in Update and that the video ended with a
        // reward, which the close handler checks.
        isAdWatched = true;
        isVideoFinished = true;
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        // Example: closing before the reward fires leaves isVideoFinished false, so the close
        // counts as a skip; closing after it fires just clears the flag for the next video.
        if( isVideoFinished == false)
        {
            isAdSkipped = true;
        }
        else
        {
            isVideoFinished = false;
        }
        
        // A new reward video is loaded after every close, rewarded or skipped, so the next one is
        // ready.
        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
    }
    /*Reward Based Video Ad Event Handlers end */


    public void ShowBanner()
    {
        // The banner is requested when it is first shown.
        if (bannerView == null)
            RequestBanner();
        // Called right after RequestBanner as well, while the banner may still be loading.
        bannerView.Show();
    }

    public void HideBanner()
    {
        // Does nothing if no banner has been created yet.
        if (bannerView != null)
            bannerView.Hide();
    }

    public void ShowInterstitial()
    {
        // Nothing happens before SetAdID has created the interstitial.
        if (interstitial != null)
        {
            if (interstitial.IsLoaded())
            {
                interstitial.Show();
                // A replacement interstitial starts loading right after one is shown, since a
                // shown interstitial is not shown again.
                RequestInterstitial();
            }
            else if (string.IsNullOrEmpty(adUnitIdInterstitial))
            {
                // With no interstitial unit ID set, the Firebase manager is asked to fetch data
                // instead of loading an ad.
                FirebaseManager.instance.FetchData();
            }
            else
            {
                RequestInterstitial();
            }
        }
    }

    public void ShowRewardVideo()
    {
        if (rewardBasedVideo != null)
        {
            // Shows the video only when it has loaded; otherwise it either asks for the IDs again
            // or retries the load, and the user gets nothing this time.
            if (rewardBasedVideo.IsLoaded())
            {
                rewardBasedVideo.Show();
            }
            else if (string.IsNullOrEmpty(adUnitIdRewardVideo))
            {
                FirebaseManager.instance.FetchData();
            }
            else
            {
                // The unit ID is known but no video is ready, so a load is started for the next
                // call.
                RequestRewardBasedVideo();
            }

        }
    }
    public bool IsRewardVideoAdLoaded()
    {
        // The reward video object is set in Awake, so this check is valid from then on.
        if (rewardBasedVideo.IsLoaded())
        {
            return true;
        }
        return false;
    }
}
