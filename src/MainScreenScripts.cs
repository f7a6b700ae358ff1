/*
 * Runs the main menu and the in-game overlay panels of a four-seat card game: it starts offline
 * games against bots, starts online games through MultiPlayerManager, and handles guest login,
 * profiles, daily bonus, purchases, reward videos and the friends list. Nearly every panel is a
 * prefab loaded from Resources, parented beside resourcePanel and pushed onto StackManager, and
 * its close handler pops and destroys the top entry, so the stack order must match what is on
 * screen. Other scripts reach the class through the static instanse set in Awake. The static
 * isPlayOnline flag decides what the quit confirmation and the message box OK button do, and each
 * click sound first checks the "sound" preference.
 */
using System.Collections;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainScreenScripts : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is null until the first Awake runs and afterwards points at the
    /// latest instance.
    /// </summary>
    public static MainScreenScripts instanse;
    /// <summary>
    /// Only its parent is used: each prefab panel created here is attached to resourcePanel's
    /// parent, so panels share that container and draw in the order they were added.
    /// </summary>
    public GameObject resourcePanel;
    public GameObject MainScreenPanel;
    public GameObject loginScreenPanel;

    /// <summary>
    /// Holds the panel built by RewardUser until ClaimReward reads it. A second RewardUser call
    /// before claiming replaces the reference.
    /// </summary>
    public GameObject watchVideoOk;
    /// <summary>
    /// Replaced on each roomPlayerProfile call with the newest seat profile panel. Being public,
    /// other code can fill it after it is created.
    /// </summary>
    public GameObject rPlayerProfile;
    public GameObject tableInfoButton;
    public GameObject scoreButton;
    public GameObject yourTurnPanel;
    /// <summary>
    /// Set by dailyBonus and read by dailyBonusOK, so the OK handler always acts on the most
    /// recently created bonus panel.
    /// </summary>
    public GameObject DailyBonus;
    /// <summary>
    /// Replaced each time loadingProgressBar runs; the spinner itself is removed through the stack,
    /// not through this field.
    /// </summary>
    public GameObject loadingProgress;
    public GameObject fbFriendsButton;
    public GameObject showOnlineMessageBox;
    /// <summary>
    /// The purchase panel built by watchVideoPanel, whose product rows and video button are wired
    /// up there.
    /// </summary>
    public GameObject watchVideo;
    /// <summary>
    /// Static, so it outlives scene reloads. onlineGamePlaye sets it to true; offlineGameStart and
    /// confirmanationYes set it back to false.
    /// </summary>
    public static bool isPlayOnline;
    public AudioSource backGroundAudio;
    public AudioSource coinCollectionSound;
    public Text waitingText;
    public Text gameStartText;
    public Text progressBarText;

    string playstoreLink = "https://play.google.com/store/apps/details?id=com.example.callbreak";
    public static bool setMusicOn = true;
    public float startTime = 2.0f;
    /// <summary>
    /// Tint given to the disabled Online button while the loading spinner shows;
    /// hideloadingProgressBar restores white.
    /// </summary>
    public Color onlineButtonColor;

    /// <summary>
    /// Awake runs before Start, so by the time Start runs the login panel may already be open.
    /// Start relies on that to skip the loading spinner for logged-out users.
    /// </summary>
    void Awake()
    {
        instanse = this;

        // PlayerPrefs.GetInt returns 0 for a missing key, so on first run this test depends on
        // whatever value MultiPlayerManager.LOGOUT holds.
        if (PlayerPrefs.GetInt("isLoginWith") == MultiPlayerManager.LOGOUT)
        {
            loginScreenPanel.SetActive(true);
        }
        else
        {
            // A logged-in user's profile is requested only when the server is already connected;
            // otherwise nothing is requested here.
            if (MultiPlayerManager.instance.isServerConnected)
            {
                MultiPlayerManager.instance.userProfile();
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // Seeds all three settings to 1 (on) the first time only. Every later sound check compares
        // against exactly 1, so any other stored value counts as off.
        if (!PlayerPrefs.HasKey("music")) PlayerPrefs.SetInt("music", 1);
        if (!PlayerPrefs.HasKey("sound")) PlayerPrefs.SetInt("sound", 1);
        if (!PlayerPrefs.HasKey("vibrate")) PlayerPrefs.SetInt("vibrate", 1);

        // A stored 0 for music stops the background track; any other value plays it.
        if (PlayerPrefs.GetInt("music") == 0)
            backGroundAudio.Stop();
        else
            backGroundAudio.Play();

        // The screen stays awake while this scene runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // The spinner appears only when the server is not yet connected and the login panel is
        // closed. In every other case hideloadingProgressBar enables the Online button, and it
        // also pops the top stack entry unless that entry is a winner, bid or reward panel.
        if (!MultiPlayerManager.instance.isServerConnected && !loginScreenPanel.activeSelf)
        {
            loadingProgressBar();
        }
        else
            hideloadingProgressBar();
    }

    /// <summary>
    /// Chooses the dialog by state. During an online game (main panel hidden) it shows
    /// ConfirmationPanel; from the menu, or during an offline game, it shows ConfirmationPanelQuit.
    /// In both prefabs child 3 must be the Yes button and child 4 the No button.
    /// </summary>
    public void confirmationMethod()
    {
        ChatScript.instance.closePanel();
        if (isPlayOnline && !MainScreenPanel.activeSelf)
        {
            GameObject confirmationPanel = Instantiate(Resources.Load("ConfirmationPanel")) as GameObject;
            confirmationPanel.name = "ConfirmationPanel";
            confirmationPanel.transform.SetParent(resourcePanel.transform.parent, false);
            StackManager.instance.Push(confirmationPanel);

            confirmationPanel.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
            {
                confirmanationYes();
            });

            confirmationPanel.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
            {
                confirmanationNo();
            });
        }
        else
        {
            GameObject confirmationPanel = Instantiate(Resources.Load("ConfirmationPanelQuit")) as GameObject;
            confirmationPanel.name = "ConfirmationPanelQuit";
            confirmationPanel.transform.SetParent(resourcePanel.transform.parent, false);
            StackManager.instance.Push(confirmationPanel);

            confirmationPanel.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() =>
            {
                confirmanationYes();
            });

            confirmationPanel.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(() =>
            {
                confirmanationNo();
            });
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Switches to a local game: it hides the menu, shows the score button and the back cards, and
    /// labels seats 1 to 3 as bots. It then starts the card and UI managers, and only after a short
    /// delay starts each seat's player logic.
    /// </summary>
    public void offlineGameStart()
    {
        isPlayOnline = false;
        ChatScript.instance.chatButton.SetActive(false);
        backGroundAudio.Stop();
        hideloadingProgressBar();
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();

        // WaitForSeconds runs on scaled time, so if the time scale were left at 0 the coroutine
        // below would never resume. Resetting it here avoids that.
        Time.timeScale = 1f;
        MainScreenPanel.SetActive(false);
        scoreButton.SetActive(true);
        for (int i = 0; i < CallBreakManager.instanse.backCards.Count; i++)
        {
            CallBreakManager.instanse.backCards[i].SetActive(true);
        }
        // Assumes currentPlayers holds at least four seats, indices 0 to 3. The child paths below
        // depend on the seat prefab hierarchy.
        for (int i = 0; i <= 3; i++)
        {
            CallBreakManager.instanse.currentPlayers[i].transform.GetChild(0).transform.GetChild(1).transform.GetChild(1).GetChild(0).GetComponent<RawImage>().color = Color.white;
            // Seat 0 gets an empty string on child 0. Seats 1 to 3 get their bot label on child 3:
            // seat 1 is "        BOT 1" with leading spaces, seat 3 is "BOT 3" with trailing
            // spaces, and seat 2 is plain "BOT 2".
            if (i == 0)
                CallBreakManager.instanse.currentPlayers[i].transform.GetChild(0).transform.GetChild(1).transform.GetChild(0).gameObject.GetComponent<Text>().text = string.Empty;
            else if (i == 1)
                CallBreakManager.instanse.currentPlayers[i].transform.GetChild(0).transform.GetChild(1).transform.GetChild(3).gameObject.GetComponent<Text>().text = "        BOT " + i;
            else if (i == 3)
                CallBreakManager.instanse.currentPlayers[i].transform.GetChild(0).transform.GetChild(1).transform.GetChild(3).gameObject.GetComponent<Text>().text = "BOT " + i + "           ";
            else
                CallBreakManager.instanse.currentPlayers[i].transform.GetChild(0).transform.GetChild(1).transform.GetChild(3).gameObject.GetComponent<Text>().text = "BOT " + i;
        }
        // Clears the static card-click flags left over from a previous game before dealing starts.
        CardBehaviour.oneClick = false;
        CardBehaviour.isCardClicked = false;
        // Order matters: callBreakStart and uimanagerStart run now, while each player's
        // startMethodCode runs 0.6 s later in WaitForNewRound.
        CallBreakManager.instanse.callBreakStart();
        UIManager.instance.uimanagerStart();
        StartCoroutine(WaitForNewRound());
    }

    /// <summary>
    /// Waits 0.6 s of scaled time, then calls startMethodCode on each of the four seats in order
    /// from 0 to 3.
    /// </summary>
    IEnumerator WaitForNewRound()
    {
        yield return new WaitForSeconds(0.6f);
        for (int i = 0; i <= 3; i++)
        {
            CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>().startMethodCode();
        }
    }
    /// <summary>
    /// Checks conditions in a fixed order: internet, then server, then login state, then a coin
    /// balance above zero. Only the first failing check reports; a balance of 0 or less is refused.
    /// On success it readies the table and asks the server to join.
    /// </summary>
    public void onlineGamePlaye()
    {
        Debug.Log(".NetworkConnectivity " + NPBinding.NetworkConnectivity.IsConnected);
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        if (!MultiPlayerManager.instance.isInternetConnected)
        {
            showMessageBox("Please check your Connection.");
        }
        else if (!MultiPlayerManager.instance.isServerConnected)
        {
            showMessageBox("You are not connected with server.");
        }
        else if (PlayerPrefs.GetInt("isLoginWith") == MultiPlayerManager.LOGOUT)
        {
            loginScreenPanel.SetActive(true);
        }
        else if (MultiPlayerManager.instance.userCoin <= 0)
        {
            showMessageBox("You don't have sufficient coin.");
        }
        else
        {
            isPlayOnline = true;
            ChatScript.instance.chatButton.SetActive(true);
            fbFriendsButton.SetActive(false);
            MultiPlayerGame.instance.resetGame();
            UIManager.instance.uimanagerStart();
            // Resets the static card layout state before the online deal, just as offlineGameStart
            // resets the click flags.
            CardBehaviour.totalCards = 13;
            CardBehaviour.reArrengeX = .01f;
            CardBehaviour.isCardClicked = false;
            CardBehaviour.oneClick = false;
            backGroundAudio.Stop();
            if (PlayerPrefs.GetInt("sound") == 1)
                CallBreakManager.instanse.fingerClickAudio.Play();

            MainScreenPanel.SetActive(false);
            // Online games hide the back cards. Each one is also appended to backCardsMajorCopy in
            // list order; the list is not cleared here.
            for (int i = 0; i < CallBreakManager.instanse.backCards.Count; i++)
            {
                CallBreakManager.instanse.backCards[i].SetActive(false);
                CallBreakManager.instanse.backCardsMajorCopy.Add(CallBreakManager.instanse.backCards[i]);
            }
            // The join request goes out only after the table UI is reset, and the waiting text is
            // shown right after it.
            MultiPlayerManager.instance.RequestJoin();
            waitingText.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// From the menu it quits the application, which is ignored when running in the editor. From a
    /// game it leaves the online match when online, then reloads scene 0. LoadScene completes on
    /// the next frame, so the reset and pop below still run first.
    /// </summary>
    public void confirmanationYes()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        if (MainScreenPanel.activeSelf)
        {
            Application.Quit();
        }
        else
        {
            if (isPlayOnline)
                MultiPlayerManager.instance.LeaveGame();
            SceneManager.LoadScene(0);
        }
        isPlayOnline = false;
        Destroy(StackManager.instance.Pop());
    }
    /// <summary>
    /// Closes the dialog by popping, so the confirmation panel must still be on top of the stack.
    /// </summary>
    public void confirmanationNo()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        Destroy(StackManager.instance.Pop());

    }

    /// <summary>
    /// Closes the login panel without signing in. The player keeps the logged-out state, and
    /// onlineGamePlaye will reopen this panel.
    /// </summary>
    public void skipButtonCliked()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        loginScreenPanel.SetActive(false);
    }

    public void sitAgainYesButtonClicked()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        MultiPlayerManager.instance.SitAgain();
    }

    /// <summary>
    /// After the same internet and server checks as online play, it shows a "sign in..." spinner.
    /// It reuses a stored guest token to fetch user details, or creates a new guest when no token
    /// is stored.
    /// </summary>
    public void GuestUserClicked()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();

        if (!MultiPlayerManager.instance.isInternetConnected)
        {
            showMessageBox("Please check yor Connection.");
        }
        else if (!MultiPlayerManager.instance.isServerConnected)
        {
            showMessageBox("You are not connected with server.");
        }
        else
        {
            showProgressBar("sign in...");
            if (PlayerPrefs.GetString("authGuestToken") != string.Empty)
            {
                MultiPlayerManager.instance.requestGetUserDetail(PlayerPrefs.GetString("authGuestToken"));
            }
            else
                MultiPlayerManager.instance.addGuestUser();
        }
    }


    /// <summary>
    /// Builds the local user's profile from MultiPlayerManager's current values. Child 2 of the
    /// prefab must be the close button.
    /// </summary>
    public void playerProfileClicked()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        GameObject playerProfilePanel = Instantiate(Resources.Load("PlayerProfilePanel")) as GameObject;
        playerProfilePanel.name = "PlayerProfilePanel";
        playerProfilePanel.transform.SetParent(resourcePanel.transform.parent, false);
        StackManager.instance.Push(playerProfilePanel);
        playerProfilePanel.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
        {
            playerProfileClose();
        });

        playerProfilePanel.transform.Find("ImageProfilePanel/Image/RawImageDP").gameObject.GetComponent<RawImage>().texture = MultiPlayerManager.instance.userDP;
        playerProfilePanel.transform.Find("ImageProfilePanel/Name").gameObject.GetComponent<Text>().text = MultiPlayerManager.userName;
        playerProfilePanel.transform.Find("ImageProfilePanel/Level").gameObject.GetComponent<Text>().text = "Level: " + MultiPlayerManager.instance.userLevel.ToString();
        // The coin total goes through AbbrevationUtility.AbbreviateNumber, while games played and
        // games won below are shown in full.
        playerProfilePanel.transform.Find("ImageProfilePanel/Coin/Text").gameObject.GetComponent<Text>().text = AbbrevationUtility.AbbreviateNumber(MultiPlayerManager.instance.userCoin);

        playerProfilePanel.transform.Find("GamesPlayed/Text").gameObject.GetComponent<Text>().text = MultiPlayerManager.instance.totalGamePlay.ToString();
        playerProfilePanel.transform.Find("GamesWon/Text").gameObject.GetComponent<Text>().text = MultiPlayerManager.instance.winGame.ToString();
    }

    /// <summary>
    /// index selects the seat in currentPlayers. Only the avatar texture is copied here, from that
    /// seat's Profile_Pannel path; filling in the rest is left to
    /// MultiPlayerGame.instance.playerProfile.
    /// </summary>
    public void roomPlayerProfile(int index)
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        rPlayerProfile = Instantiate(Resources.Load("PlayerProfilePanel")) as GameObject;
        rPlayerProfile.name = "PlayerProfilePanel";
        rPlayerProfile.transform.SetParent(resourcePanel.transform.parent, false);
        StackManager.instance.Push(rPlayerProfile);
        rPlayerProfile.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
        {
            playerProfileClose();
        });

        rPlayerProfile.transform.Find("ImageProfilePanel/Image/RawImageDP").gameObject.GetComponent<RawImage>().texture = CallBreakManager.instanse.currentPlayers[index].transform.Find("Profile_Pannel/Canvas/Image/RawImage").GetComponent<RawImage>().texture;
        MultiPlayerGame.instance.playerProfile(index);
    }
    /// <summary>
    /// Pops whatever is on top, so any panel pushed over the profile after it opened would be
    /// closed instead.
    /// </summary>
    public void playerProfileClose()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        Destroy(StackManager.instance.Pop());
    }

    /// <summary>
    /// Signs out of Facebook only when that was the login method, then stores LOGOUT so the next
    /// Awake opens the login panel. It hides main panel children 4 and 5 and the friends button,
    /// pops the top panel (the one holding the logout control), and shows login.
    /// </summary>
    public void logout()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        if (PlayerPrefs.GetInt("isLoginWith") == MultiPlayerManager.FB_LOGIN)
        {
            UserManager.instance.fbLogout();
        }
        PlayerPrefs.SetInt("isLoginWith", MultiPlayerManager.LOGOUT);
        MainScreenPanel.transform.GetChild(4).gameObject.SetActive(false);
        MainScreenPanel.transform.GetChild(5).gameObject.SetActive(false);
        fbFriendsButton.SetActive(false);
        Destroy(StackManager.instance.Pop());
        loginScreenPanel.SetActive(true);
    }

    /// <summary>
    /// Closes chat first so the box is not covered. The prefab needs the message text at child 1
    /// and the OK button at child 2.
    /// </summary>
    public void showMessageBox(string text)
    {
        ChatScript.instance.closePanel();
        GameObject messageBox = Instantiate(Resources.Load("MessageBox")) as GameObject;
        messageBox.name = "MessageBox";
        messageBox.transform.SetParent(resourcePanel.transform.parent, false);
        StackManager.instance.Push(messageBox);
        messageBox.transform.GetChild(1).GetComponent<Text>().text = text;
        messageBox.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() =>
        {
            messageBoxOKButton();
        });
    }

    /// <summary>
    /// During an online game any message box acts as a way out: after popping, it reloads scene 0
    /// and returns to the menu.
    /// </summary>
    public void messageBoxOKButton()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        Destroy(StackManager.instance.Pop());
        if (isPlayOnline)
            SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Replaces a spinner already on top of the stack so two never pile up; one lower in the stack
    /// is left alone. setLoopCount(-1) spins child 0 one full turn every 1.5 s without end.
    /// </summary>
    public void showProgressBar(string text)
    {
        ChatScript.instance.closePanel();
        if (StackManager.instance.Peek() != null)
        {
            if (StackManager.instance.Peek().name == "ProgressBar")
                Destroy(StackManager.instance.Pop());
        }
        GameObject progressBar = Instantiate(Resources.Load("ProgressBar")) as GameObject;
        progressBar.name = "ProgressBar";
        progressBar.transform.SetParent(resourcePanel.transform.parent, false);
        StackManager.instance.Push(progressBar);
        LeanTween.rotate(progressBar.transform.GetChild(0).GetComponent<RectTransform>(), 360, 1.5f).setLoopCount(-1);
        progressBar.transform.GetChild(1).GetComponent<Text>().text = text;
    }

    /// <summary>
    /// Pops the top entry unless it is a WinnerPanel, UserBidPanel, MessageBox or RewardPanel. The
    /// name is not checked against ProgressBar, so any other panel on top is removed.
    /// </summary>
    public void hideProgressBar()
    {
        if (StackManager.instance.Peek() == null
            || (StackManager.instance.Peek().name != "WinnerPanel" && StackManager.instance.Peek().name != "UserBidPanel" && StackManager.instance.Peek().name != "MessageBox" && StackManager.instance.Peek().name != "RewardPanel"))
            Destroy(StackManager.instance.Pop());
    }
    /// <summary>
    /// Pops the top entry without any condition before pushing the spinner, then disables the
    /// Online button and tints it with onlineButtonColor.
    /// </summary>
    public void loadingProgressBar()
    {
        Destroy(StackManager.instance.Pop());
        loadingProgress = Instantiate(Resources.Load("loadingProgressBar")) as GameObject;
        loadingProgress.name = "loadingProgressBar";
        loadingProgress.transform.SetParent(resourcePanel.transform.parent, false);
        StackManager.instance.Push(loadingProgress);
        LeanTween.rotate(loadingProgress.transform.GetChild(0).GetComponent<RectTransform>(), 360, 1.5f).setLoopCount(-1);
        MainScreenPanel.transform.Find("Online").GetComponent<Button>().interactable = false;
        MainScreenPanel.transform.Find("Online").GetComponent<Button>().image.color = onlineButtonColor;
    }
    /// <summary>
    /// Unlike hideProgressBar, a MessageBox is not in the kept list, so a message box on top is
    /// popped here.
    /// </summary>
    public void hideloadingProgressBar()
    {
        MainScreenPanel.transform.Find("Online").GetComponent<Button>().interactable = true;
        MainScreenPanel.transform.Find("Online").GetComponent<Button>().image.color = Color.white;
        if (StackManager.instance.Peek() == null
            || (StackManager.instance.Peek().name != "WinnerPanel" && StackManager.instance.Peek().name != "UserBidPanel" && StackManager.instance.Peek().name != "RewardPanel"))
            Destroy(StackManager.instance.Pop());
    }

    /// <summary>
    /// Prize figures come from ROOM_COIN. For example, with ROOM_COIN = 500, the first prize shows
    /// 1500 (three times the bet), and the bet and second prize each show 500, all passed through
    /// AbbreviateNumber.
    /// </summary>
    public void showTableInfo()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        GameObject infoPanel = Instantiate(Resources.Load("TabelDataPanel")) as GameObject;
        infoPanel.name = "TabelDataPanel";
        infoPanel.transform.SetParent(resourcePanel.transform.parent, false);
        StackManager.instance.Push(infoPanel);
        infoPanel.transform.Find("OK").GetComponent<Button>().onClick.AddListener(() =>
        {
            showTableInfoOKButton();
        });

        infoPanel.transform.Find("1stPrize/Image/Text").gameObject.GetComponent<Text>().text = AbbrevationUtility.AbbreviateNumber(MultiPlayerManager.instance.ROOM_COIN * 3);
        infoPanel.transform.Find("BetAmount/Image/Text").gameObject.GetComponent<Text>().text = AbbrevationUtility.AbbreviateNumber(MultiPlayerManager.instance.ROOM_COIN);
        infoPanel.transform.Find("2ndPrize/Image/Text").gameObject.GetComponent<Text>().text = AbbrevationUtility.AbbreviateNumber(MultiPlayerManager.instance.ROOM_COIN);

    }
    public void showTableInfoOKButton()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        Destroy(StackManager.instance.Pop());
    }

    /// <summary>
    /// Opened without a click sound. The coin amount is read from MultiPlayerManager when the panel
    /// is built, and OK leads to dailyBonusOK.
    /// </summary>
    public void dailyBonus()
    {
        DailyBonus = Instantiate(Resources.Load("DailyBonusPanel")) as GameObject;
        DailyBonus.name = "DailyBonusPanel";
        DailyBonus.transform.SetParent(resourcePanel.transform.parent, false);
        StackManager.instance.Push(DailyBonus);
        DailyBonus.transform.Find("Coin/Text").gameObject.GetComponent<Text>().text = MultiPlayerManager.instance.dailyBonusCoin.ToString();
        DailyBonus.transform.Find("OK").GetComponent<Button>().onClick.AddListener(() =>
        {
            dailyBonusOK();
        });
    }

    public void dailyBonusOK()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        // One tap claims the bonus: the button takes no more during the animation.
        DailyBonus.transform.Find("OK").GetComponent<Button>().interactable = false;
        StartCoroutine(StartCoinAnim(DailyBonus));
    }

    /// <summary>
    /// The loop runs for i from 0 to 25, giving 26 coins spaced 0.05 s apart, about 1.3 s in all.
    /// Each coin flies for 0.3 s and then destroys itself. Coins sit on the panel's parent, so they
    /// finish their flight after the panel is gone. Only then is the bonus requested and the top
    /// panel popped.
    /// </summary>
    IEnumerator StartCoinAnim(GameObject Parent)
    {
        for (int i = 0; i <= 25; i++)
        {
            if (PlayerPrefs.GetInt("sound") == 1)
                coinCollectionSound.Play();
            GameObject coin = Instantiate(Resources.Load("Coin")) as GameObject;
            coin.transform.SetParent(Parent.transform.parent);
            coin.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-52f, -20f, 0f);
            coin.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            LeanTween.move(coin.GetComponent<RectTransform>(), new Vector3(20f, -184f, 0f), 0.3f).setEaseOutCubic().setDestroyOnComplete(true);
            yield return new WaitForSeconds(0.05f);
        }
        MultiPlayerManager.instance.DailyBonusRequest();
        Destroy(StackManager.instance.Pop());
    }

    /// <summary>
    /// The product index comes from the name of the selected UI object, which watchVideoPanel sets
    /// to its list index. A non-numeric name makes int.Parse throw, and an index beyond inAppData
    /// fails on lookup. Price and value are only logged; the purchase goes through
    /// BuyProductWithIndex.
    /// </summary>
    public void purchaseProduct()
    {
        int productIndex = int.Parse(EventSystem.current.currentSelectedGameObject.name);
        Debug.Log("productID " + productIndex);

        string productPrice = MultiPlayerManager.instance.inAppData[productIndex].productPrice;
        Debug.Log("productPrice " + productPrice);


        string productValue = MultiPlayerManager.instance.inAppData[productIndex].productValue;
        Debug.Log("productValue " + productValue);

        InAppManager.instance.BuyProductWithIndex(productIndex);
    }
    /// <summary>
    /// Adds one row per entry in inAppData. Index 0 uses Product_1, index 1 uses Product_2, and
    /// every later index uses Product_3. Each row is named by its index for purchaseProduct.
    /// SetParent keeps the world position here, so the scale is reset to 1 afterwards.
    /// </summary>
    public void watchVideoPanel()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        watchVideo = Instantiate(Resources.Load("PurchaseCoinPanel")) as GameObject;
        watchVideo.name = "PurchaseCoinPanel";
        watchVideo.transform.SetParent(resourcePanel.transform.parent, false);
        StackManager.instance.Push(watchVideo);

        for (int j = 0; j < MultiPlayerManager.instance.inAppData.Count; j++)
        {
            Debug.Log("productDisplayValue " + MultiPlayerManager.instance.inAppData[j].productDisplayValue);

            if (j == 0)
            {
                GameObject product = Instantiate(Resources.Load("PurchaseProducts/Product_1")) as GameObject;
                product.name = j.ToString();
                product.transform.SetParent(watchVideo.transform.Find("HorizontalView/Content"));
                product.transform.localScale = new Vector3(1f, 1f, 1f);
                product.transform.Find("Text").GetComponent<Text>().text = MultiPlayerManager.instance.inAppData[j].productDisplayValue;
                product.transform.Find("Button/Text").GetComponent<Text>().text = MultiPlayerManager.instance.inAppData[j].productMetadata.localizedPriceString;
                product.GetComponent<Button>().onClick.AddListener(() =>
                {
                    purchaseProduct();
                });
                if (MultiPlayerManager.instance.inAppData[j].isBestOfferAvailable)
                {
                    product.transform.Find("BestOffer").gameObject.SetActive(true);
                }
            }
            else if (j == 1)
            {
                GameObject product = Instantiate(Resources.Load("PurchaseProducts/Product_2")) as GameObject;
                product.name = j.ToString();
                product.transform.SetParent(watchVideo.transform.Find("HorizontalView/Content"));
                product.transform.localScale = new Vector3(1f, 1f, 1f);
                product.transform.Find("Text").GetComponent<Text>().text = MultiPlayerManager.instance.inAppData[j].productDisplayValue;
                product.transform.Find("Button/Text").GetComponent<Text>().text = MultiPlayerManager.instance.inAppData[j].productMetadata.localizedPriceString;
                product.GetComponent<Button>().onClick.AddListener(() =>
                {
                    purchaseProduct();
                });
                if (MultiPlayerManager.instance.inAppData[j].isBestOfferAvailable)
                {
                    product.transform.Find("BestOffer").gameObject.SetActive(true);
                }
            }
            else
            {
                GameObject product = Instantiate(Resources.Load("PurchaseProducts/Product_3")) as GameObject;
                product.name = j.ToString();
                product.transform.SetParent(watchVideo.transform.Find("HorizontalView/Content"));
                product.transform.localScale = new Vector3(1f, 1f, 1f);
                product.transform.Find("Text").GetComponent<Text>().text = MultiPlayerManager.instance.inAppData[j].productDisplayValue;
                product.transform.Find("Button/Text").GetComponent<Text>().text = MultiPlayerManager.instance.inAppData[j].productMetadata.localizedPriceString;
                product.GetComponent<Button>().onClick.AddListener(() =>
                {
                    purchaseProduct();
                });
                if (MultiPlayerManager.instance.inAppData[j].isBestOfferAvailable)
                {
                    product.transform.Find("BestOffer").gameObject.SetActive(true);
                }
            }
        }

        // Starts the scroll sweep right away; the video button and close button are wired up while
        // it runs.
        StartCoroutine(productShowAnimation(watchVideo));

        // The button is enabled only if a reward ad is already loaded when the panel opens. It is
        // not rechecked later, so an ad that loads afterwards leaves it disabled.
        if (AdmobManager.instance.IsRewardVideoAdLoaded())
        {
            watchVideo.transform.Find("PlayVideoButton/Image/Text").GetComponent<Text>().text = "Watch video";
            watchVideo.transform.Find("PlayVideoButton").GetComponent<Button>().interactable = true;
            watchVideo.transform.Find("PlayVideoButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                AdmobManager.instance.ShowRewardVideo();
            });
        }
        else
        {
            watchVideo.transform.Find("PlayVideoButton/Image/Text").GetComponent<Text>().text = "No Video";
            watchVideo.transform.Find("PlayVideoButton").GetComponent<Button>().interactable = false;

        }

        watchVideo.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            watchVideoPanelClose();
        });


    }

    /// <summary>
    /// Sweeps the list from its right end (1) toward the left (0) in steps of 0.1, pausing 0.05 s
    /// between steps, which takes about 0.5 s. Float rounding can end the loop just short of 0, so
    /// the last line sets exactly 0.
    /// </summary>
    public IEnumerator productShowAnimation(GameObject watchVideo)
    {
        for (float i = 1; i >= 0; i = i - 0.1f)
        {
            watchVideo.transform.Find("HorizontalView").GetComponent<ScrollRect>().horizontalNormalizedPosition = i;
            yield return new WaitForSeconds(0.05f);
        }
        watchVideo.transform.Find("HorizontalView").GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;

    }

    /// <summary>
    /// Builds the reward panel and pushes it only after wiring OK, so the stack entry is complete
    /// when it becomes the top panel.
    /// </summary>
    public void RewardUser()
    {
        Debug.Log("INSIDE REWARD USER====>");

        watchVideoOk = Instantiate(Resources.Load("RewardPanel")) as GameObject;
        watchVideoOk.name = "RewardPanel";
        watchVideoOk.transform.SetParent(resourcePanel.transform.parent, false);

        watchVideoOk.transform.Find("OK").GetComponent<Button>().onClick.AddListener(() =>
        {
            ClaimReward();
        });

        StackManager.instance.Push(watchVideoOk);
    }

    /// <summary>
    /// ClaimReward plays no click sound and acts on watchVideoOk, the panel made most recently by
    /// RewardUser.
    /// </summary>
    public void ClaimReward()
    {
        // One tap claims the reward: the button takes no more during the animation.
        watchVideoOk.transform.Find("OK").GetComponent<Button>().interactable = false;
        StartCoroutine(StartCoinAnimForAd(watchVideoOk));
    }

    /// <summary>
    /// Works like StartCoinAnim but parents each coin to the panel itself. Popping and destroying
    /// the panel right after the 26th wait also destroys any coins still in flight. The server is
    /// told through WatchVideo before the pop.
    /// </summary>
    IEnumerator StartCoinAnimForAd(GameObject Parent)
    {
        for (int i = 0; i <= 25; i++)
        {
            if (PlayerPrefs.GetInt("sound") == 1)
                coinCollectionSound.Play();
            GameObject coin = Instantiate(Resources.Load("Coin")) as GameObject;
            coin.transform.SetParent(Parent.transform);
            coin.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-52f, -20f, 0f);
            coin.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            LeanTween.move(coin.GetComponent<RectTransform>(), new Vector3(20f, -184f, 0f), 0.3f).setEaseOutCubic().setDestroyOnComplete(true);
            yield return new WaitForSeconds(0.05f);
        }
        MultiPlayerManager.instance.WatchVideo();
        Destroy(StackManager.instance.Pop());
    }

    public void watchVideoPanelClose()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        Destroy(StackManager.instance.Pop());
    }

    /// <summary>
    /// boughtCoins is shown on the panel straight away. It is credited through InAppPurchaseAddCoin
    /// only after the 26-coin animation ends.
    /// </summary>
    public void ClaimBoughtCoins(int boughtCoins)
    {
        GameObject Parent = Instantiate(Resources.Load("AfterInApp")) as GameObject;
        Parent.name = "AfterInApp";
        Parent.transform.SetParent(resourcePanel.transform.parent, false);
        StackManager.instance.Push(Parent);
        Parent.transform.Find("Coin/Text").GetComponent<Text>().text = boughtCoins.ToString();

        StartCoroutine(StartCoinAnimForBoughtCoin(Parent, boughtCoins));
    }

    /// <summary>
    /// Same timing as the other coin animations, 26 coins at 0.05 s intervals, but with a slightly
    /// different end point (25, -190). The coins are children of the panel, so popping it removes
    /// them.
    /// </summary>
    IEnumerator StartCoinAnimForBoughtCoin(GameObject Parent, int boughtCoins)
    {
        for (int i = 0; i <= 25; i++)
        {
            if (PlayerPrefs.GetInt("sound") == 1)
                coinCollectionSound.Play();
            GameObject coin = Instantiate(Resources.Load("Coin")) as GameObject;
            coin.transform.SetParent(Parent.transform);
            coin.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-52f, -20f, 0f);
            coin.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            LeanTween.move(coin.GetComponent<RectTransform>(), new Vector3(25f, -190f, 0f), 0.3f).setEaseOutCubic().setDestroyOnComplete(true);
            yield return new WaitForSeconds(0.05f);
        }
        MultiPlayerManager.instance.InAppPurchaseAddCoin(boughtCoins);
        Destroy(StackManager.instance.Pop());
    }

    /// <summary>
    /// Creates one row per friend, named by list index for fbFriends, with offline rows using the
    /// sprite of their own Offline child. A toast coroutine starts for every friend in the same
    /// frame. They all share showOnlineMessageBox, so the last friend's text and colour are what
    /// shows.
    /// </summary>
    public void playingWithFBFriends()
    {
        GameObject PlayWithFriendsPanel = Instantiate(Resources.Load("PlayWithFriends")) as GameObject;
        PlayWithFriendsPanel.name = "PlayWithFriends";
        PlayWithFriendsPanel.transform.SetParent(resourcePanel.transform.parent, false);
        StackManager.instance.Push(PlayWithFriendsPanel);

        for (int i = 0; i < FBFriendManager.instance.FBFriendsList.Count; i++)
        {
            GameObject fbFriend = Instantiate(Resources.Load("Player")) as GameObject;
            fbFriend.name = i.ToString();
            fbFriend.transform.SetParent(PlayWithFriendsPanel.transform.Find("ScrollView/Content"), false);
            fbFriend.transform.localScale = new Vector3(1f, 1f, 1f);
            fbFriend.transform.Find("PlayerName").GetComponent<Text>().text = FBFriendManager.instance.FBFriendsList[i].userName;
            fbFriend.transform.Find("Coin").GetComponent<Text>().text = FBFriendManager.instance.FBFriendsList[i].userCoin.ToString();

            if (!FBFriendManager.instance.FBFriendsList[i].isOnline)
            {
                fbFriend.transform.Find("StatusButton").GetComponent<Image>().sprite = fbFriend.transform.Find("Offline").GetComponent<Image>().sprite;
                StartCoroutine(showOfflinFbFriendMessage(FBFriendManager.instance.FBFriendsList[i].userName));
            }
            else
            {
                StartCoroutine(showOnlineFbFriendMessage(FBFriendManager.instance.FBFriendsList[i].userName));
            }

            fbFriend.transform.Find("Send").GetComponent<Button>().onClick.AddListener(() =>
            {
                fbFriends();
            });

        }
        // A value of 1 scrolls the list to its top, so the first friend is visible.
        PlayWithFriendsPanel.transform.Find("ScrollView").GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
        PlayWithFriendsPanel.transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            FBFriendsPanelClose();
        });
    }
    public void FBFriendsPanelClose()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
            CallBreakManager.instanse.fingerClickAudio.Play();
        Destroy(StackManager.instance.Pop());
    }

    /// <summary>
    /// The Send button's parent row is named by list index, and that name is parsed back here to
    /// find the friend. The URL and online state are only logged.
    /// </summary>
    public void fbFriends()
    {
        int friendIndex = int.Parse(EventSystem.current.currentSelectedGameObject.transform.parent.name);
        Debug.Log("fbID " + friendIndex);

        string fbUrl = FBFriendManager.instance.FBFriendsList[friendIndex].fbUrl;
        Debug.Log("fbUrl " + fbUrl);


        bool isOnline = FBFriendManager.instance.FBFriendsList[friendIndex].isOnline;
        Debug.Log("isOnline " + isOnline);
    }

    /// <summary>
    /// Slides the shared toast to y = -35 over 0.3 s, holds it for 2 s, then slides it back to y =
    /// 60. Overlapping calls each send their own slide-back once their 2 s are up.
    /// </summary>
    public IEnumerator showOnlineFbFriendMessage(string fbName)
    {
        showOnlineMessageBox.GetComponent<Image>().color = new Color(0f, 100f, 0f, .75f);
        showOnlineMessageBox.transform.Find("Text").GetComponent<Text>().text = fbName + " is online";
        LeanTween.move(showOnlineMessageBox.GetComponent<RectTransform>(), new Vector2(0f, -35), 0.3f);
        yield return new WaitForSeconds(2f);
        LeanTween.move(showOnlineMessageBox.GetComponent<RectTransform>(), new Vector2(0f, 60), 0.3f);
    }

    /// <summary>
    /// Mirrors showOnlineFbFriendMessage but with a red background and an "is offline" message,
    /// using the same positions and timing.
    /// </summary>
    public IEnumerator showOfflinFbFriendMessage(string fbName)
    {
        showOnlineMessageBox.GetComponent<Image>().color = new Color(255f, 0f, 0f, .75f);
        showOnlineMessageBox.transform.Find("Text").GetComponent<Text>().text = fbName + " is offline";
        LeanTween.move(showOnlineMessageBox.GetComponent<RectTransform>(), new Vector2(0f, -35), 0.3f);
        yield return new WaitForSeconds(2f);
        LeanTween.move(showOnlineMessageBox.GetComponent<RectTransform>(), new Vector2(0f, 60), 0.3f);
    }

}
