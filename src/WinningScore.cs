/*
 * Serializable record of one player's score entry: identifiers, name, total points and coins won.
 */
using UnityEngine;

[System.Serializable]
public class WinningScore
{
    public string user_id;
    public string user_name;
    public string peerID;
    public float total_points;
    public int winning_coins;

    /// <summary>
    /// The peer ID comes first here, ahead of the user ID, unlike the field order.
    /// </summary>
    public WinningScore(string _peerID,string _user_id, string _user_name, float _total_points, int _winning_coins)
    {
        peerID = _peerID;
        user_id = _user_id;
        user_name = _user_name;
        total_points = _total_points;
        winning_coins = _winning_coins;
    }
}
