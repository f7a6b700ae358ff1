/*
 * Loads Firebase remote configuration and push messaging, hands the fetched server URL and ad unit
 * IDs to other managers, and shows an update dialog when the remote version number is higher than
 * the local one. Awake registers the instance, keeps the object across scene loads, parses the
 * local version and picks platform-specific config key names. Start checks Firebase dependencies
 * and, once they are available, registers default values and subscribes to messaging events. Other
 * code then calls FetchData; its completion handler activates fetched values and calls
 * DisplayData.
 */
using UnityEngine;
using System.Threading.Tasks;
using Firebase;
using Firebase.RemoteConfig;
using Firebase.Messaging;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

public class FirebaseManager : MonoBehaviour
{
    /// <summary>
    /// Default registered for the server_url key; DisplayData passes on whatever that key resolves
    /// to, fetched or default.
    /// </summary>
    string SERVER_URL_LOCAL = string.Empty;
    string SERVER_URL_REMOTE = "server_url";

    /// <summary>
    /// Overwritten by each Awake; SingletonManager only instantiates this object when nothing
    /// tagged Firebase exists.
    /// </summary>
    public static FirebaseManager instance;

    public Text text_updateNote;
    public GameObject panelUpdateDialog;
    Button closeButton;
    Button updateButton;

    double APP_VERSION_VALUE_LOCAL;

    /// <summary>
    /// These hold Remote Config key names, not values, and are filled per platform in Awake.
    /// </summary>
    string APP_VERSION_VALUE_SERVER;
    string APP_VERSION_NOTE_SERVER;

    string APP_VERSION_NOTE_LOCAL = "Updated version with bug fix";

    string playLink = "https://play.google.com/store/apps/details?id=com.callbreak.card.game";
    string appLink = "https://itunes.apple.com/us/app/ludo-the-dice-game/id1265425890?ls=1&mt=8";

    string ANDROID_ADMOB_BANNER_AD_ID_KEY = "android_admob_banner_ad_id";
    string ANDROID_ADMOB_FULLSCREEN_AD_ID_KEY = "android_admob_fullscreen_ad_id";
    string ANDROID_ADMOB_REWARD_AD_ID_KEY = "android_admob_reward_ad_id";
    string ANDROID_FB_FULLSCREEN_AD_ID_KEY = "android_fb_fullscreen_ad_id";
    string ANDROID_ADMOB_NATIVE_AD_ID_KEY = "android_admob_native_ad_id";

    string ANDROID_ADMOB_BANNER_AD_ID_VALUE = string.Empty;
    string ANDROID_ADMOB_FULLSCREEN_AD_ID_VALUE = string.Empty;
    string ANDROID_ADMOB_REWARD_AD_ID_VALUE = string.Empty;
    string ANDROID_FB_FULLSCREEN_AD_ID_VALUE = string.Empty;
    string ANDROID_ADMOB_NATIVE_AD_ID_VALUE = string.Empty;

