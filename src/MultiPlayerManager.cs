using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The connection to the game server and the signed-in user's state.
/// </summary>
public class MultiPlayerManager : MonoBehaviour
{
    public static MultiPlayerManager instance;

    public const int LOGOUT = 0;
    public const int FB_LOGIN = 1;

    public static string SERVER_URL;
    public static string userName;
    public static int CURRENT_TURN_ID_INDEX;
    public static int GAMEROUND;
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
    public int[] currentPlayerTurnMap = new int[4];
    public List<Cards> cardsArray = new List<Cards>();
    public List<Rounds> roundsArray = new List<Rounds>();
    public List<WinningScore> winningScoreList = new List<WinningScore>();

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void CreateSocketConnection() { }
    public bool IsSocketAvailableAndOpen() { return false; }
    public void userProfile() { }
    public void addGuestUser() { }
    public void requestGetUserDetail(string token) { }
    public void addFacebookUser(string id, string name, string email) { }
    public void RequestJoin() { }
    public void LeaveGame() { }
    public void SitAgain() { }
    public void SendBid(int bid) { }
    public void sendCard(string cardType, int cardValue, string cardKey) { }
    public void sendEmoji(int emojiIndex) { }
    public void sendChat(string message) { }
    public void DailyBonusRequest() { }
    public void WatchVideo() { }
    public void InAppPurchaseAddCoin(int coins) { }
    public void RequestRecieptValidation(string receipt) { }
}
