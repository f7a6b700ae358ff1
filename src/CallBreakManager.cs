/*
 * Runs a single-device Call Break round with four seats: it deals cards, animates the deal, then
 * hands control to bidding and play. callBreakStart fixes the order: it deals the 52 face cards
 * into each PlayerBehaviour's hand, resets shared statics, then playGameFirst picks a random
 * bidder, moves the deck there and starts the callDeck coroutine. callDeck animates back cards to
 * the seats, shows seat 0's hand, starts bidding for turnIndex, waits on the static isBidComplete
 * flag, and then lets either a computer seat throw or the human seat 0 click. The static
 * turnIndex, also read by CardBehaviour, says whose turn it is, and TurnManagment advances it in a
 * cycle over the four seats.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CallBreakManager : MonoBehaviour
{
    /// <summary>
    /// Set to 4 in callBreakStart and used as the wrap point for turnIndex.
    /// </summary>
    public int PLAYER_SIZE;
    public static CallBreakManager instanse;
    /// <summary>
    /// Face cards still to be dealt; AssignCardsToPlayer removes each card it deals, so the list
    /// empties as hands fill.
    /// </summary>
    public List<GameObject> cardDeck = new List<GameObject>();
    public List<GameObject> cardDeckMajorCopy = new List<GameObject>();
    public List<GameObject> currentPlayers = new List<GameObject>();
    /// <summary>
    /// Per-seat destinations for dealt face cards, indexed by seat number.
    /// </summary>
    public List<Transform> posRef = new List<Transform>();
    /// <summary>
    /// Card backs used for the visible deal animation; callDeck takes them from the end of the
    /// list.
    /// </summary>
    public List<GameObject> backCards = new List<GameObject>();
    public List<GameObject> backCardsMajorCopy = new List<GameObject>();
    /// <summary>
    /// Cards thrown on the table in the current trick; the first card thrown sets
    /// PlayerBehaviour.firstCard.
    /// </summary>
    public List<GameObject> checkCardList = new List<GameObject>();
    public GameObject totalCards;
    /// <summary>
    /// Running rotation for the next back card at each seat; playersMovePoint resets them and
    /// callDeck changes them card by card.
    /// </summary>
    public float rotateP0, rotateP1, rotateP2, rotateP3;
    Vector2 movePointP0, movePointP1, movePointP2, movePointP3;
    public Vector3 movePlayerCards;
    /// <summary>
    /// Set elsewhere when bidding ends; callDeck waits on it before the first throw, and
    /// CardBehaviour blocks clicks until it is true.
    /// </summary>
    public static bool isBidComplete = false;
    /// <summary>
    /// Seat whose turn it is, from 0 to 3; seat 0 is the player on this device.
    /// </summary>
    public static int turnIndex;
    public AudioSource delingDeckAudio, showCardsAudio, dealingCard, bidAudio, fingerClickAudio;
    public Color colorCard;
    void Awake()
    {

        instanse = this;
    }
    // Use this for initialization
    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Entry point for a new offline round; the steps run in this order because playGameFirst
    /// relies on PLAYER_SIZE being set.
    /// </summary>
    public void callBreakStart()
    {
        // Deals using the turnIndex held before playGameFirst picks the bidder, which is 0 on the
        // first round because it is a static int.
        AssignCardsToPlayer();
        CardBehaviour.totalCards = 13;
        CardBehaviour.reArrengeX = 0.01f;
        checkCardList = new List<GameObject>();
        isBidComplete = false;
        PLAYER_SIZE = 4;
        playGameFirst();
    }

    public void playGameFirst()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            bidAudio.Play();
        }
        // Example: bidIndex 3 gives turnIndex 4, which equals PLAYER_SIZE, so it wraps to 0 and
        // the seat after the bidder is seat 0.
        int bidIndex = UnityEngine.Random.Range(0, 4);
        turnIndex = bidIndex + 1;
        if (turnIndex == PLAYER_SIZE)
        {
            turnIndex = 0;
        }
        GameObject player = GameObject.Find("Player_" + bidIndex).transform.GetChild(0).gameObject;
        // The deck moves to the bidder's seat, where the dealing starts.
        LeanTween.move(totalCards, player.transform.position, 0.5f);
        // Start points and rotations must be reset before callDeck, because callDeck shifts them
        // with every card.
        playersMovePoint();

        AnimateCardDistribution(player.transform.position);
    }
    /// <summary>
    /// Deals 13 rounds of one card per player at random positions in cardDeck; with four players
    /// this removes 52 cards, so cardDeck must hold at least that many.
    /// </summary>
    public void AssignCardsToPlayer()
    {
        int index;
        for (int i = 0; i < 13; i++)
        {
            // Each round starts at turnIndex and goes around; for example, turnIndex 2 deals to
            // seats 2, 3, 0, 1.
            int seat = turnIndex;
            for (int j = 0; j < currentPlayers.Count; j++)
            {
                index = UnityEngine.Random.Range(0, cardDeck.Count);
                LeanTween.move(cardDeck[index], posRef[seat], 0.1f).setEaseInOutBounce();
                currentPlayers[seat].GetComponent<PlayerBehaviour>().playerCard.Add(cardDeck[index]);
                // Removing the dealt card keeps the random index range matching the cards left.
                cardDeck.RemoveAt(index);
                seat++;
                if (seat >= 4)
                {
                    seat = 0;
                }
            }
        }
    }
    /// <summary>
    /// Coroutine that animates the deal with back cards and then runs the bid and the first turn;
    /// it takes one back card per deal, so backCards needs 13 for each player.
    /// </summary>
    public IEnumerator callDeck()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            delingDeckAudio.Play();
        }
        for (int i = 0; i < 13; i++)
        {
            int seat = turnIndex;
            for (int j = 0; j < currentPlayers.Count; j++)
            {
                // Wrap is checked before the seat is used, so a round starting at seat 2 runs 2,
                // 3, 0, 1.
                if (seat >= 4)
                {
                    seat = 0;
                }
                if (seat == 0)
                {
                    LeanTween.move(backCards[backCards.Count - 1], movePointP0, 0.5f).setEaseInBounce();
                    LeanTween.rotateZ(backCards[backCards.Count - 1], rotateP0, 0.5f);
                    LeanTween.scale(backCards[backCards.Count - 1], new Vector2(0.2f, 0.2f), 0.5f);

                    // Each card at a seat lands 0.1 further along; for example, seat 0 starts at
                    // (0.4, -3.5) with rotation -25, so its 13th card lands at (-0.8, -3.5) with
                    // rotation 35.
                    movePointP0 = movePointP0 + new Vector2(-0.1f, 0);
                    rotateP0 = (rotateP0 + 5);
                    // Sorting order i+2 (2 to 14) draws later rounds above earlier ones at each
                    // seat.
                    backCards[backCards.Count - 1].GetComponent<SpriteRenderer>().sortingOrder = (i + 2);

                    currentPlayers[0].GetComponent<PlayerBehaviour>().playerBackCard.Add(backCards[backCards.Count - 1]);
                }
                if (seat == 1)
                {
                    LeanTween.move(backCards[backCards.Count - 1], movePointP1, 0.5f).setEaseInBounce();
                    LeanTween.rotateZ(backCards[backCards.Count - 1], rotateP1, 0.5f);
                    LeanTween.scale(backCards[backCards.Count - 1], new Vector2(0.2f, 0.2f), 0.5f);

                    movePointP1 = movePointP1 + new Vector2(0, -0.1f);
                    rotateP1 = (rotateP1 + 5);
                    backCards[backCards.Count - 1].GetComponent<SpriteRenderer>().sortingOrder = (i + 2);

                    currentPlayers[1].GetComponent<PlayerBehaviour>().playerBackCard.Add(backCards[backCards.Count - 1]);
                }
                if (seat == 2)
                {
                    LeanTween.move(backCards[backCards.Count - 1], movePointP2, 0.5f).setEaseInBounce();
                    LeanTween.rotateZ(backCards[backCards.Count - 1], rotateP2, 0.5f);
                    LeanTween.scale(backCards[backCards.Count - 1], new Vector2(0.2f, 0.2f), 0.5f);

                    movePointP2 = movePointP2 + new Vector2(-0.1f, 0);
                    rotateP2 = (rotateP2 - 5);
                    backCards[backCards.Count - 1].GetComponent<SpriteRenderer>().sortingOrder = (i + 2);

                    currentPlayers[2].GetComponent<PlayerBehaviour>().playerBackCard.Add(backCards[backCards.Count - 1]);
                }
                if (seat == 3)
                {

                    LeanTween.move(backCards[backCards.Count - 1], movePointP3, 0.5f).setEaseInBounce();
                    LeanTween.rotateZ(backCards[backCards.Count - 1], rotateP3, 0.5f);
                    LeanTween.scale(backCards[backCards.Count - 1], new Vector2(0.2f, 0.2f), 0.5f);
                    movePointP3 = movePointP3 + new Vector2(0, -0.1f);
                    rotateP3 = (rotateP3 - 5);
                    backCards[backCards.Count - 1].GetComponent<SpriteRenderer>().sortingOrder = (i + 2);

                    currentPlayers[3].GetComponent<PlayerBehaviour>().playerBackCard.Add(backCards[backCards.Count - 1]);
                }
                // The used back card leaves the pool, so the next iteration takes the new last
                // element.
                backCards.RemoveAt(backCards.Count - 1);
                seat++;
                // With 52 cards at 0.03 seconds each, the deal takes about 1.56 seconds.
                yield return new WaitForSeconds(0.03f);
            }
        }
        yield return new WaitForSeconds(0.3f);
        delingDeckAudio.Stop();
        yield return new WaitForSeconds(1);
        // After the deal pauses, seat 0's face cards are revealed and the other seats' back cards
        // are cleared away.
        showPlayerCards();
        yield return new WaitForSeconds(1);
        // Bidding starts with the seat after the randomly chosen bidder.
        StartCoroutine(currentPlayers[turnIndex].GetComponent<PlayerBehaviour>().choosePlayerBid());
        // Execution stays here until the bidding code elsewhere sets isBidComplete.
        yield return new WaitUntil(() => isBidComplete == true);
        // A computer seat leads by taking its chosen card and throwing it after one second; seat 0
        // instead gets a vibration, a looping green pulse on its marker and clickable cards.
        if (turnIndex != 0 && isBidComplete)
        {
            currentPlayers[turnIndex].GetComponent<PlayerBehaviour>().getMaxCard();
            yield return new WaitForSeconds(1);
            currentPlayers[turnIndex].GetComponent<PlayerBehaviour>().playerThrowCard();
        }
        else
        {
            if (PlayerPrefs.GetInt("vibrate") == 1)
            {
                Handheld.Vibrate();
            }
            // A loop count of -1 keeps the pulse repeating until something else changes the
            // marker's color.
            LeanTween.color(GameObject.Find("Player_0").transform.GetChild(1).gameObject, Color.green, 1).setLoopCount(-1);
            for (int i = 0; i < currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count; i++)
            {
                currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<BoxCollider2D>().enabled = true;
            }
        }

    }
    /// <summary>
    /// Stacks every remaining face card and back card at the bidder's seat so the deal animation
    /// starts there.
    /// </summary>
    public void AnimateCardDistribution(Vector2 startPoint)
    {
        for (int i = 0; i < cardDeck.Count; i++)
        {
            cardDeck[i].transform.position = startPoint;
        }
        for (int i = 0; i < backCards.Count; i++)
        {
            backCards[i].transform.position = startPoint;
        }

        StartCoroutine(callDeck());
    }
    /// <summary>
    /// Coroutine that clears seats 1 to 3's back cards: first each is pulled to its seat's axis and
    /// turned, then each is pushed off the edge and deactivated; each seat needs 13 back cards.
    /// </summary>
    public IEnumerator hideBackCards()
    {
        for (int i = 0; i < 13; i++)
        {
            LeanTween.moveY(currentPlayers[1].GetComponent<PlayerBehaviour>().playerBackCard[i], 0f, 0.1f);
            LeanTween.rotateZ(currentPlayers[1].GetComponent<PlayerBehaviour>().playerBackCard[i], 90, 0.1f);

            LeanTween.moveX(currentPlayers[2].GetComponent<PlayerBehaviour>().playerBackCard[i], 0f, 0.1f);
            LeanTween.rotateZ(currentPlayers[2].GetComponent<PlayerBehaviour>().playerBackCard[i], 0, 0.1f);

            LeanTween.moveY(currentPlayers[3].GetComponent<PlayerBehaviour>().playerBackCard[i], 0, 0.1f);
            LeanTween.rotateZ(currentPlayers[3].GetComponent<PlayerBehaviour>().playerBackCard[i], 90, 0.1f);
            yield return new WaitForSeconds(0.02f);
        }
        for (int i = 0; i < 13; i++)
        {
            yield return new WaitForSeconds(0.02f);
            LeanTween.moveX(currentPlayers[1].GetComponent<PlayerBehaviour>().playerBackCard[i], 8f, 0.1f);
            LeanTween.moveY(currentPlayers[2].GetComponent<PlayerBehaviour>().playerBackCard[i], 4f, 0.1f);
            LeanTween.moveX(currentPlayers[3].GetComponent<PlayerBehaviour>().playerBackCard[i], -8f, 0.1f);
            // Cards are deactivated in the same step their slide-out tween starts.
            currentPlayers[1].GetComponent<PlayerBehaviour>().playerBackCard[i].SetActive(false);
            currentPlayers[2].GetComponent<PlayerBehaviour>().playerBackCard[i].SetActive(false);
            currentPlayers[3].GetComponent<PlayerBehaviour>().playerBackCard[i].SetActive(false);
        }
    }
    /// <summary>
    /// Reveals seat 0's hand in a row; each face card swaps with the back card at the same index,
    /// so the back card list must be at least as long as the hand.
    /// </summary>
    public void showPlayerCards()
    {
        for (int i = 0; i < currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count; i++)
        {
            currentPlayers[0].GetComponent<PlayerBehaviour>().playerBackCard[i].SetActive(false);
            currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].SetActive(true);
            LeanTween.scale(currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], new Vector2(1.3f, 1.3f), 0.5f);
            LeanTween.move(currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], movePlayerCards, 0.5f);
            // Each card steps 1.17 right and 1 nearer in z; from (-7, -3.4, 12) the 13th card ends
            // at (7.04, -3.4, 0).
            movePlayerCards = movePlayerCards + new Vector3(1.17f, 0, -1);
            currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<BoxCollider2D>().enabled = true;
            // Order i+2 draws each card to the right above its left neighbour.
            currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<SpriteRenderer>().sortingOrder = i + 2;
        }
        StartCoroutine(hideBackCards());
    }
    /// <summary>
    /// Reset values for the deal animation and for seat 0's row; call before callDeck or
    /// showPlayerCards, since both change these values.
    /// </summary>
    public void playersMovePoint()
    {
        movePointP0 = new Vector2(0.4f, -3.5f);
        rotateP0 = -25;

        movePointP1 = new Vector2(6.5f, 0.5f);
        rotateP1 = 50f;

        movePointP2 = new Vector2(0.3f, 2.5f);
        rotateP2 = 20;

        movePointP3 = new Vector2(-6.5f, 0.5f);
        rotateP3 = 120;

        movePlayerCards = new Vector3(-7, -3.4f, 12);
    }
    /// <summary>
    /// Lowers by 0.5 and tints, using colorCard, every card in seat 0's hand that is not a legal
    /// throw for the current trick.
    /// </summary>
    public void availableToThrowCardsAnimation()
    {
        // Sorting ascending and then reversing puts the highest-valued table card, of any suit, at
        // index 0.
        checkCardList.Sort(delegate (GameObject p1, GameObject p2)
        {
            return p1.GetComponent<CardBehaviour>().currentCardValue.CompareTo(p2.GetComponent<CardBehaviour>().currentCardValue);
        });
        checkCardList.Reverse();

        for (int i = 0; i < currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count; i++)
        {
            // If seat 0 holds the lead suit, every other suit is dimmed; if not, but the first
            // card in its spade list beats the highest table card, every non-spade is dimmed;
            // otherwise nothing is dimmed.
            if (currentPlayers[0].GetComponent<PlayerBehaviour>().cardTypeList[(int)PlayerBehaviour.firstCard].Count > 0)
            {
                if (currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<CardBehaviour>().currentCardType != PlayerBehaviour.firstCard)
                {
                    LeanTween.move(currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], new Vector3(currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].transform.position.x, currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].transform.position.y - 0.5f, currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].transform.position.z), 0.1f);
                    LeanTween.color(currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], colorCard, 0.1f);
                }
            }
            else if (currentPlayers[0].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade].Count > 0
                && currentPlayers[0].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade][0].GetComponent<CardBehaviour>().currentCardValue > checkCardList[0].GetComponent<CardBehaviour>().currentCardValue
                && currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].GetComponent<CardBehaviour>().currentCardType != CardType.Spade)
            {
                LeanTween.move(currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], new Vector3(currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].transform.position.x, currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].transform.position.y - 0.5f, currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i].transform.position.z), 0.1f);
                LeanTween.color(currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[i], colorCard, 0.1f);
            }
        }
    }
    /// <summary>
    /// Hands control to the current seat's PlayerBehaviour.
    /// </summary>
    void PerformNextTurn()
    {
        currentPlayers[turnIndex].GetComponent<PlayerBehaviour>().PerformTurn();

    }
    /// <summary>
    /// Moves play to the next seat; for example, turnIndex 3 becomes 4, which equals PLAYER_SIZE,
    /// so it wraps to 0.
    /// </summary>
    public void TurnManagment()
    {
        turnIndex++;
        if (turnIndex == PLAYER_SIZE)
        {
            turnIndex = 0;
        }
        Debug.Log("TURN INDEX>>" + turnIndex);
        PerformNextTurn();
    }
}