    /// <summary>
    /// Starts as unavailable and is overwritten by the dependency check, possibly from inside the
    /// FixDependenciesAsync continuation.
    /// </summary>
    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);

        APP_VERSION_VALUE_LOCAL = Convert.ToDouble(Application.version, System.Globalization.CultureInfo.InvariantCulture);

        if (Application.platform == RuntimePlatform.Android)
        {
            APP_VERSION_VALUE_SERVER = "android_version";
            APP_VERSION_NOTE_SERVER = "android_note";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            APP_VERSION_VALUE_SERVER = "ios_version";
            APP_VERSION_NOTE_SERVER = "ios_note";
        }
        else // Editor
        {
            // Every platform other than Android and iOS, the editor included, reads the Android
            // keys.
            APP_VERSION_VALUE_SERVER = "android_version";
            APP_VERSION_NOTE_SERVER = "android_note";
        }
    }

    void Start()
    {
        FirebaseDepedencyCheck();
    }

    private void FirebaseDepedencyCheck()
    {
        // The check runs synchronously; the async fix and a second check happen only when the
        // first result is not Available.
        dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        if (dependencyStatus != Firebase.DependencyStatus.Available)
        {
            // ContinueWith is given no scheduler here, so this continuation and InitializeFirebase
            // may run off the Unity main thread.
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
                dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else
                {
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
        else
        {
            InitializeFirebase();
        }
    }

    private void InitializeFirebase()
    {
        Firebase.FirebaseApp.LogLevel = Firebase.LogLevel.Debug;

        System.Collections.Generic.Dictionary<string, System.Object> defaults = new System.Collections.Generic.Dictionary<string, object>();

        // With the local version as the default, an unfetched or missing remote value makes
        // server_version equal the local one, so the update dialog stays hidden.
        defaults.Add(APP_VERSION_VALUE_SERVER, APP_VERSION_VALUE_LOCAL);
        defaults.Add(APP_VERSION_NOTE_SERVER, APP_VERSION_NOTE_LOCAL);
        defaults.Add(SERVER_URL_REMOTE, SERVER_URL_LOCAL);
        defaults.Add(ANDROID_ADMOB_FULLSCREEN_AD_ID_KEY, ANDROID_ADMOB_FULLSCREEN_AD_ID_VALUE);
        defaults.Add(ANDROID_ADMOB_REWARD_AD_ID_KEY, ANDROID_ADMOB_REWARD_AD_ID_VALUE);

        FirebaseRemoteConfig.SetDefaults(defaults);
        Debug.Log("RemoteConfig configured and ready!");

        // Handlers are attached only after dependencies resolve; removing them in OnDestroy has no
        // effect if they were never added.
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        FirebaseMessaging.TokenReceived += OnTokenReceived;
    }

    public void OnDestroy()
    {
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Debug.Log("Received a new message");
        var notification = e.Message.Notification;
        if (notification != null)
        {
            Debug.Log("title: " + notification.Title);
            Debug.Log("body: " + notification.Body);
        }
        if (e.Message.From.Length > 0)
            Debug.Log("from: " + e.Message.From);
        if (e.Message.Data.Count > 0)
        {
            Debug.Log("data:");
            foreach (System.Collections.Generic.KeyValuePair<string, string> iter in
                     e.Message.Data)
            {
                Debug.Log("  " + iter.Key + ": " + iter.Value);
            }
        }
    }

    public void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs token)
    {
        // The token is kept in PlayerPrefs under "fcm_token" so other code can read it later.
        PlayerPrefs.SetString("fcm_token", token.Token);
        Debug.Log("Received Registration Token: " + token.Token);
    }

    public void DisplayData()
    {
        double server_version = FirebaseRemoteConfig.GetValue(APP_VERSION_VALUE_SERVER).DoubleValue;
        string server_update_note = FirebaseRemoteConfig.GetValue(APP_VERSION_NOTE_SERVER).StringValue;

        string server_url = FirebaseRemoteConfig.GetValue(SERVER_URL_REMOTE).StringValue;
        // The URL is assigned before CreateSocketConnection so the socket opens against the
        // resolved value.
        MultiPlayerManager.SERVER_URL = server_url;

        Debug.Log("URL SERVER " + server_url);

        MultiPlayerManager.instance.CreateSocketConnection();
        AdmobManager.instance.SetAdID(FirebaseRemoteConfig.GetValue(ANDROID_ADMOB_FULLSCREEN_AD_ID_KEY).StringValue, FirebaseRemoteConfig.GetValue(ANDROID_ADMOB_REWARD_AD_ID_KEY).StringValue);

        // For example, local 1.4 and remote 1.5 shows the dialog with the remote note; an equal or
        // lower remote version leaves it untouched.
        if (server_version > APP_VERSION_VALUE_LOCAL)
        {
            panelUpdateDialog.SetActive(true);
            text_updateNote.text = server_update_note;
        }
    }

    // remote config method
    public void FetchData()
    {
        Debug.Log("Fetching data...");
        // A zero cache expiration requests fresh values on every call; the service may throttle
        // this, which FetchComplete logs.
        System.Threading.Tasks.Task fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        // Continuing on the captured synchronization context means a call from the main thread
        // runs FetchComplete and DisplayData there, where Unity UI and scene objects can be
        // touched.
        fetchTask.ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
    }

    void FetchComplete(Task fetchTask)
    {
        Debug.Log("Firebase FetchComplete Call");

        var info = FirebaseRemoteConfig.Info;
        // This switch only logs or activates values; whether DisplayData runs depends on the task
        // state below, so a failed fetch in a completed task still displays default or previously
        // activated values.
        switch (info.LastFetchStatus)
        {
            case Firebase.RemoteConfig.LastFetchStatus.Success:
                // Activation makes the fetched values the ones GetValue returns.
                FirebaseRemoteConfig.ActivateFetched();
                break;
            case Firebase.RemoteConfig.LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case Firebase.RemoteConfig.FetchFailureReason.Error:
                        Debug.Log("Firebase Fetch failed for unknown reason");
                        break;
                    case Firebase.RemoteConfig.FetchFailureReason.Throttled:
                        Debug.Log("Firebase Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case Firebase.RemoteConfig.LastFetchStatus.Pending:
                Debug.Log("Firebase Latest Fetch call still pending.");
                break;
        }

        // IsCompleted is also true for canceled and faulted tasks, so those two are checked first
        // to keep DisplayData for tasks that finished normally.
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Firebase Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Firebase Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Firebase Fetch completed successfully!");
            DisplayData();
        }
    }

    public void ClosePanel()
    {
        panelUpdateDialog.SetActive(false);
    }

    public void UpdateApp()
    {
        // Platforms other than Android and iOS, such as the editor, open nothing.
        if (Application.platform == RuntimePlatform.Android)
            Application.OpenURL(playLink);
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
            Application.OpenURL(appLink);
    }
}
