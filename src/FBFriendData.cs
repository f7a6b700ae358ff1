/// <summary>
/// Serializable record of one friend: id, name, URL, coin count and online flag, each set straight
/// from the constructor's arguments.
/// </summary>
[System.Serializable]
public class FBFriendData
{
    public string userFBID;
    public string userName;

    public string fbUrl;
    public int userCoin;
    public bool isOnline;


    public FBFriendData(string _userFBID,string userName, string fbUrl, int userCoin,
        bool isOnline)
    {
        userFBID = _userFBID;
        this.userName = userName;
      
        this.fbUrl = fbUrl;
        this.userCoin = userCoin;
        this.isOnline = isOnline;
    }
}
