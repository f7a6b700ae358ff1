/*
 * Holds the signed-in user's id, name, email and picture in static fields and runs the Facebook
 * sign-in that fills them. Start runs FBinit for a user whose stored login type is Facebook, and
 * FBinit then requests the profile picture. FBLogin checks connectivity, logs out and asks for
 * read permissions; HandleLoginResult stores the token and user id and issues two Graph requests.
 * HandlUserNameResult passes the id, name and email to MultiPlayerManager, and HandlUserDpResult
 * caches the picture that GetUserDp returns. GetFbFriendListOnLoad sends the user's friend ids to
 * MultiPlayerManager.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using LitJson;


using Facebook.Unity;


public class UserManager : MonoBehaviour {
	public static UserManager instance;


    /// <summary>
    /// Profile data lives in static fields, so it is shared by every instance and outlives scene
    /// loads.
    /// </summary>
    private static string user_email = string.Empty;
    /// <summary>
    /// Cached user picture, replaced only when a picture request returns a texture without error.
    /// </summary>
    private static Texture2D facebook_dp;
    private static Texture2D opponent_dp;
    public Texture2D OpponentDP;
    private static string facebook_accessToken;

    

    private static string user_id;
    private static string user_name;
    public static bool isAnyGameStarted = false;
	public static bool isUserLoggedIn=false;

  

	/// <summary>
	/// A second instance destroys its own GameObject and keeps the first as instance; the sleep
	/// timeout is still set because Destroy only takes effect after Awake returns.
	/// </summary>
	private void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
		}

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

    }

    #region BASIC SDK

    private void Start () {
        // A Facebook user of an earlier start: the SDK finds the session again.
        if (PlayerPrefs.GetInt("isLoginWith") == MultiPlayerManager.FB_LOGIN)
            InitializeAlreadyLoginUser();
	}

   
   

	public void InitializeAlreadyLoginUser()
	{
        Debug.Log("INIT");

        FBinit();
		
	}

    public string GetUserID() {
        
        
        return user_id;
    }

    public string GetUserName() {
        
        
        return user_name;
    }

    /// <summary>
    /// For Facebook logins this starts a new picture request but returns the cached texture at
    /// once, so a newer picture is only seen on a later call.
    /// </summary>
    public Texture2D GetUserDp() {
       
        if(PlayerPrefs.GetInt("isLoginWith")==MultiPlayerManager.FB_LOGIN)
        {
            FB.API(GetPictureQuery("me", 128, 128), HttpMethod.GET, HandlUserDpResult);
        }
        else if(PlayerPrefs.GetInt("fbaseLogin")==1)
        {
            
        }

        return facebook_dp;
    }
	public Texture2D GetOpponentDp()
	{


		return opponent_dp;
	}

    public void SetUserName(string userName) {
        user_name = userName;
    }

    public void SetUserId(string userID) {
        user_id = userID;
    }
    #endregion

    #region FACEBOOK
    /// <summary>
    /// If the SDK is already initialized it is used at once; otherwise FB.Init runs the same steps
    /// in its callback. In both cases a logged-in user's picture is requested and then stored by
    /// HandlUserDpResult.
    /// </summary>
    private void FBinit() {
			Debug.Log("Facebook init");
        // Initialize the Facebook SDK

        if (FB.IsInitialized)
        {
            FB.ActivateApp(); 

            if (FB.IsLoggedIn)
            {
                Debug.Log("FB Initialized");

                FB.API(GetPictureQuery("me", 128, 128), HttpMethod.GET, HandlUserDpResult);
            }
            else
            {
                Debug.Log("HideLoadingPanel");
            }
        }

        else
        {
            // Initialize the Facebook SDK
            FB.Init(() => {

                FB.ActivateApp();
                // Continue with Facebook SDK
                if (FB.IsLoggedIn)
                {
                    Debug.Log("FB Not Initialized");

                    FB.API(GetPictureQuery("me", 128, 128), HttpMethod.GET, HandlUserDpResult);
                }
                else
                {
                    Debug.Log("HideLoadingPanel");

                }

            });
        }
    }

    /// <summary>
    /// Builds a Graph picture path with optional query parameters. Example: me, 128 and 128 give
    /// /me/picture?g&amp;width=128&amp;height=128, and with no options the result is /me/picture.
    /// </summary>
    public string GetPictureQuery(string facebookID, int? width = null, int? height = null, string type = null, bool onlyURL = false)
    {
        string query = string.Format("/{0}/picture", facebookID);

        string param = width != null ? "&width=" + width.ToString() : string.Empty;
        param += height != null ? "&height=" + height.ToString() : string.Empty;
        param += type != null ? "&type=" + type : string.Empty;
        if (onlyURL)
        {
            param += "&redirect=false";
        }

        if (param != string.Empty)
        {
            query += "?g" + param;
        }

        return query;
    }

    /// <summary>
    /// Must be run through StartCoroutine; it waits for the download and calls back with the
    /// texture only when there is no error, so a failed download gives no callback at all.
    /// </summary>
    public IEnumerator LoadImgEnumerator(string imgURL, Action<Texture> callback)
    {
        var www = new WWW(imgURL);

        yield return www;

        if (www.error == null)
            callback(www.texture);
    }

    /// <summary>
    /// Checks the internet and then the server connection, showing a message and stopping if either
    /// is missing; otherwise it shows a progress bar that the result handlers hide on failure.
    /// </summary>
    public void FBLogin()
    {
        if (PlayerPrefs.GetInt("sound") == 1)//if sound is on
        {
            CallBreakManager.instanse.fingerClickAudio.Play();
        }



        if (!MultiPlayerManager.instance.isInternetConnected)
        {
            MainScreenScripts.instanse.showMessageBox("Please check yor Connection.");
        }
        else if (!MultiPlayerManager.instance.isServerConnected)
        {
            MainScreenScripts.instanse.showMessageBox("You are not connected with server.");
        }
        else {

            MainScreenScripts.instanse.showProgressBar("Sign in...");

            // Logging out first drops any existing session, so the login dialog asks again.
            FB.LogOut();
            if (!FB.IsLoggedIn)
            {
                if (FB.IsInitialized)
                {
                    FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email" }, HandleLoginResult);
                }
                else
                {
                    FBinit();
                    FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email" }, HandleLoginResult);
                }
            }
        }


    }


    /// <summary>
    /// Null, error, cancelled and empty results each hide the progress bar. On success the bar
    /// stays up, the access token and user_id are read from the raw JSON, and the name, email and
    /// picture requests follow.
    /// </summary>
    protected void HandleLoginResult(IResult result)
    {
        Debug.Log(result == null ? "Login result is null" : "Login result received");

        if (result == null)
        {
            MainScreenScripts.instanse.hideProgressBar();
            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            MainScreenScripts.instanse.hideProgressBar();

        }
        else if (result.Cancelled)
        {
            
            MainScreenScripts.instanse.hideProgressBar();
            
            Debug.Log("Cancelled - Check log for details");

        }

        else if (!string.IsNullOrEmpty(result.RawResult))
        {

             var dict = JsonMapper.ToObject(result.RawResult);

            facebook_accessToken = dict["access_token"].ToString();
            // user_id is stored before the name request is sent because HandlUserNameResult passes
            // it to addFacebookUser.
            user_id = dict["user_id"].ToString();
            FB.API("/me?fields=name,email", HttpMethod.GET, HandlUserNameResult);
            // This picture is 125 by 125, while FBinit and GetUserDp ask for 128 by 128.
            FB.API(GetPictureQuery("me", 125, 125), HttpMethod.GET, HandlUserDpResult);



        }
        else
        {
            MainScreenScripts.instanse.hideProgressBar();
        }
    }

    /// <summary>
    /// Reads the name and email from the Graph response and registers the user with
    /// MultiPlayerManager; the failure cases only hide the progress bar.
    /// </summary>
    protected void HandlUserNameResult(IResult result)
    {
        Debug.Log(result);
        if (result == null)
        {
            MainScreenScripts.instanse.hideProgressBar();

            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {

            MainScreenScripts.instanse.hideProgressBar();


            Debug.Log("Errro fetching name");


        }
        else if (result.Cancelled)
        {
            MainScreenScripts.instanse.hideProgressBar();

            Debug.Log("Result Cancelled");

        }

        else if (!string.IsNullOrEmpty(result.RawResult))
        {
           

            string email;

            // If the response has no email, an empty email is sent, not an earlier user's.
            if (Utilities.TryGetValue<string>(result.ResultDictionary, "email", out email) == true)
            {
                // The value is read a second time just for the log; email already holds it.
                Debug.Log("USER_EMAIL" + Utilities.TryGetValue<string>(result.ResultDictionary, "email", out email));
                string first_name;
                Utilities.TryGetValue<string>(result.ResultDictionary, "name", out first_name);
                user_name = first_name;
                user_email = email;
                MultiPlayerManager.instance.addFacebookUser(user_id, user_name, user_email);
            }
            else {
                string first_name;
                Utilities.TryGetValue<string>(result.ResultDictionary, "name", out first_name);
                user_name = first_name;
                user_email = string.Empty;
                MultiPlayerManager.instance.addFacebookUser(user_id, user_name, user_email);
            }
            
            
        }
        else
        {
            MainScreenScripts.instanse.hideProgressBar();

        }


    }

   /// <summary>
   /// Keeps the previous picture when the request fails or returns no texture.
   /// </summary>
   protected void HandlUserDpResult(IGraphResult result)
    {
        if (string.IsNullOrEmpty(result.Error) && result.Texture!=null)
        {
            facebook_dp = result.Texture;
        }
        else {
            
        }
    }


    /// <summary>
    /// Only runs with an initialized, logged-in SDK. The id of each entry in the response's data
    /// array is added to a SimpleJSON array, whose string form goes to requestFBFriendList.
    /// </summary>
    public void GetFbFriendListOnLoad()
	{
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            FB.API("/me/friends", HttpMethod.GET, result => {

                var dictionary = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(result.RawResult);
                var friendsList = (List<object>)dictionary["data"];
                SimpleJSON.JSONArray jsonFriendslist = new SimpleJSON.JSONArray();
                foreach (var dict in friendsList)
                {
                    string FBid = ((Dictionary<string, object>)dict)["id"].ToString();
                    jsonFriendslist.Add("friend_user_id", FBid);
                }
                MultiPlayerManager.instance.requestFBFriendList(jsonFriendslist.ToString());
                
            });
        }
        else
        {
            Debug.Log("NOT LOGIN OR INITIALIZED");


        }
    }


    /// <summary>
    /// Ends the SDK session only; the static id, name, email and picture stay as they were.
    /// </summary>
    public void fbLogout()
    {
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
            
        }
    }


    #endregion

}
