/*
 * Serializable record of one player's profile and statistics; the constructor copies each argument
 * into its matching public field.
 */
using UnityEngine;

[System.Serializable]
public class RoomPlayers
{
    public string userID;
    public string userName;
    public int userLevel;
    public int userCoin;
    public int totalGamePlay;
    public int win;
    public string loginType;
    /// <summary>
    /// Four adjacent int parameters still compile if swapped, so call sites must keep this order.
    /// </summary>
    public RoomPlayers(string _userID, string _userName, int _userLevel, int _userCoin, int _totalGamePlay, int _win, string _logintype)
    {
        userID = _userID;
        userName = _userName;
        userLevel = _userLevel;
        userCoin = _userCoin;
        totalGamePlay = _totalGamePlay;
        win = _win;
        loginType = _logintype;
    }
}
