/*
 * The networking work runs on a background task that connects, joins WebSocket frames into whole
 * text messages and queues them. It also queues two marker strings, one when the socket opens and
 * one when the attempt ends. Update handles the markers first: opening clears the connecting flag,
 * resends the profile and pending rewards or receipts, and rejoins a running online match. Closing
 * schedules another attempt RETRY_SECONDS later. Other messages are parsed by LitJson and passed
 * to the game objects by event name, with server turn ids turned into screen seats through
 * currentPlayerTurnMap. Outgoing requests are key/value dictionaries, dropped with a log line when
 * the socket is not open. Sit again reloads scene 0 and joins once the new scene's
 * MainScreenScripts exists.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The connection to the game server and the signed-in user's state. Messages are JSON text over a
/// WebSocket, each with an "event" name; what arrives is queued by the socket's thread and handled in
/// Update on the main thread, through the game's own methods for each event. Lives on a manager
/// template that SingletonManager instantiates (tag "MultiPlayer") and survives scene loads.
/// </summary>
public class MultiPlayerManager : MonoBehaviour
{
    /// <summary>
    /// Awake sets this, so the last instance to wake is the one kept.
    /// </summary>
    public static MultiPlayerManager instance;

    /// <summary>
    /// These values are kept in PlayerPrefs under "isLoginWith". Unity's GetInt returns 0 for a
    /// missing key, so a device that has never signed in counts as LOGOUT.
    /// </summary>
    public const int LOGOUT = 0;
    public const int FB_LOGIN = 1;
    public const int GUEST_LOGIN = 2;

    /// <summary>
    /// CreateSocketConnection does nothing while this is null or empty.
    /// </summary>
    public static string SERVER_URL;
    public static string userName;
    /// <summary>
    /// This holds a screen seat (0 is this player), not the server's turn id.
    /// </summary>
    public static int CURRENT_TURN_ID_INDEX;
    public static int GAMEROUND;
    /// <summary>
    /// This is this player's turn id on the server. The seat map uses it modulo 4.
    /// </summary>
    public static int PEER_ID;

    public bool isServerConnected;
    public bool isInternetConnected;
    public bool isForBid;

    public int userCoin;
    public int userLevel;
    public int totalGamePlay;
    public int winGame;
    public Texture2D userDP;
    public int dailyBonusCoin;
    public int ROOM_COIN;

    public List<InAppData> inAppData = new List<InAppData>();
    public List<RoomPlayers> roomPlayers = new List<RoomPlayers>();
    /// <summary>
    /// The index is the screen seat and the value is the server turn id. Seat() looks up the
    /// reverse.
    /// </summary>
    public int[] currentPlayerTurnMap = new int[4];
    public List<Cards> cardsArray = new List<Cards>();
    public List<Rounds> roundsArray = new List<Rounds>();
    public List<WinningScore> winningScoreList = new List<WinningScore>();

    /// <summary>
    /// The socket task queues these markers next to server text. Update then handles open and close
    /// in the same order as the messages around them.
    /// </summary>
    const string OPENED = "\u0001opened", CLOSED = "\u0001closed";
    const float RETRY_SECONDS = 3;
    /// <summary>
    /// Each attempt makes a new socket here. OnDisconnected sets this to null.
    /// </summary>
    ClientWebSocket socket;
    readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
    /// <summary>
    /// This is true from the start of an attempt until Update handles that attempt's OPENED or
    /// CLOSED. It keeps a second attempt from starting in between.
    /// </summary>
    bool connecting;
    /// <summary>
    /// DateTime.MaxValue means no retry is scheduled.
    /// </summary>
    DateTime retryAt = DateTime.MaxValue;
    bool sitAgainPending;
    /// <summary>
    /// This is the screen object from before the reload. Update compares it by reference to notice
    /// when the reloaded scene has made a new one.
    /// </summary>
    MainScreenScripts sitAgainScreen;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        isInternetConnected = NPBinding.NetworkConnectivity.IsConnected;
    }

    /// <summary>
    /// FirebaseManager.instance must already be set when this Start runs.
    /// </summary>
    void Start()
    {
        // The first Remote Config fetch; its DisplayData sets SERVER_URL and connects.
        FirebaseManager.instance.FetchData();
    }

    void Update()
    {
        // All messages queued since the last frame are handled here, oldest first.
        while (received.TryDequeue(out string message))
        {
            if (message == OPENED) OnConnected();
            else if (message == CLOSED) OnDisconnected();
            else Handle(JsonMapper.ToObject(message));
        }
        // A retry runs only when no attempt is in progress, nothing is connected and the scheduled
        // time has come.
        if (!connecting && !isServerConnected && DateTime.Now >= retryAt)
        {
            // The schedule is cleared before the attempt. Each scheduled retry therefore gives at
            // most one call.
            retryAt = DateTime.MaxValue;
            CreateSocketConnection();
        }
        // Sit again reloads scene 0 for a clean table, then joins as the Online button does.
        if (sitAgainPending && !ReferenceEquals(MainScreenScripts.instanse, sitAgainScreen))
        {
            sitAgainPending = false;
            MainScreenScripts.instanse.onlineGamePlaye();
        }
    }

    // The app's end drops the connection, as quitting does.
    void OnDestroy()
    {
        // Aborting makes the receive task's pending await throw. The catch below logs it.
        socket?.Abort();
    }

    public void CreateSocketConnection()
    {
        isInternetConnected = NPBinding.NetworkConnectivity.IsConnected;
        // There are four cases that start nothing: an attempt is already under way, the socket is
        // already open, there is no URL, or the device reports no network.
        if (connecting || IsSocketAvailableAndOpen() || string.IsNullOrEmpty(SERVER_URL) || !isInternetConnected)
            return;
        connecting = true;
        // The task keeps its own reference in ws. It goes on using that socket even after the
        // field is set to null or replaced.
        ClientWebSocket ws = socket = new ClientWebSocket();
        Uri uri = new Uri(SERVER_URL);
        Task.Run(async () =>
        {
            try
            {
                await ws.ConnectAsync(uri, CancellationToken.None);
                received.Enqueue(OPENED);
                // A message larger than the 16 KB buffer takes several reads, each added to text
                // until EndOfMessage. For example, a 40 KB message takes reads of 16, 16 and 8 KB.
                byte[] buffer = new byte[16384];
                MemoryStream text = new MemoryStream();
                while (ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    text.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        received.Enqueue(Encoding.UTF8.GetString(text.ToArray()));
                        // The length is set back to zero so the stream can hold the next message.
                        text.SetLength(0);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("Socket: " + e.Message);
            }
            received.Enqueue(CLOSED);
        });
    }

    public bool IsSocketAvailableAndOpen()
    {
        return socket != null && socket.State == WebSocketState.Open;
    }

    void OnConnected()
    {
        connecting = false;
        isServerConnected = true;
        Debug.Log("Connected to " + SERVER_URL);
        // This hides the loading bar that OnDisconnected shows after a drop.
        MainScreenScripts.instanse.hideloadingProgressBar();
        // Any stored login type other than LOGOUT counts as signed in, so the profile is asked for
        // again with the saved user_id.
        if (PlayerPrefs.GetInt("isLoginWith") != LOGOUT)
        {
            userProfile();
            // A match that was running when the connection dropped is joined again.
            if (MainScreenScripts.isPlayOnline)
                RequestJoin();
        }
        // A reward earned while offline is paid once the connection is back.
        if (AdmobManager.isRewardPending)
        {
            AdmobManager.isRewardPending = false;
            MainScreenScripts.instanse.RewardUser();
        }
        if (!string.IsNullOrEmpty(InAppManager.instance.lastPurchaseReciipt))
        {
            RequestRecieptValidation(InAppManager.instance.lastPurchaseReciipt);
            InAppManager.instance.lastPurchaseReciipt = string.Empty;
        }
    }

    void OnDisconnected()
    {
        // The loading bar is shown only when a live connection drops, not when an attempt fails.
        // Either way, the next try is scheduled RETRY_SECONDS from now.
        bool wasConnected = isServerConnected;
        connecting = false;
        isServerConnected = false;
        socket = null;
        if (wasConnected)
            MainScreenScripts.instanse.loadingProgressBar();
        retryAt = DateTime.Now.AddSeconds(RETRY_SECONDS);
    }

    void Send(Dictionary<string, object> message)
    {
        // An unsent message is not kept for later. It is only logged.
        if (!IsSocketAvailableAndOpen())
        {
            Debug.Log("Not sent, no connection: " + message["event"]);
            return;
        }
        byte[] bytes = Encoding.UTF8.GetBytes(JsonMapper.ToJson(message));
        // GetResult blocks the main thread until the frame is sent.
        socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
    }

    /// <summary>
    /// The pairs alternate between a string key and its value. For example, Message("bid", "bid",
    /// 3) gives {"event":"bid","bid":3}.
    /// </summary>
    static Dictionary<string, object> Message(string name, params object[] pairs)
    {
        Dictionary<string, object> message = new Dictionary<string, object> { { "event", name } };
        for (int i = 0; i < pairs.Length; i += 2)
            message[(string)pairs[i]] = pairs[i + 1];
        return message;
    }

    /// <summary>
    /// user_id is read from PlayerPrefs at each call. OnProfile writes it.
    /// </summary>
    public void userProfile() { Send(Message("userProfile", "user_id", PlayerPrefs.GetString("user_id"))); }
    public void addGuestUser() { Send(Message("addGuestUser")); }
    public void requestGetUserDetail(string token) { Send(Message("getUserDetail", "token", token)); }
    public void addFacebookUser(string id, string name, string email) { Send(Message("addFacebookUser", "fb_id", id, "name", name, "email", email)); }
    public void RequestJoin() { Send(Message("joinRoom", "user_id", PlayerPrefs.GetString("user_id"))); }
    public void LeaveGame() { Send(Message("leaveRoom")); }
    public void SendBid(int bid) { Send(Message("bid", "bid", bid)); }
    public void sendCard(string cardType, int cardValue, string cardKey) { Send(Message("throwCard", "card_type", cardType, "card_value", cardValue, "card_key", cardKey)); }
    public void sendEmoji(int emojiIndex) { Send(Message("chat", "emoji", emojiIndex)); }
    public void sendChat(string message) { Send(Message("chat", "message", message)); }
    public void DailyBonusRequest() { Send(Message("dailyBonus")); }
    public void WatchVideo() { Send(Message("watchVideo")); }
    public void InAppPurchaseAddCoin(int coins) { Send(Message("addCoins", "coins", coins)); }
    public void RequestRecieptValidation(string receipt) { Send(Message("validateReceipt", "receipt", receipt)); }
    public void requestFBFriendList(string friendIds) { Send(Message("fbFriends", "friends", friendIds)); }

    public void SitAgain()
    {
        // The top item of the StackManager stack is destroyed before the reload.
        Destroy(StackManager.instance.Pop());
        sitAgainPending = true;
        sitAgainScreen = MainScreenScripts.instanse;
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// A JSON number may be stored as int, long or double. A double is cut toward zero, so 7.9
    /// becomes 7. Num keeps fractions for doubles and passes every other kind through Int.
    /// </summary>
    static int Int(JsonData d) { return d.IsInt ? (int)d : d.IsLong ? (int)(long)d : (int)(double)d; }
    static float Num(JsonData d) { return d.IsDouble ? (float)(double)d : Int(d); }
    /// <summary>
    /// This turns a server turn id into a screen seat, and gives -1 when the id is not in the map.
    /// For example, with PEER_ID 2 the map is [2,3,0,1], so turn 0 is seat 2.
    /// </summary>
    int Seat(JsonData turn) { return Array.IndexOf(currentPlayerTurnMap, Int(turn)); }

    void Handle(JsonData m)
    {
        string name = (string)m["event"];
        MultiPlayerGame game = MultiPlayerGame.instance;
        switch (name)
        {
            case "profile": OnProfile(m); break;
            case "coins": OnCoins(m); break;
            case "error":
                MainScreenScripts.instanse.hideProgressBar();
                MainScreenScripts.instanse.showMessageBox((string)m["message"]);
                break;
            case "inAppData":
                // The packs are taken once; a later connection keeps the list that has the store's prices.
                if (InAppManager.isInAppDataFetchedFromServer)
                    break;
                InAppManager.isInAppDataFetchedFromServer = true;
                inAppData = m["packs"].Cast<JsonData>().Select(p => new InAppData((string)p["product_name"], (string)p["price"], (string)p["value"], (string)p["display"], (bool)p["best_offer"])).ToList();
                InAppManager.instance.InitializePurchasing(inAppData);
                break;
            case "receiptValid":
                MainScreenScripts.instanse.hideProgressBar();
                MainScreenScripts.instanse.ClaimBoughtCoins(InAppManager.instance.BoughtCoin((string)m["product_id"]));
                break;
            case "fbFriends":
                FBFriendManager.instance.FBFriendsList = m["friends"].Cast<JsonData>().Select(f => new FBFriendData((string)f["fb_id"], (string)f["name"], (string)f["picture"], Int(f["coins"]), (bool)f["online"])).ToList();
                break;
            case "roomPlayers": OnRoomPlayers(m); break;
            case "newRound":
                GAMEROUND = Int(m["round"]);
                isForBid = true;
                MainScreenScripts.instanse.waitingText.gameObject.SetActive(false);
                // The old round is cleared before cardsArray is replaced. The animation that
                // follows reads the new cards.
                game.beforeStartNewRound();
                cardsArray = ReadCards(m["cards"]);
                game.cardAnimationAndShowCards();
                break;
            case "turn": OnTurn(m); break;
            case "bid":
                game.isShowTimer = false;
                // win_hand and bid go to that seat's round record, and the turn timer stops.
                game.setUserRoundRecord(Seat(m["turn"]), Int(m["win_hand"]), Int(m["bid"]));
                break;
            case "cardThrown":
                game.playerThrowCard(Seat(m["turn"]), (string)m["card_key"], (bool)m["auto"]);
                break;
            case "trickWon":
                game.StartCoroutine(game.playerWinCard(Seat(m["turn"]), Int(m["win_hand"]), Int(m["bid"])));
                break;
            case "roundScore":
                roundsArray = m["rounds"].Cast<JsonData>().Select(r => new Rounds(Int(r["turn_id"]), Int(r["round"]), Num(r["points"]), Num(r["total_points"]))).ToList();
                UIManager.instance.clickScoreButton();
                break;
            case "winners":
                game.isShowTimer = false;
                winningScoreList = m["winners"].Cast<JsonData>().Select(w => new WinningScore((string)w["peer_id"], (string)w["user_id"], (string)w["user_name"], Num(w["total_points"]), Int(w["winning_coins"]))).ToList();
                game.winnerScore();
                break;
            case "roomBroken":
                game.isShowTimer = false;
                game.openSitAgainDialog((string)m["message"]);
                break;
            case "chat":
                // A message with an "emoji" key is shown as an emoji. Any other chat message is
                // shown as text.
                if (m.ContainsKey("emoji"))
                    ChatScript.instance.StartCoroutine(ChatScript.instance.showEmojis(Seat(m["turn"]), Int(m["emoji"])));
                else
                    ChatScript.instance.StartCoroutine(ChatScript.instance.showMessages(Seat(m["turn"]), (string)m["message"]));
                break;
            case "rejoin": OnRejoin(m); break;
            default: Debug.Log("Unknown event " + name); break;
        }
    }

    void OnProfile(JsonData m)
    {
        string loginType = (string)m["login_type"];
        PlayerPrefs.SetString("user_id", (string)m["user_id"]);
        // Any login type other than "Facebook" is stored as GUEST_LOGIN. The guest token is kept
        // only for "Guest".
        PlayerPrefs.SetInt("isLoginWith", loginType == "Facebook" ? FB_LOGIN : GUEST_LOGIN);
        if (loginType == "Guest")
            PlayerPrefs.SetString("authGuestToken", (string)m["token"]);
        userName = (string)m["user_name"];
        // The same message also carries the coins, level and game counts.
        OnCoins(m);
        MainScreenScripts main = MainScreenScripts.instanse;
        // A guest's picture is the texture of the main screen's child 6, which scene 0 builds as
        // DefaultAvatar.
        userDP = loginType == "Facebook" ? UserManager.instance.GetUserDp() : main.MainScreenPanel.transform.GetChild(6).GetComponent<UnityEngine.UI.RawImage>().texture as Texture2D;
        main.hideProgressBar();
        main.loginScreenPanel.SetActive(false);
        // Children 4 and 5 of the main screen are the Profile and Logout buttons in scene 0.
        main.MainScreenPanel.transform.GetChild(4).gameObject.SetActive(true);
        main.MainScreenPanel.transform.GetChild(5).gameObject.SetActive(true);
        // The friends button is shown only for Facebook users while the main screen is active.
        main.fbFriendsButton.SetActive(loginType == "Facebook" && main.MainScreenPanel.activeSelf);
        if (loginType == "Facebook")
            UserManager.instance.GetFbFriendListOnLoad();
        dailyBonusCoin = Int(m["daily_bonus"]);
        if (dailyBonusCoin > 0)
            main.dailyBonus();
    }

    void OnCoins(JsonData m)
    {
        userCoin = Int(m["coins"]);
        userLevel = Int(m["level"]);
        totalGamePlay = Int(m["total_game_play"]);
        winGame = Int(m["win_game"]);
    }

    void OnRoomPlayers(JsonData m)
    {
        // The mapping below depends on this value. Screen seat s holds server turn id (PEER_ID +
        // s) % 4.
        PEER_ID = Int(m["peer_id"]);
        ROOM_COIN = Int(m["room_coin"]);
        roomPlayers = m["players"].Cast<JsonData>().Select(p => new RoomPlayers((string)p["user_id"], (string)p["user_name"], Int(p["level"]), Int(p["coins"]), Int(p["total_game_play"]), Int(p["win_game"]), (string)p["login_type"])).ToList();
        // Screen seat 0 is this player; the others follow in the room's order.
        for (int seat = 0; seat < 4; seat++)
            currentPlayerTurnMap[seat] = (PEER_ID + seat) % 4;
        MultiPlayerGame.instance.hidePlayerName();
        // A player's index in the list is taken as their server turn id. For example, with PEER_ID
        // 1 the map is [1,2,3,0], so player 0 sits at screen seat 3.
        for (int i = 0; i < roomPlayers.Count; i++)
            MultiPlayerGame.instance.managePlayer(roomPlayers[i].userName, Array.IndexOf(currentPlayerTurnMap, i), roomPlayers[i].loginType, roomPlayers[i].userID);
    }

    void OnTurn(JsonData m)
    {
        MultiPlayerGame game = MultiPlayerGame.instance;
        int seat = Seat(m["turn"]);
        CURRENT_TURN_ID_INDEX = seat;
        isForBid = (bool)m["is_bid"];
        game.timeLeft = Num(m["time_left"]);
        game.isShowTimer = true;
        // This path is Profile_Pannel, Canvas, Timer, Fill in the seat that scene 0 builds. It
        // shows the timer fill for the current seat.
        CallBreakManager.instanse.currentPlayers[seat].transform.GetChild(0).GetChild(1).GetChild(2).GetChild(0).gameObject.SetActive(true);
        MainScreenScripts.instanse.yourTurnPanel.SetActive(seat == 0);
        // For other seats, only the timer and the "your turn" flag change.
        if (seat != 0)
            return;
        if (isForBid)
        {
            game.chooseForBid();
            return;
        }
        PlayerBehaviour me = CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>();
        // Turning on the colliders lets clicks reach the cards in hand. Scene 0 builds every card
        // with its collider off.
        foreach (GameObject card in me.playerCard)
            card.GetComponent<BoxCollider2D>().enabled = true;
        game.availableToThrowCardsAnimation();
    }

    static List<Cards> ReadCards(JsonData cards)
    {
        return cards.Cast<JsonData>().Select(c => new Cards((string)c["card_type"], Int(c["card_value"]), (string)c["card_key"])).ToList();
    }

    void OnRejoin(JsonData m)
    {
        MultiPlayerGame game = MultiPlayerGame.instance;
        GAMEROUND = Int(m["round"]);
        UIManager.instance.gameRound.text = "Round " + GAMEROUND + "/5";
        MainScreenScripts.instanse.waitingText.gameObject.SetActive(false);
        cardsArray = ReadCards(m["cards"]);
        // The cards must be read into cardsArray first, because they are placed from that list.
        game.reAssigneCard();
        foreach (JsonData played in m["table"])
        {
            // The card is found by its name, such as "10H". Single throws unless exactly one card
            // matches.
            GameObject card = CallBreakManager.instanse.cardDeck.Single(c => c.name == (string)played["card_key"]);
            card.SetActive(true);
            game.cardsOnTableList.Add(card);
            game.setCardOnTable(Seat(played["turn"]), card);
        }
        foreach (JsonData bid in m["bids"])
            CallBreakManager.instanse.currentPlayers[Seat(bid["turn"])].GetComponent<PlayerBehaviour>().playerBidText.text = Int(bid["win_hand"]) + "/" + Int(bid["bid"]);
        roundsArray = m["rounds"].Cast<JsonData>().Select(r => new Rounds(Int(r["turn_id"]), Int(r["round"]), Num(r["points"]), Num(r["total_points"]))).ToList();
    }
}
