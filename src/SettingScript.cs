using UnityEngine;

/// <summary>
/// Settings screen helper; the winner boards' share button calls shareUs, which shares the store
/// link through ShareBunch as ShareSceneController does.
/// </summary>
public class SettingScript : MonoBehaviour
{
    public static SettingScript instance;
    string playstoreLink = "https://play.google.com/store/apps/details?id=com.example.callbreak";

    void Awake()
    {
        instance = this;
    }

    public void shareUs()
    {
        ShareBunch.GetInstance().ShareText(playstoreLink);
    }
}
