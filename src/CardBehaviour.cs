/*
 * Handles clicks on seat 0's cards and moves a chosen card from the hand to the table. In online
 * play a click is passed on to MultiPlayerGame when the turn index is 0. Offline, OnMouseDown
 * checks the turn, the bid and whether the card may be thrown, and then clickCardToThrow updates
 * the shared trick list, the lead suit and the hand layout. The static fields are shared by every
 * card and carry state between clicks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class CardBehaviour : MonoBehaviour
{
    public CardType currentCardType;
    public int currentCardValue;
    /// <summary>
    /// Shared by all cards: set by a click that passes the play rules, and cleared once the throw
    /// is done.
    /// </summary>
    public static bool isCardClicked;
    /// <summary>
    /// Blocks further throws after one card is thrown; cardBeahaviorStart clears it.
    /// </summary>
    public static bool oneClick;
    /// <summary>
    /// Cards left in seat 0's hand; set to 13 at round start and reduced by one on each throw.
    /// </summary>
    public static int totalCards;
    /// <summary>
    /// Running x offset for the hand row; it grows with each throw so the shorter row moves toward
    /// the center.
    /// </summary>
    public static float reArrengeX;
    Vector3 reArrangeCardValue;
    public void Start()
    {

    }
    /// <summary>
    /// Clears both click locks so the next turn can accept one throw.
    /// </summary>
    public void cardBeahaviorStart()
    {
        isCardClicked = false;
        oneClick = false;
    }
    private void OnMouseDown()
    {
        if (MainScreenScripts.isPlayOnline)
        {
            // Clicks over UI elements are ignored so buttons above the cards don't also throw a
            // card.
            if (!EventSystem.current.IsPointerOverGameObject() && (MultiPlayerManager.CURRENT_TURN_ID_INDEX == 0))
            {
                MultiPlayerGame.instance.clickCardToThrow(this.gameObject);
            }
        }
        else
        {
            // Offline throws need seat 0's turn, no throw yet this turn and a finished bid.
            if (!EventSystem.current.IsPointerOverGameObject() && CallBreakManager.turnIndex == 0 && oneClick == false && CallBreakManager.isBidComplete == true)  //user clicks only on available card..
            {
                // With cards on the table, a card is allowed only if it follows the rules: lead
                // suit if held, else a spade when the held spade beats the top table card, else
                // any card.
                if (isCardClicked == false && CallBreakManager.instanse.checkCardList.Count != 0)
                {
                    if (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().cardTypeList[(int)PlayerBehaviour.firstCard].Count > 0)
                    {
                        if (currentCardType == PlayerBehaviour.firstCard)
                        {
                            isCardClicked = true;
                        }
                    }
                    else if (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade].Count > 0 && isCardClicked == false)
                    {
                        // Example: no lead suit in hand, the first spade in the list has value 10
                        // and the top table card has 8, so only spades are allowed; with 12 on the
                        // table, any card may be thrown.
                        if ((CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade][0].GetComponent<CardBehaviour>().currentCardValue > CallBreakManager.instanse.checkCardList[0].GetComponent<CardBehaviour>().currentCardValue))
                        {
                            if (currentCardType == CardType.Spade)
                            {
                                isCardClicked = true;
                            }
                        }
                        else
                        {
                            isCardClicked = true;
                        }
                    }
                    else
                    {
                        isCardClicked = true;
                    }
                }
                // When seat 0 leads an empty table, any card may be thrown.
                if (CallBreakManager.instanse.checkCardList.Count == 0)
                {
                    isCardClicked = true;
                }
                if (isCardClicked)
                {
                    clickCardToThrow();
                }
            }
        }

    }
    public void clickCardToThrow()
    {
        // Resets the fill on an image under seat 0's object to empty as soon as a card is thrown.
        CallBreakManager.instanse.currentPlayers[0].transform.GetChild(0).GetChild(1).GetChild(2).GetChild(0).gameObject.GetComponent<Image>().fillAmount = 0;
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            CallBreakManager.instanse.dealingCard.Play();
        }
        LeanTween.color(GameObject.Find("Player_0").transform.GetChild(1).gameObject, Color.white, 0).setLoopCount(0);
        // Example: a round starts at 0.01, so the first throw makes it 0.54 and the row starts at
        // x = -5.87.
        reArrengeX = reArrengeX + 0.53f;
        reArrangeCardValue = new Vector3(-6.41f + reArrengeX, -3.4f, 12);
        oneClick = true;
        totalCards--;
        // The thrown card moves to the table center, straightens and shrinks to normal size.
        LeanTween.move(this.gameObject, new Vector2(0f, -0.8f), 0.5f);
        for (int i = 0; i < CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count; i++)
        {
            // All colliders are turned off so no further card can be clicked until they are
            // enabled again.
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<BoxCollider2D>().enabled = false;
        }
        LeanTween.rotateZ(this.gameObject, 0f, 0.5f);
        LeanTween.scale(this.gameObject, new Vector2(1f, 1f), 0.5f);

        // The first card on an empty table sets the lead suit for the trick.
        if (CallBreakManager.instanse.checkCardList.Count == 0)
        {
            PlayerBehaviour.firstCard = currentCardType;
        }

        CallBreakManager.instanse.checkCardList.Add(this.gameObject);
        isCardClicked = false;

        // The card leaves its suit list but stays in playerCard, which reArrangeCard relies on.
        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().cardTypeList[(int)currentCardType].Remove(this.gameObject);
        reArrangeCard();
        // Hands the rest of the turn to seat 0's PlayerBehaviour after the hand is laid out again.
        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().CustomStartCoroutine();
    }
    /// <summary>
    /// Lays the remaining hand out in a row, 1.1 apart, starting at the offset computed in
    /// clickCardToThrow.
    /// </summary>
    public void reArrangeCard()
    {

        // The loop runs to totalCards inclusive because the thrown card is still in playerCard;
        // after the first throw totalCards is 12, so 13 entries are read and 12 are placed, from x
        // -5.87 to 6.23.
        for (int i = 0; i <= totalCards; i++)
        {
            if (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i] != this.gameObject)
            {
                LeanTween.move(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], reArrangeCardValue, 0.5f);
                LeanTween.color(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], Color.white, 0.5f);
                // Each next card is 1.1 to the right and 1 nearer in z so it draws above the one
                // before.
                reArrangeCardValue = (reArrangeCardValue + new Vector3(1.1f, 0f, -1f));
            }
        }
    }
}
