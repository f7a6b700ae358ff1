/*
 * Runs the client side of an online four-seat trick-taking round. It deals back cards to each seat
 * and turns the local hand into face cards looked up by name in CallBreakManager.cardDeck from
 * MultiPlayerManager.cardsArray. It also animates plays and trick pickups, and fills the bid,
 * score and winner panels. Seat 0 is always the local player and seats 1 to 3 are the others;
 * currentPlayerTurnMap converts a seat to a room player index. Shared state is the static
 * turnIndex and totalCards, plus cardsOnTableList, which playerThrowCard fills and playerWinCard
 * empties. Some methods need a set order: playersMovePoint before each deal, reArrangeCardValue
 * before reArrangeCard, and findHigestCard before the spade check in
 * availableToThrowCardsAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene component reached through the static instance; most of its methods drive objects owned by
/// CallBreakManager, MainScreenScripts, UIManager and StackManager.
/// </summary>
public class MultiPlayerGame : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it is null for any caller that runs before this component's Start.
    /// </summary>
    public static MultiPlayerGame instance;
    public List<GameObject> storeGetCards;

    /// <summary>
    /// Starting Z rotation of the next dealt card for each seat. playersMovePoint resets these and
    /// cardAnimation shifts them by 5 degrees per card, so seat 0 goes from -25 to -25 + 13 * 5 =
    /// 40 over a deal.
    /// </summary>
    public float rotateP0;
    public float rotateP1;
    public float rotateP2;
    public float rotateP3;

    /// <summary>
    /// Deal target for the next back card of each seat. Seats 0 and 2 step 0.1 left per card and
    /// seats 1 and 3 step 0.1 down, which fans each pile out.
    /// </summary>
    Vector2 movePointP0;
    Vector2 movePointP1;
    Vector2 movePointP2;
    Vector2 movePointP3;

    /// <summary>
    /// Slot for the next face card of the local hand. Each placed card advances it by (1.17, 0,
    /// -1), so a card lies 1.17 to the right of the one before it and one unit lower in z.
    /// </summary>
    public Vector3 movePlayerCards;

    /// <summary>
    /// Seat whose object marks where the back-card pile starts before a deal.
    /// cardAnimationAndShowCards reads it and then advances it 3 → 0 → 1 → 2 → 3, so the first deal
    /// starts at Player_3 and the next at Player_0.
    /// </summary>
    public static int turnIndex = 3;
    /// <summary>
    /// Seconds left on the turn timer; Update shows it as a fill of timeLeft / 20, so 15 seconds
    /// left gives 0.75.
    /// </summary>
    public float timeLeft;
    /// <summary>
    /// Update counts down only while this is true; playerThrowCard clears it when any seat plays.
    /// </summary>
    public bool isShowTimer = false;
    /// <summary>
    /// Tint applied to a seat's avatar once that seat's bid is recorded.
    /// </summary>
    public Color btnColor;

    public CardType currentCardType;
    public int currentCardValue;
    /// <summary>
    /// Cleared at the start of a round and after each local card play.
    /// </summary>
    public static bool isCardClicked;
    public static bool oneClick = false;
    /// <summary>
    /// Number of cards the local player holds, used as the loop bound in reArrangeCard. It is 13 at
    /// round start, drops by one per local play and is overwritten with the server count in
    /// reAssigneCard.
    /// </summary>
    public static int totalCards = 13;

    /// <summary>
    /// Start position for re-laying the local hand after a play. clickCardToThrow and
    /// playerThrowCard compute it before calling reArrangeCard, which advances it per card.
    /// </summary>
    Vector3 reArrangeCardValue;
    /// <summary>
    /// Cards of the current trick in the order they were played; element 0 is the led card, whose
    /// suit availableToThrowCardsAnimation enforces.
    /// </summary>
    public List<GameObject> cardsOnTableList;

    /// <summary>
    /// Tint for local cards that cannot legally be played; reArrangeCard and resetGame tween cards
    /// back to white.
    /// </summary>
    public Color colorCard;
    /// <summary>
    /// Winning card of the current trick as computed by findHigestCard, or null when the trick is
    /// empty.
    /// </summary>
    public GameObject highestCard;
    void Start()
    {
        instance = this;
        timeLeft = 20f;
    }

    /// <summary>
    /// Each frame while the timer shows, it drains the ring of the seat whose turn it is. When the
    /// local player's time runs out, it hides the turn prompt, drops a bid panel that is on top of
    /// the stack, and disables every hand collider so no card can be clicked. The expiry block runs
    /// on every frame while timeLeft stays at or below zero, because nothing here resets timeLeft
    /// or isShowTimer.
    /// </summary>
    void Update()
    {
        if (isShowTimer)
        {
            int turnIdIndex = MultiPlayerManager.CURRENT_TURN_ID_INDEX;
            timeLeft -= Time.deltaTime;
            // The child path 0/1/2/0 under a seat is the timer ring image; setUserRoundRecord,
            // clickCardToThrow and playerThrowCard use the same path.
            CallBreakManager.instanse.currentPlayers[turnIdIndex].transform.GetChild(0)
               .GetChild(1).GetChild(2).GetChild(0).gameObject.GetComponent<Image>().fillAmount = (timeLeft / 20f);
            if (timeLeft <= 0 && turnIdIndex == 0)
            {
                MainScreenScripts.instanse.yourTurnPanel.SetActive(false);
                LeanTween.cancel(MainScreenScripts.instanse.yourTurnPanel);

                // Only a bid panel is popped; any other panel on top of the stack stays.
                if (StackManager.instance.Peek() != null && StackManager.instance.Peek().name == "UserBidPanel")
                    Destroy(StackManager.instance.Pop());

                for (int i = 0; i < CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count; i++)
                {
                    CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<BoxCollider2D>().enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Prepares the shared state for the round given by MultiPlayerManager.GAMEROUND and shows it
    /// as "Round n/5". Round 1 only resets the counters and the label. Later rounds put every card
    /// back: all back cards return to the deck spot with no rotation, seat back-card lists are
    /// emptied, bid labels read "0/0", and cardDeck is rebuilt from cardDeckMajorCopy with
    /// rotation, position and tint undone. An interstitial ad is shown after that.
    /// </summary>
    public void beforeStartNewRound()
    {
        totalCards = 13;
        isCardClicked = false;
        oneClick = false;
        UIManager.instance.gameRound.text = "Round " + MultiPlayerManager.GAMEROUND.ToString() + "/5";
        if (MultiPlayerManager.GAMEROUND != 1)
        {
            for (int i = 0; i < CallBreakManager.instanse.backCardsMajorCopy.Count; i++)
            {
                CallBreakManager.instanse.backCards.Add(CallBreakManager.instanse.backCardsMajorCopy[i]);
                // backCards[i] is tweened right after the add, so the indexes only line up when
                // backCards is empty on entry, as cardAnimation leaves it after removing every
                // dealt card.
                LeanTween.move(CallBreakManager.instanse.backCards[i], new Vector2(0.92f, 0.029f), 0);
                LeanTween.rotateZ(CallBreakManager.instanse.backCards[i], 0, 0);
                CallBreakManager.instanse.backCards[i].SetActive(true);
            }
            for (int i = 0; i < 4; i++)
            {
                CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>().playerBackCard.Clear();
                CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>().playerBidText.text = 0 + "/" + 0;
            }
            // Cleared before refilling so the deck holds exactly the cards of the master copy
            // once, with no leftovers from the last round.
            CallBreakManager.instanse.cardDeck.Clear();
            for (int i = 0; i < CallBreakManager.instanse.cardDeckMajorCopy.Count; i++)
            {
                LeanTween.rotateZ(CallBreakManager.instanse.cardDeckMajorCopy[i], 0, 0);
                CallBreakManager.instanse.cardDeckMajorCopy[i].transform.localPosition = new Vector3(0f, 0f);
                LeanTween.color(CallBreakManager.instanse.cardDeckMajorCopy[i], Color.white, 0);
                CallBreakManager.instanse.cardDeck.Add(CallBreakManager.instanse.cardDeckMajorCopy[i]);
            }
            AdmobManager.instance.ShowInterstitial();
        }
    }

    /// <summary>
    /// Empties the trick list and tweens every deck card back to white at once, removing any
    /// colorCard tint left from the last hand.
    /// </summary>
    public void resetGame()
    {
        cardsOnTableList.Clear();
        for (int i = 0; i < CallBreakManager.instanse.cardDeck.Count; i++)
        {
            LeanTween.color(CallBreakManager.instanse.cardDeck[i], Color.white, 0f);
        }
    }

    /// <summary>
    /// Fills the profile popup for the given seat. The seat is converted through
    /// currentPlayerTurnMap to a roomPlayers index. The coin line shows userCoin minus ROOM_COIN,
    /// so 5000 coins in a 1000-coin room reads as an abbreviated 4000.
    /// </summary>
    public void playerProfile(int index)
    {
        Debug.Log("INDEX " + index);
        int playerIndex = MultiPlayerManager.instance.currentPlayerTurnMap[index];
        MainScreenScripts.instanse.rPlayerProfile.transform.Find("ImageProfilePanel/Name").gameObject.GetComponent<Text>().text = MultiPlayerManager.instance.roomPlayers[playerIndex].userName;
        MainScreenScripts.instanse.rPlayerProfile.transform.Find("ImageProfilePanel/Level").gameObject.GetComponent<Text>().text = "Level: " + MultiPlayerManager.instance.roomPlayers[playerIndex].userLevel;
        MainScreenScripts.instanse.rPlayerProfile.transform.Find("ImageProfilePanel/Coin/Text").gameObject.GetComponent<Text>().text = AbbrevationUtility.AbbreviateNumber(MultiPlayerManager.instance.roomPlayers[playerIndex].userCoin - MultiPlayerManager.instance.ROOM_COIN);
        MainScreenScripts.instanse.rPlayerProfile.transform.Find("GamesPlayed/Text").gameObject.GetComponent<Text>().text = MultiPlayerManager.instance.roomPlayers[playerIndex].totalGamePlay.ToString();
        MainScreenScripts.instanse.rPlayerProfile.transform.Find("GamesWon/Text").gameObject.GetComponent<Text>().text = MultiPlayerManager.instance.roomPlayers[playerIndex].win.ToString();
    }

    /// <summary>
    /// Writes the seat's name, makes its avatar fully opaque, then chooses the picture. For a
    /// Facebook login, a coroutine from UserManager downloads the profile image and fills it in
    /// later. For other logins, or when the download gives null, the avatar gets the default
    /// texture taken from MainScreenPanel child 6.
    /// </summary>
    public void managePlayer(string userName, int CurrentPlayerIndex, string loginType, string userID)
    {
        Debug.Log("PLAYER NAME==" + userName);
        CallBreakManager.instanse.currentPlayers[CurrentPlayerIndex].transform.GetChild(0)
                      .transform.GetChild(1).transform.GetChild(3).gameObject.GetComponent<Text>().text = userName;
        CallBreakManager.instanse.currentPlayers[CurrentPlayerIndex].transform.GetChild(0)
                          .transform.GetChild(1).transform.GetChild(1).GetChild(0).gameObject.GetComponent<RawImage>().color = new Color32(255, 255, 255, 255);
        if (loginType == "Facebook")
        {
            string url = "https://graph.facebook.com/" + UserManager.instance.GetPictureQuery(userID, 128, 128);
            Debug.Log("URL " + url);
            // The callback captures CurrentPlayerIndex, so a picture that arrives later still goes
            // to the seat it was requested for.
            StartCoroutine(UserManager.instance.LoadImgEnumerator(url, (pictureTexture) =>
            {
                if (pictureTexture != null)
                {
                    CallBreakManager.instanse.currentPlayers[CurrentPlayerIndex].transform.GetChild(0)
                   .transform.GetChild(1).transform.GetChild(1).GetChild(0).gameObject.GetComponent<RawImage>().texture = pictureTexture;
                }
                else
                {
                    CallBreakManager.instanse.currentPlayers[CurrentPlayerIndex].transform.GetChild(0)
                   .transform.GetChild(1).transform.GetChild(1).GetChild(0).gameObject.GetComponent<RawImage>().texture = MainScreenScripts.instanse.MainScreenPanel.transform.GetChild(6).GetComponent<RawImage>().texture;
                }
            }
                 ));
        }
        else
        {
            CallBreakManager.instanse.currentPlayers[CurrentPlayerIndex].transform.GetChild(0)
                .transform.GetChild(1).transform.GetChild(1).GetChild(0).gameObject.GetComponent<RawImage>().texture = MainScreenScripts.instanse.MainScreenPanel.transform.GetChild(6).GetComponent<RawImage>().texture;
        }
    }

    /// <summary>
    /// Blanks the names of seats 1 to 3 only; the local seat 0 keeps its name.
    /// </summary>
    public void hidePlayerName()
    {
        for (int i = 1; i <= 3; i++)
        {
            CallBreakManager.instanse.currentPlayers[i].transform.GetChild(0)
                      .transform.GetChild(1).transform.GetChild(3).gameObject.GetComponent<Text>().text = string.Empty;
        }
    }

    /// <summary>
    /// Starts a deal. The back-card pile is stacked instantly at twice the world position of the
    /// current turnIndex seat, the per-seat deal targets are reset, and turnIndex moves on to the
    /// next seat. The coroutine that animates the deal is then started.
    /// </summary>
    public void cardAnimationAndShowCards()
    {
        // Uses turnIndex before it is advanced below, so this deal starts from the seat set by the
        // previous call.
        GameObject lastPlayer = GameObject.Find("Player_" + turnIndex).transform.GetChild(0).gameObject;
        // Must run before cardAnimation starts, since the deal advances these points and rotations
        // from their reset values.
        playersMovePoint();
        for (int i = 0; i < CallBreakManager.instanse.backCards.Count; i++)
        {
            LeanTween.move(CallBreakManager.instanse.backCards[i], lastPlayer.transform.position + lastPlayer.transform.position, 0);
            CallBreakManager.instanse.backCards[i].SetActive(true);
        }
        if (turnIndex == 3)
        {
            turnIndex = 0;
        }
        else
        {
            turnIndex++;
        }
        StartCoroutine(cardAnimation());
    }

    /// <summary>
    /// Deals 52 back cards after half a second. The outer loop is 13 rounds and the inner loop
    /// serves seats 0 to 3 each round, with 0.03 seconds between cards, so the deal takes about 0.5
    /// + 52 * 0.03 = 2.06 seconds. The local back cards are then swapped for the real hand from
    /// cardsArray: each card is sorted into its suit list, scaled to 1.3 and laid out along
    /// movePlayerCards. Colliders are enabled only when the hand is not dealt for bidding.
    /// </summary>
    public IEnumerator cardAnimation()
    {
        yield return new WaitForSeconds(.5f);
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            CallBreakManager.instanse.delingDeckAudio.Play();
        }
        // Needs at least 52 entries in backCards; each card dealt is removed, so Count - 1 always
        // points at the next top card.
        for (int i = 0; i < 13; i++)
        {
            for (int startPos = 0; startPos < 4; startPos++)
            {
                if (startPos == 0)
                {
                    LeanTween.move(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1], movePointP0, .5f).setEaseInBounce();
                    LeanTween.rotateZ(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1], rotateP0, .5f);
                    LeanTween.scale(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1], new Vector2(.2f, .2f), .5f);
                    movePointP0 += new Vector2(-.1f, 0f);
                    rotateP0 += 5f;
                    // Ordering by i + 2 draws each later card of a seat above the earlier ones.
                    CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1].GetComponent<SpriteRenderer>().sortingOrder = i + 2;
                    CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerBackCard.Add(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1]);
                }
                else if (startPos == 1)
                {
                    LeanTween.move(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1], movePointP1, .5f).setEaseInBounce();
                    LeanTween.rotateZ(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1], rotateP1, .5f);
                    LeanTween.scale(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1], new Vector2(.2f, .2f), .5f);
                    movePointP1 += new Vector2(0f, -.1f);
                    rotateP1 += 5f;
                    CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1].GetComponent<SpriteRenderer>().sortingOrder = i + 2;
                    CallBreakManager.instanse.currentPlayers[1].GetComponent<PlayerBehaviour>().playerBackCard.Add(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1]);
                }
                else if (startPos == 2)
                {
                    LeanTween.move(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1], movePointP2, .5f).setEaseInBounce();
                    LeanTween.rotateZ(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1], rotateP2, .5f);
                    LeanTween.scale(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1], new Vector2(.2f, .2f), .5f);
                    movePointP2 += new Vector2(-.1f, 0f);
                    rotateP2 -= 5f;
                    CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1].GetComponent<SpriteRenderer>().sortingOrder = i + 2;
                    CallBreakManager.instanse.currentPlayers[2].GetComponent<PlayerBehaviour>().playerBackCard.Add(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1]);
                }
                else if (startPos == 3)
                {
                    LeanTween.move(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1], movePointP3, .5f).setEaseInBounce();
                    LeanTween.rotateZ(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1], rotateP3, .5f);
                    LeanTween.scale(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1], new Vector2(.2f, .2f), .5f);
                    movePointP3 += new Vector2(0f, -.1f);
                    rotateP3 -= 5f;
                    CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1].GetComponent<SpriteRenderer>().sortingOrder = i + 2;
                    CallBreakManager.instanse.currentPlayers[3].GetComponent<PlayerBehaviour>().playerBackCard.Add(CallBreakManager.instanse.backCards[CallBreakManager.instanse.backCards.Count - 1]);
                }
                CallBreakManager.instanse.backCards.RemoveAt(CallBreakManager.instanse.backCards.Count - 1);
                yield return new WaitForSeconds(.03f);
            }
        }
        StartCoroutine(CallBreakManager.instanse.hideBackCards()
          );
        // playerBackCard[i] is the i-th back card dealt to seat 0 above, so cardsArray may hold at
        // most the 13 cards dealt to that seat.
        for (int i = 0; i < MultiPlayerManager.instance.cardsArray.Count; i++)
        {
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerBackCard[i].SetActive(false);

            Cards cardObj = MultiPlayerManager.instance.cardsArray[i];
            // SingleOrDefault gives null when no deck card has the key's name and throws when
            // several do; the lookup relies on deck names being unique card keys.
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Add(CallBreakManager.instanse.cardDeck.Where(x => x.name == cardObj.cardKey).SingleOrDefault());
            switch (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<CardBehaviour>().currentCardType)
            {
                case CardType.Spade: CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().spades.Add(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i]); break;
                case CardType.Heart: CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().hearts.Add(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i]); break;
                case CardType.Club: CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().clubs.Add(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i]); break;
                case CardType.Diamond: CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().diamonds.Add(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i]); break;
            }
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].SetActive(true);
            LeanTween.scale(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], new Vector2(1.3f, 1.3f), .5f);
            LeanTween.move(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], movePlayerCards, .5f);
            // With a start x of -7 from playersMovePoint, the 13th card lands at -7 + 12 * 1.17 =
            // 7.04.
            movePlayerCards += new Vector3(1.17f, 0, -1f);

            // While bidding, the cards stay visible but unclickable.
            if (!MultiPlayerManager.instance.isForBid)
            {
                Debug.Log("IsForBid " + MultiPlayerManager.instance.isForBid);
                CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<BoxCollider2D>().enabled = true;
            }
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<SpriteRenderer>().sortingOrder = i + 2;
        }
        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().addCardToListOnlinePlay();
        CallBreakManager.instanse.delingDeckAudio.Stop();
    }

    /// <summary>
    /// Rebuilds the local hand from the server's cardsArray with no animation. All current cards
    /// are hidden and the hand and suit lists are emptied. The hand is then refilled in server
    /// order, and every card gets an enabled collider whatever isForBid is.
    /// </summary>
    public void reAssigneCard()
    {
        for (int i = 0; i < CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count(); i++)
        {
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].SetActive(false);
        }

        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Clear();
        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().spades.Clear();
        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().diamonds.Clear();
        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().clubs.Clear();
        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().hearts.Clear();

        // Here the card count comes from the server's cardsArray, which is already the remaining
        // hand. So there is no "- 1", unlike the play paths, and totalCards is that count.
        totalCards = MultiPlayerManager.instance.cardsArray.Count;
        // Every card missing from a full hand moves the start 0.58 to the right, about half of the
        // 1.17 spacing, which keeps the hand centred. For 10 cards, currentPos is 3, so the start
        // is -7 + 3 * 0.58 = -5.26 and the last card sits at -5.26 + 9 * 1.17 = 5.27.
        int currentPos = 13 - MultiPlayerManager.instance.cardsArray.Count;
        float moveValue = -7f + (currentPos * 0.58f);
        movePlayerCards = new Vector3(moveValue, -3.4f, 12);

        for (int i = 0; i < MultiPlayerManager.instance.cardsArray.Count; i++)
        {
            Cards cardObj = MultiPlayerManager.instance.cardsArray[i];
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Add(CallBreakManager.instanse.cardDeck.Where(x => x.name == cardObj.cardKey).SingleOrDefault());
            switch (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<CardBehaviour>().currentCardType)
            {
                case CardType.Spade: CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().spades.Add(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i]); break;
                case CardType.Heart: CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().hearts.Add(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i]); break;
                case CardType.Club: CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().clubs.Add(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i]); break;
                case CardType.Diamond: CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().diamonds.Add(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i]); break;
            }
            LeanTween.scale(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], new Vector2(1.3f, 1.3f), 0f);
            LeanTween.move(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], movePlayerCards, 0);
            movePlayerCards += new Vector3(1.17f, 0, -1f);
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].SetActive(true);

            Debug.Log("IsForBid " + MultiPlayerManager.instance.isForBid);
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<BoxCollider2D>().enabled = true;
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<SpriteRenderer>().sortingOrder = i + 2;
        }
        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().addCardToListOnlinePlay();
    }

    /// <summary>
    /// Resets the starting deal point and rotation of each seat, and the first slot of the local
    /// hand, before cardAnimation advances them card by card.
    /// </summary>
    public void playersMovePoint()
    {
        movePointP0 = new Vector2(.4f, -3.5f);
        rotateP0 = -25;

        movePointP1 = new Vector2(6.5f, .5f);
        rotateP1 = 50;

        movePointP2 = new Vector2(.3f, 2.5f);
        rotateP2 = 20;

        movePointP3 = new Vector2(-6.5f, .5f);
        rotateP3 = 120;

        movePlayerCards = new Vector3(-7, -3.4f, 12);
    }

    /// <summary>
    /// Opens the bid picker unless the sit-again dialog is on top of the panel stack. The top panel
    /// is popped and destroyed and chat is closed. A UserBidPanel is then loaded from Resources,
    /// named so Update can find it on the stack, and pushed. Its children named "1" to "8" report
    /// choices to UIManager.userChooseBid and child 10 confirms through bidPanelclickOk.
    /// </summary>
    public void chooseForBid()
    {
        if (StackManager.instance.Peek() == null || StackManager.instance.Peek().name != "SitAgainPanel")
        {
            Destroy(StackManager.instance.Pop());
            ChatScript.instance.closePanel();
            GameObject userBidPanel = Instantiate(Resources.Load("UserBidPanel") as GameObject);
            userBidPanel.name = "UserBidPanel";
            userBidPanel.transform.SetParent(MainScreenScripts.instanse.resourcePanel.transform.parent, false);
            StackManager.instance.Push(userBidPanel);

            // lastClickBidButton is set to child 2 before being whitened, so child 2 ends up both
            // remembered and tinted with buttonColor as the default choice.
            UIManager.lastClickBidButton = userBidPanel.transform.GetChild(2).gameObject.GetComponent<Button>();
            Debug.Log("LastClickButton - " + UIManager.lastClickBidButton.GetComponent<Button>().image.sprite.name);
            UIManager.lastClickBidButton.GetComponent<Image>().color = Color.white;
            userBidPanel.transform.GetChild(2).gameObject.GetComponent<Image>().color = UIManager.instance.buttonColor;
            for (int i = 1; i < 9; i++)
            {
                userBidPanel.transform.Find(i.ToString()).GetComponent<Button>().onClick.AddListener(() => { UIManager.instance.userChooseBid(); });
            }
            userBidPanel.transform.GetChild(10).GetComponent<Button>().onClick.AddListener(() => { UIManager.instance.bidPanelclickOk(); });
        }
    }

    /// <summary>
    /// Records a seat's bid when it is made or updated. The turnIndex parameter hides the static
    /// field of the same name. When the seat is the local player's, the top panel, expected to be
    /// the bid panel, is popped. The seat's timer ring is cleared and hidden, its label reads
    /// "won/bid" (0 and 3 give "0/3"), a "Bid  n" caption is shown under its profile button, and
    /// its avatar gets the btnColor tint.
    /// </summary>
    public void setUserRoundRecord(int turnIndex, int winHand, int bidValue)
    {
        Debug.Log("setUserRoundRecord");
        // The local seat is the position of PEER_ID in the turn map; IndexOf returns -1 when it is
        // absent, and then no seat matches.
        if (turnIndex == Array.IndexOf(MultiPlayerManager.instance.currentPlayerTurnMap, MultiPlayerManager.PEER_ID))
        {
            Destroy(StackManager.instance.Pop());
        }
        CallBreakManager.instanse.currentPlayers[turnIndex].transform.GetChild(0).GetChild(1).GetChild(2).GetChild(0).gameObject.GetComponent<Image>().fillAmount = 0f;
        CallBreakManager.instanse.currentPlayers[turnIndex].transform.GetChild(0).GetChild(1).GetChild(2).GetChild(0).gameObject.SetActive(false);
        CallBreakManager.instanse.currentPlayers[turnIndex].GetComponent<PlayerBehaviour>().playerBidText.text = winHand.ToString() + "/" + bidValue.ToString();
        CallBreakManager.instanse.currentPlayers[turnIndex].GetComponent<PlayerBehaviour>().profileButton.transform.
            GetChild(1).gameObject.SetActive(true);
        CallBreakManager.instanse.currentPlayers[turnIndex].GetComponent<PlayerBehaviour>().profileButton.transform.
            GetChild(1).GetComponent<Text>().text = "Bid  " + bidValue.ToString();
        CallBreakManager.instanse.currentPlayers[turnIndex].transform.GetChild(0)
            .transform.GetChild(1).transform.GetChild(1).GetChild(0).gameObject.GetComponent<RawImage>().color = btnColor;
    }

    /// <summary>
    /// Handles the local player's card click. It hides the turn prompt and clears the timer ring,
    /// then computes where the rest of the hand should restart. The card slides to the table spot
    /// at (0, -0.8) and every hand collider is disabled until the next turn. The card leaves its
    /// suit list, is reported to the server, is removed from the hand, and the rest of the hand
    /// closes up.
    /// </summary>
    public void clickCardToThrow(GameObject gameObject)
    {
        MainScreenScripts.instanse.yourTurnPanel.SetActive(false);
        LeanTween.cancel(MainScreenScripts.instanse.yourTurnPanel);
        CallBreakManager.instanse.currentPlayers[0].transform.GetChild(0)
                  .transform.GetChild(1).transform.GetChild(2).GetChild(0).gameObject.GetComponent<Image>().fillAmount = 0f;
        LeanTween.color(GameObject.Find("Player_0").transform.GetChild(1).gameObject, Color.white, 0).setLoopCount(0);

        // Measured before the card is removed, so Count - 1 is the size after the play. A full
        // hand of 13 gives currentPos 1 and a start x of -6.42.
        int currentPos = 13 - (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count() - 1);
        float moveValue = -7f + (currentPos * 0.58f);
        reArrangeCardValue = new Vector3(moveValue, -3.4f, 12);

        oneClick = true;
        totalCards--;
        LeanTween.move(gameObject, new Vector2(0, -.8f), .3f);
        LeanTween.rotateZ(gameObject, 0, .3f);
        LeanTween.scale(gameObject, new Vector2(1f, 1f), .3f);
        for (int i = 0; i < CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count; i++)
        {
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<BoxCollider2D>().enabled = false;
        }
        // cardTypeList is indexed by the CardType value, so its lists must follow the enum order.
        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().cardTypeList[(int)gameObject.GetComponent<CardBehaviour>().currentCardType].Remove(gameObject);
        string cardType = gameObject.GetComponent<CardBehaviour>().currentCardType.ToString();
        int cardValue = gameObject.GetComponent<CardBehaviour>().currentCardValue;
        string cardKey = gameObject.name;
        // The suit goes to the server as the enum name together with the value and the card's
        // object name, which is its card key.
        MultiPlayerManager.instance.sendCard(cardType, cardValue, cardKey);
        isCardClicked = false;
        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Remove(gameObject);
        reArrangeCard(gameObject);
    }

    /// <summary>
    /// Moves the first totalCards cards of the local hand into consecutive slots from
    /// reArrangeCardValue and whitens them. This clears the dimming from
    /// availableToThrowCardsAnimation. totalCards must not exceed playerCard.Count, and the played
    /// card is skipped if it is still listed.
    /// </summary>
    public void reArrangeCard(GameObject clickedCard)
    {
        for (int j = 0; j < totalCards; j++)
        {
            if (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[j] != clickedCard)
            {
                LeanTween.move(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[j], reArrangeCardValue, .3f);
                LeanTween.color(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[j], Color.white, .3f);
                reArrangeCardValue += new Vector3(1.17f, 0, -1f);

            }
        }
    }

    /// <summary>
    /// Applies a card play reported for any seat. It stops the timer, looks up the card by key and
    /// adds it to the current trick. For seat 0 only an auto-sent card does the same hand removal
    /// and re-layout as clickCardToThrow, without sending anything back. A card the local player
    /// clicked already went through clickCardToThrow, so here it is only added to the trick list.
    /// Cards of seats 1 to 3 appear at the edge of their seat and slide in toward the middle.
    /// </summary>
    public void playerThrowCard(int turnIdIndex, string cardKey, bool isAutoSendCard)
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            CallBreakManager.instanse.dealingCard.Play();
        }
        isShowTimer = false;
        CallBreakManager.instanse.currentPlayers[turnIdIndex].transform.GetChild(0).GetChild(1).GetChild(2).GetChild(0).gameObject.GetComponent<Image>().fillAmount = 0f;

        GameObject cardObj = CallBreakManager.instanse.cardDeck.Where(x => x.name == cardKey).SingleOrDefault();
        LeanTween.color(cardObj, Color.white, 0);
        cardsOnTableList.Add(cardObj);
        // totalCards is decremented here just as in clickCardToThrow, which keeps it equal to the
        // hand size that reArrangeCard walks.
        if (turnIdIndex == 0 && isAutoSendCard)
        {
            MainScreenScripts.instanse.yourTurnPanel.SetActive(false);
            LeanTween.cancel(MainScreenScripts.instanse.yourTurnPanel);
            int currentPos = 13 - (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count() - 1);
            float moveValue = -7f + (currentPos * 0.58f);
            reArrangeCardValue = new Vector3(moveValue, -3.4f, 12);

            totalCards--;
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().cardTypeList[(int)cardObj.GetComponent<CardBehaviour>().currentCardType].Remove(cardObj);
            LeanTween.move(cardObj, new Vector2(0, -.8f), .3f);
            LeanTween.rotateZ(cardObj, 0, .3f);
            LeanTween.scale(cardObj, new Vector2(1f, 1f), .3f);
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Remove(cardObj);
            reArrangeCard(cardObj);
        }
        else if (turnIdIndex == 1)
        {
            // The instant move places the card at the seat's edge first, so the following
            // 0.3-second moveLocal starts from that side rather than from where the card was left.
            LeanTween.move(cardObj, new Vector2(6.8f, 0), 0);
            cardObj.SetActive(true);
            LeanTween.moveLocal(cardObj, new Vector2(8.9f, 1.3f), .3f);
            LeanTween.rotateZ(cardObj, 90, .3f);
            LeanTween.scale(cardObj, new Vector2(1f, 1.0f), .3f);
        }
        else if (turnIdIndex == 2)
        {
            LeanTween.move(cardObj, new Vector2(0f, 2.7f), 0);
            cardObj.SetActive(true);
            LeanTween.moveLocal(cardObj, new Vector2(0, 6.7f), .3f);
            LeanTween.scale(cardObj, new Vector2(1f, 1f), .3f);
        }
        else if (turnIdIndex == 3)
        {
            LeanTween.move(cardObj, new Vector2(-6.8f, 0), 0);
            cardObj.SetActive(true);
            LeanTween.moveLocal(cardObj, new Vector2(-8.9f, 1.3f), .3f);
            LeanTween.rotateZ(cardObj, 90, .3f);
            LeanTween.scale(cardObj, new Vector2(1f, 1f), .3f);
        }
    }

    /// <summary>
    /// Sweeps the finished trick toward the winning seat. The cards slide off-table in 0.15
    /// seconds; seats 1 and 3 turn them to 90 degrees. The coroutine then hides the cards, empties
    /// the trick list and writes "won/bid" on the winner's label.
    /// </summary>
    public IEnumerator playerWinCard(int turnIdIndex, int winHand, int bidValue)
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            CallBreakManager.instanse.bidAudio.Play();
        }
        for (int i = 0; i < cardsOnTableList.Count(); i++)
        {
            if (turnIdIndex == 0)
            {
                LeanTween.moveLocal(cardsOnTableList[i], new Vector2(0, -18.4f), .15f);
                LeanTween.rotateZ(cardsOnTableList[i], 0, .15f);
            }
            else if (turnIdIndex == 1)
            {
                LeanTween.moveLocal(cardsOnTableList[i], new Vector2(38.9f, 0), .15f);
                LeanTween.rotateZ(cardsOnTableList[i], 90, .15f);
            }
            else if (turnIdIndex == 2)
            {
                LeanTween.moveLocal(cardsOnTableList[i], new Vector2(0, 18.1f), .15f);
                LeanTween.rotateZ(cardsOnTableList[i], 0, .15f);
            }
            else if (turnIdIndex == 3)
            {
                LeanTween.moveLocal(cardsOnTableList[i], new Vector2(-38.9f, 0), .15f);
                LeanTween.rotateZ(cardsOnTableList[i], 90, .15f);
            }
        }
        // Waits slightly longer than the 0.15-second tweens so the cards are hidden only after
        // they have left the table.
        yield return new WaitForSeconds(.17f);
        for (int i = 0; i < cardsOnTableList.Count(); i++)
        {
            cardsOnTableList[i].SetActive(false);
        }
        cardsOnTableList.Clear();
        CallBreakManager.instanse.currentPlayers[turnIdIndex].GetComponent<PlayerBehaviour>().playerBidText.text = winHand + "/" + bidValue;
    }

    /// <summary>
    /// Replaces the top panel with a SitAgainPanel showing the given text. Its Yes button calls
    /// sitAgainYesButtonClicked; the panel's name is what chooseForBid checks before opening a bid
    /// picker.
    /// </summary>
    public void openSitAgainDialog(string text)
    {
        Destroy(StackManager.instance.Pop());
        ChatScript.instance.closePanel();
        GameObject exitPanel = Instantiate(Resources.Load("SitAgainPanel") as GameObject);
        exitPanel.name = "SitAgainPanel";
        exitPanel.transform.SetParent(MainScreenScripts.instanse.resourcePanel.transform.parent, false);
        StackManager.instance.Push(exitPanel);
        exitPanel.transform.Find("ConfirmationText").GetComponent<Text>().text = text;
        exitPanel.transform.Find("Yes").GetComponent<Button>().onClick.AddListener(() => { MainScreenScripts.instanse.sitAgainYesButtonClicked(); });
    }

    /// <summary>
    /// Fills the score board. A row is chosen by where a room player index appears in
    /// currentPlayerTurnMap, so rows line up with seats. The local player's row is marked "(Me)"
    /// and shows userDP; other rows copy the avatar texture of the matching seat. Then each round
    /// entry writes its points into that row's "Round"+n cell: negatives in red, zero left
    /// unchanged. Child 7 shows totalPoints, and for each player the last entry processed decides
    /// the value left there.
    /// </summary>
    public void roundScore()
    {
        for (int i = 0; i < MultiPlayerManager.instance.roomPlayers.Count; i++)
        {
            RoomPlayers roomPlayerObj = MultiPlayerManager.instance.roomPlayers[i];
            int playerindex = Array.IndexOf(MultiPlayerManager.instance.currentPlayerTurnMap, i);

            if (MultiPlayerManager.PEER_ID == i)
            {
                UIManager.instance.score[playerindex].transform.GetChild(1).gameObject.GetComponent<Text>().text = "(Me)" + roomPlayerObj.userName;
                UIManager.instance.score[playerindex].transform.GetChild(0).GetChild(0).GetComponent<RawImage>().texture = MultiPlayerManager.instance.userDP;
            }
            else
            {
                UIManager.instance.score[playerindex].transform.GetChild(1).gameObject.GetComponent<Text>().text = roomPlayerObj.userName;
                UIManager.instance.score[playerindex].transform.GetChild(0).GetChild(0).GetComponent<RawImage>().texture = CallBreakManager.instanse.currentPlayers[playerindex].transform.Find("Profile_Pannel/Canvas/Image/RawImage").GetComponent<RawImage>().texture;
            }
        }
        Debug.Log("roundsArray " + MultiPlayerManager.instance.roundsArray.Count());
        for (int i = 0; i < MultiPlayerManager.instance.roundsArray.Count(); i++)
        {

            Rounds roundObj = MultiPlayerManager.instance.roundsArray[i];
            Debug.Log("roundObj.turnId " + roundObj.turnId);
            Debug.Log("roundObj.points " + roundObj.points);
            int playerindex = Array.IndexOf(MultiPlayerManager.instance.currentPlayerTurnMap, roundObj.turnId);

            if (roundObj.points < 0)
            {
                UIManager.instance.score[playerindex].transform.Find("Round" + roundObj.round).gameObject.GetComponent<Text>().text = roundObj.points.ToString();
                UIManager.instance.score[playerindex].transform.Find("Round" + roundObj.round).gameObject.GetComponent<Text>().color = Color.red;
            }
            else if (roundObj.points != 0)
            {
                UIManager.instance.score[playerindex].transform.Find("Round" + roundObj.round).gameObject.GetComponent<Text>().text = roundObj.points.ToString();
            }
            UIManager.instance.score[playerindex].transform.GetChild(7).gameObject.GetComponent<Text>().text = roundObj.totalPoints.ToString();
        }
    }

    /// <summary>
    /// Plays the winner sound when sound is on, replaces the top panel with a WinnerPanel and wires
    /// its share and home buttons. Entries of winningScoreList fill ImagePlayer1, ImagePlayer2 and
    /// onward in list order. Each entry sets the name and total points, and the avatar is taken
    /// from the seat found by parsing peerID as an int. int.Parse throws on text that is not a
    /// number.
    /// </summary>
    public void winnerScore()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            UIManager.instance.winnerAudio.Play();
        }
        Destroy(StackManager.instance.Pop());
        ChatScript.instance.closePanel();
        Debug.Log("winnerScore");
        GameObject winnerPanel = Instantiate(Resources.Load("WinnerPanel") as GameObject);
        winnerPanel.name = "WinnerPanel";
        winnerPanel.transform.SetParent(MainScreenScripts.instanse.resourcePanel.transform.parent, false);
        StackManager.instance.Push(winnerPanel);
        winnerPanel.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() => { SettingScript.instance.shareUs(); });
        winnerPanel.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => { UIManager.instance.homeButton(); });

        int imgCount = 1;
        for (int i = 0; i < MultiPlayerManager.instance.winningScoreList.Count; i++)
        {
            WinningScore winningObj = MultiPlayerManager.instance.winningScoreList[i];
            Debug.Log("winningObj.user_name " + winningObj.user_name);
            Debug.Log("winningObj.peerID " + winningObj.peerID);
            Debug.Log("currentPlayerTurnMap " + MultiPlayerManager.instance.currentPlayerTurnMap.Count());
            int playerindex = Array.IndexOf(MultiPlayerManager.instance.currentPlayerTurnMap, int.Parse(winningObj.peerID));
            Debug.Log("winningObj.playerIndex " + playerindex);
            winnerPanel.transform.Find("ImagePlayer" + imgCount).transform.GetChild(2).gameObject.GetComponent<Text>().text = winningObj.user_name;
            winnerPanel.transform.Find("ImagePlayer" + imgCount).transform.GetChild(4).gameObject.GetComponent<Text>().text = winningObj.total_points.ToString();
            // Winnings are written only for the first two entries; later rows keep whatever text
            // the panel holds for that field.
            if (i <= 1)
                winnerPanel.transform.Find("ImagePlayer" + imgCount).transform.GetChild(6).gameObject.GetComponent<Text>().text = AbbrevationUtility.AbbreviateNumber(winningObj.winning_coins);
            winnerPanel.transform.Find("ImagePlayer" + imgCount + "/Image/RawImage").transform.GetComponent<RawImage>().texture = CallBreakManager.instanse.currentPlayers[playerindex].transform.Find("Profile_Pannel/Canvas/Image/RawImage").GetComponent<RawImage>().texture;
            imgCount++;
        }
    }

    /// <summary>
    /// Dims the local cards that cannot be played once a trick has started; with an empty trick it
    /// does nothing. If the hand holds the led suit, every card of another suit is dimmed.
    /// Otherwise, if the hand holds spades and element 0 of the spade list beats the current
    /// highest card by value, every non-spade is dimmed. In any other case all cards stay playable.
    /// Dimmed cards drop 0.5, take colorCard and lose their collider.
    /// </summary>
    public void availableToThrowCardsAnimation()
    {
        if (cardsOnTableList.Count() > 0)
        {
            // highestCard must be current before the spade comparison below reads it.
            findHigestCard();
            for (int i = 0; i < CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count; i++)
            {
                // These suit conditions do not depend on i; they are checked again for each card,
                // and only the per-card suit test decides which cards get dimmed.
                if (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().cardTypeList[(int)cardsOnTableList[0].
              GetComponent<CardBehaviour>().currentCardType].Count > 0)
                {
                    if (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].
                        GetComponent<CardBehaviour>().currentCardType != cardsOnTableList[0].GetComponent<CardBehaviour>().
                                      currentCardType)
                    {
                        LeanTween.move(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i],
                                       new Vector3(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].
                         transform.position.x, CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].
                                                   transform.position.y - .5f, CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].
                                                   transform.position.z), .1f);
                        LeanTween.color(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], colorCard, .1f);
                        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<BoxCollider2D>().enabled = false;
                    }
                }
                else if (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade].Count > 0)
                {
                    if (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade][0].
                        GetComponent<CardBehaviour>().currentCardValue > highestCard.GetComponent<CardBehaviour>().currentCardValue)
                    {
                        if (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].
                            GetComponent<CardBehaviour>().currentCardType != CardType.Spade)
                        {
                            LeanTween.move(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i],
                                           new Vector3(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].
                             transform.position.x, CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].
                                                       transform.position.y - .5f, CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].
                                                       transform.position.z), .1f);
                            LeanTween.color(CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], colorCard, .1f);
                            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<BoxCollider2D>().enabled = false;
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the winning card of the current trick. The first card starts as the winner. A later
    /// card of the same suit takes over only with a higher value, and a card of another suit takes
    /// over only if it is a spade. For example, 9♥, K♥, 2♠, A♥ gives K♥, then 2♠, and A♥ does not
    /// replace it. An empty trick leaves highestCard null.
    /// </summary>
    public void findHigestCard()
    {
        highestCard = null;
        for (int i = 0; i < cardsOnTableList.Count; i++)
        {
            if (highestCard == null)
            {
                highestCard = cardsOnTableList[i];
            }
            else
            {
                if (cardsOnTableList[i].GetComponent<CardBehaviour>().currentCardType == highestCard.GetComponent<CardBehaviour>().currentCardType)
                {
                    if (cardsOnTableList[i].GetComponent<CardBehaviour>().currentCardValue > highestCard.GetComponent<CardBehaviour>().currentCardValue)
                    {
                        highestCard = cardsOnTableList[i];
                    }
                }
                else
                {
                    if (cardsOnTableList[i].GetComponent<CardBehaviour>().currentCardType == CardType.Spade)
                    {
                        highestCard = cardsOnTableList[i];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Snaps a card straight to its seat's trick position, using the same targets as the animated
    /// plays with zero duration. Unlike playerThrowCard, it neither activates the card nor adds it
    /// to cardsOnTableList.
    /// </summary>
    public void setCardOnTable(int turnIdIndex, GameObject card)
    {
        if (turnIdIndex == 0)
        {
            LeanTween.move(card, new Vector2(0, -.8f), 0f);
            LeanTween.rotateZ(card, 0, 0f);
            LeanTween.scale(card, new Vector2(1f, 1f), 0f);
        }
        else if (turnIdIndex == 1)
        {
            // The world move to the seat edge comes first and the local move then sets the final
            // spot, as in the animated version, so the card ends up in the same place either way.
            LeanTween.move(card, new Vector2(6.8f, 0), 0f);
            LeanTween.moveLocal(card, new Vector2(8.9f, 1.3f), 0f);
            LeanTween.rotateZ(card, 90, 0f);
            LeanTween.scale(card, new Vector2(1f, 1f), 0f);
        }
        else if (turnIdIndex == 2)
        {
            LeanTween.move(card, new Vector2(0f, 2.7f), 0f);
            LeanTween.moveLocal(card, new Vector2(0, 6.7f), 0f);
            LeanTween.scale(card, new Vector2(1f, 1f), 0f);
        }
        else if (turnIdIndex == 3)
        {
            LeanTween.move(card, new Vector2(-6.8f, 0), 0);
            LeanTween.moveLocal(card, new Vector2(-8.9f, 1.3f), 0);
            LeanTween.rotateZ(card, 90, 0f);
            LeanTween.scale(card, new Vector2(1f, 1f), 0f);
        }
    }
}
