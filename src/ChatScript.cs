/*
 * Shows chat emojis and canned text messages as short pop-ups on player profiles, both for what
 * this client sends and for what arrives from others. The send paths read the clicked button from
 * the EventSystem, pass the emoji index or the text to MultiPlayerManager, close the chat panel,
 * then show the same content on currentPlayers[0]. The show paths take a player index from the
 * caller instead. Each pop-up starts at half height, tweens to full height in 0.2 seconds, stays
 * two seconds and is then hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChatScript : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is null until this component's Start has run; other scripts reach the
    /// show coroutines through it.
    /// </summary>
    public static ChatScript instance;

    public GameObject chatPanel;
    public GameObject chatButton;
    /// <summary>
    /// An incoming emoji index selects an entry here, and that entry's Image sprite is what gets
    /// shown.
    /// </summary>
    public List<GameObject> emojiList;
    void Start()
    {
        instance = this;
    }
    public void chatButtonClick()
    {
        chatPanel.SetActive(true);
    }

    /// <summary>
    /// A void wrapper for click handlers; calling sendEmojis directly would only create its
    /// iterator, while StartCoroutine is what runs its body.
    /// </summary>
    public void sendEmojiss()
    {
        StartCoroutine(sendEmojis());
    }
    /// <summary>
    /// The clicked button's name must be an integer string because it is parsed as the emoji index:
    /// a button named "3" sends index 3, and a non-numeric name throws before anything is sent or
    /// closed.
    /// </summary>
    public IEnumerator sendEmojis()
    {
        MultiPlayerManager.instance.sendEmoji(
            int.Parse(EventSystem.current.currentSelectedGameObject.name));
        closePanel();
        // Squashing to half height first gives the scaleY tween below a starting point to grow
        // from.
        CallBreakManager.instanse.currentPlayers[0].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowEmojis").gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 0.5f,
        1);
        CallBreakManager.instanse.currentPlayers[0].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowEmojis").Find("Image").GetComponent<Image>().sprite = EventSystem.current.currentSelectedGameObject.GetComponent<Image>().sprite;
        CallBreakManager.instanse.currentPlayers[0].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowEmojis").gameObject.SetActive(true);
        LeanTween.scaleY(CallBreakManager.instanse.currentPlayers[0].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowEmojis").gameObject, 1, 0.2f);
        // After two seconds the bubble is hidden with its scale left at 1; the next call resets it
        // to 0.5.
        yield return new WaitForSeconds(2);
        CallBreakManager.instanse.currentPlayers[0].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowEmojis").gameObject.SetActive(false);

    }
    /// <summary>
    /// turnIndex selects the profile in CallBreakManager's currentPlayers. An index at or beyond
    /// emojiList.Count shows nothing, so with eight emojis, index 8 ends the coroutine at once.
    /// </summary>
    public IEnumerator showEmojis(int turnIndex, int emojiIndex)
    {
        if (emojiIndex < emojiList.Count)
        {
            CallBreakManager.instanse.currentPlayers[turnIndex].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowEmojis").gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 0.5f, 1);
            CallBreakManager.instanse.currentPlayers[turnIndex].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowEmojis").Find("Image").GetComponent<Image>().sprite = emojiList[emojiIndex].GetComponent<Image>().sprite;
            CallBreakManager.instanse.currentPlayers[turnIndex].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowEmojis").gameObject.SetActive(true);
            LeanTween.scaleY(CallBreakManager.instanse.currentPlayers[turnIndex].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowEmojis").gameObject, 1, 0.2f);
            yield return new WaitForSeconds(2);
            CallBreakManager.instanse.currentPlayers[turnIndex].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowEmojis").gameObject.SetActive(false);
        }
    }
    public void sendMessagess()
    {
        StartCoroutine(sendMessages());
    }
    /// <summary>
    /// The text comes from the child named "Text" of the clicked button, so that button needs one.
    /// The same text is sent and then shown on currentPlayers[0].
    /// </summary>
    public IEnumerator sendMessages()
    {
        MultiPlayerManager.instance.sendChat(
            EventSystem.current.currentSelectedGameObject.transform.Find("Text").GetComponent<Text>().text);
        closePanel();
        CallBreakManager.instanse.currentPlayers[0].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowMessages").gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 0.5f, 1);
        CallBreakManager.instanse.currentPlayers[0].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowMessages").Find("Text").GetComponent<Text>().text = EventSystem.current.currentSelectedGameObject.transform.Find("Text").GetComponent<Text>().text;
        CallBreakManager.instanse.currentPlayers[0].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowMessages").gameObject.SetActive(true);
        LeanTween.scaleY(CallBreakManager.instanse.currentPlayers[0].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowMessages").gameObject, 1, 0.2f);
        yield return new WaitForSeconds(2);
        CallBreakManager.instanse.currentPlayers[0].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowMessages").gameObject.SetActive(false);

    }
    /// <summary>
    /// Writes the given string into the ShowMessages text of the profile at turnIndex, with the
    /// same timing as the emoji pop-up.
    /// </summary>
    public IEnumerator showMessages(int turnIndex, string message)
    {
        CallBreakManager.instanse.currentPlayers[turnIndex].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowMessages").gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 0.5f, 1);
        CallBreakManager.instanse.currentPlayers[turnIndex].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowMessages").Find("Text").GetComponent<Text>().text = message;
        CallBreakManager.instanse.currentPlayers[turnIndex].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowMessages").gameObject.SetActive(true);
        LeanTween.scaleY(CallBreakManager.instanse.currentPlayers[turnIndex].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowMessages").gameObject, 1, 0.2f);
        yield return new WaitForSeconds(2);
        CallBreakManager.instanse.currentPlayers[turnIndex].transform.Find("Profile_Pannel").Find("Canvas").Find("ShowMessages").gameObject.SetActive(false);

    }
    /// <summary>
    /// Both send paths call this before showing their pop-up, so the panel closes as soon as a
    /// choice is sent.
    /// </summary>
    public void closePanel()
    {
        chatPanel.SetActive(false);
    }
}
