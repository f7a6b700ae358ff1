/*
 * Drives one seat of a four-seat trick-taking card game: it splits a hand into suit lists ordered
 * high to low, runs the bidding round, lets bot seats lead and follow, and resolves each trick.
 * Many methods act on the seat named by CallBreakManager.turnIndex through
 * CallBreakManager.instanse.currentPlayers rather than on their own fields, so the static card and
 * firstCard carry the current trick's lead between seats. A trick flows from playerThrowCard
 * (lead) or PerformTurn (follow) into checkCardList. turnManager then waits until four cards are
 * down, calls bidOfPlayer to pick the winner, and either starts the next round or has the winner
 * lead. Seat 0 is the human: its paths enable card colliders and wait for a click instead of
 * choosing a card.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayerBehaviour : MonoBehaviour
{

    /// <summary>
    /// The seat's hand. Bidding and bot leads read it, and bidOfPlayer removes each finished
    /// trick's cards from it; bot plays take a card out of the suit lists only.
    /// </summary>
    public List<GameObject> playerCard;
    /// <summary>
    /// Face-down cards for this seat; clearbackCardsAndBid copies the first 13 into the shared
    /// backCards list and then empties this list.
    /// </summary>
    public List<GameObject> playerBackCard;
    /// <summary>
    /// Bot lead candidates: getMaxCard adds one and playerThrowCard plays maxCards[0] and clears
    /// the list, so both must run on the same instance, in that order.
    /// </summary>
    List<GameObject> maxCards;
    /// <summary>
    /// Per-suit parts of the hand, each kept highest value first by SortCard; PerformTurn relies on
    /// index 0 being the highest and the last index the lowest.
    /// </summary>
    public List<GameObject> spades, hearts, clubs, diamonds;
    /// <summary>
    /// Holds references to the four suit lists, not copies, so Remove through cardTypeList also
    /// shrinks spades, hearts, clubs or diamonds.
    /// </summary>
    public List<List<GameObject>> cardTypeList;
    /// <summary>
    /// The card most recently led or played by a bot, shared by all seats.
    /// </summary>
    public static GameObject card;
    /// <summary>
    /// Copied from CallBreakManager.turnIndex at the start of the turn methods; bidOfPlayer
    /// overwrites it with the trick winner's seat, which turnManager then reads.
    /// </summary>
    public int playerIndex;
    /// <summary>
    /// Suit of the card that led the current trick; PerformTurn follows it and bidOfPlayer ranks by
    /// it.
    /// </summary>
    public static CardType firstCard;
    public static bool playerMaxCard;
    public Text playerBidText, playerName;
    public Button profileButton;
    /// <summary>
    /// bid counts tricks this seat has won and chooseBid is its target; the label shows them as
    /// bid/chooseBid, for example 2/3.
    /// </summary>
    public int bid, chooseBid;

    /// <summary>
    /// Does nothing; state is set up in startMethodCode, which must run before the suit lists or
    /// cardTypeList are used.
    /// </summary>
    private void Start()
    {
      
    }

    /// <summary>
    /// Resets the seat for a new hand and splits playerCard into the suit lists.
    /// </summary>
    public void startMethodCode()
    {
        maxCards = new List<GameObject>();
        // The suit lists are recreated before SortCard because SortCard appends to them; reusing
        // filled lists would duplicate cards.
        spades = new List<GameObject>(); hearts = new List<GameObject>(); clubs = new List<GameObject>(); diamonds = new List<GameObject>();
        cardTypeList = new List<List<GameObject>>();
        playerMaxCard = false; playerIndex = 0; bid = 0; chooseBid = 0;
        // Replaces playerCard with the suit-grouped order: spades, hearts, clubs, diamonds, each
        // highest first.
        playerCard = SortCard(playerCard);
        // cardTypeList is indexed by `(int)CardType` elsewhere, so this order (clubs, hearts,
        // spades, diamonds) must match the enum's underlying values.
        cardTypeList.Add(clubs);
        cardTypeList.Add(hearts);
        cardTypeList.Add(spades);
        cardTypeList.Add(diamonds);
    }

    /// <summary>
    /// Rebuilds cardTypeList over the existing suit lists without touching the hand or re-sorting;
    /// the order matches startMethodCode.
    /// </summary>
    public void addCardToListOnlinePlay()
    {
        cardTypeList = new List<List<GameObject>>();
        cardTypeList.Add(clubs);
        cardTypeList.Add(hearts);
        cardTypeList.Add(spades);
        cardTypeList.Add(diamonds);
    }

    /// <summary>
    /// Buckets cards by CardType into the instance suit lists, sorts each list by value from high
    /// to low, and returns them joined as spades, hearts, clubs, diamonds. It appends to the
    /// existing lists, so they must be empty first. A card whose type matches none of the four
    /// cases is left out of the result.
    /// </summary>
    public List<GameObject> SortCard(List<GameObject> listToBeSorted)
    {
        List<GameObject> tempList = new List<GameObject>();
        for (int i = 0; i < listToBeSorted.Count; i++)
        {
            switch (listToBeSorted[i].GetComponent<CardBehaviour>().currentCardType)
            {
                case CardType.Spade:
                    spades.Add(listToBeSorted[i]);
                    break;
                case CardType.Heart:
                    hearts.Add(listToBeSorted[i]);
                    break;
                case CardType.Club:
                    clubs.Add(listToBeSorted[i]);
                    break;
                case CardType.Diamond:
                    diamonds.Add(listToBeSorted[i]);
                    break;
            }
        }
        // Sort is ascending, so Reverse makes index 0 the highest; for example heart values 5, 13,
        // 9 become 13, 9, 5.
        spades.Sort((p1, p2) => p1.GetComponent<CardBehaviour>().currentCardValue.CompareTo(p2.GetComponent<CardBehaviour>().currentCardValue));
        spades.Reverse();

        hearts.Sort((p1, p2) => p1.GetComponent<CardBehaviour>().currentCardValue.CompareTo(p2.GetComponent<CardBehaviour>().currentCardValue));
        hearts.Reverse();

        clubs.Sort((p1, p2) => p1.GetComponent<CardBehaviour>().currentCardValue.CompareTo(p2.GetComponent<CardBehaviour>().currentCardValue));
        clubs.Reverse();

        diamonds.Sort((p1, p2) => p1.GetComponent<CardBehaviour>().currentCardValue.CompareTo(p2.GetComponent<CardBehaviour>().currentCardValue));
        diamonds.Reverse();
      
        tempList.AddRange( spades);
        tempList.AddRange(hearts);
        tempList.AddRange(clubs);
        tempList.AddRange(diamonds);

        return tempList;
    }

    /// <summary>
    /// Runs bidding once round the table, starting at the seat whose turn it is and wrapping from
    /// seat 3 to seat 0. The human seat gets a bid panel and the coroutine waits for its OK; bot
    /// seats compute a bid from their hand.
    /// </summary>
    public IEnumerator choosePlayerBid()
    {
        playerIndex = CallBreakManager.turnIndex;
        int seat = playerIndex;
        for (int i = 0; i < CallBreakManager.instanse.currentPlayers.Count(); i++)
        {

            // Clearing the label first lets the empty-text check after the count detect a bot with
            // no qualifying cards.
            CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerBidText.text = string.Empty;

            if (seat == 0)
            {
                // The panel on top of StackManager is destroyed and the bid panel is pushed in its
                // place.
                Destroy(StackManager.instance.Pop());

                GameObject UserBidPanel;
                UserBidPanel = Instantiate(Resources.Load("UserBidPanel")) as GameObject;
                UserBidPanel.name = "UserBidPanel";
                UserBidPanel.transform.SetParent(MainScreenScripts.instanse.resourcePanel.transform.parent, false);
                StackManager.instance.Push(UserBidPanel);
                // Child 2 becomes the selected bid button and ends up in
                // UIManager.instance.buttonColor.
                UIManager.lastClickBidButton = UserBidPanel.transform.GetChild(2).gameObject.GetComponent<Button>();
                UIManager.lastClickBidButton.GetComponent<Image>().color = Color.white;
                UserBidPanel.transform.GetChild(2).GetComponent<Image>().color = UIManager.instance.buttonColor;

                // Buttons named 1 to 8 all call userChooseBid, and child 10 confirms with
                // bidPanelclickOk.
                for (int l = 1; l < 9; l++)
                {
                    UserBidPanel.transform.Find(l.ToString()).GetComponent<Button>().onClick.AddListener(delegate { UIManager.instance.userChooseBid(); });
                }

                UserBidPanel.transform.GetChild(10).GetComponent<Button>().onClick.AddListener(delegate { UIManager.instance.bidPanelclickOk(); });

                // Pauses the whole bidding loop until UIManager.isOKClick turns true, so later
                // seats bid only after the human confirms.
                yield return new WaitUntil(() => UIManager.isOKClick == true);
            }

            if (seat != 0)
            {
                // Each non-spade above 12 or spade above 24 adds one to chooseBid; for example a
                // hand holding a heart of 13, a spade of 26 and a club of 10 bids 2 and shows 0/2.
                // The count adds to whatever chooseBid held, which startMethodCode and
                // clearbackCardsAndBid reset to 0.
                for (int j = 0; j < CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerCard.Count(); j++)
                {
                    if (CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerCard[j].GetComponent<CardBehaviour>().currentCardValue > 12 && CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerCard[j].GetComponent<CardBehaviour>().currentCardType != CardType.Spade)
                    {
                        CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().chooseBid += 1;
                        CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerBidText.text = "0/" + CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().chooseBid;
                        CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerName.gameObject.SetActive(true);
                    }
                    else if(CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerCard[j].GetComponent<CardBehaviour>().currentCardValue > 24&& CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerCard[j].GetComponent<CardBehaviour>().currentCardType == CardType.Spade)
                    {
                        CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().chooseBid += 1;
                        CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerBidText.text = "0/" + CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().chooseBid;
                        CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerName.gameObject.SetActive(true);
                    }
                   
                }
                // No qualifying card left the label empty, so the bot bids 1.
                if (CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerBidText.text == string.Empty)
                {
                    CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerBidText.text = "0/" + 1;
                    CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().chooseBid = 1;
                    CallBreakManager.instanse.currentPlayers[seat].GetComponent<PlayerBehaviour>().playerName.gameObject.SetActive(true);
                }
            }
            // Marks bidding done on the fourth pass, before that seat's 0.4 second pause.
            if (i == 3)
            {
                CallBreakManager.isBidComplete = true;
            }
            seat++;
            yield return new WaitForSeconds(0.4f);
            // Seats wrap at 4, so a start at seat 2 visits 2, 3, 0, 1.
            if (seat >= 4)
            {
                seat = 0;

            }


        }
    }

    /// <summary>
    /// Shows value as the target on this component's label but stores it in seat 0's chooseBid,
    /// whichever seat's component is called.
    /// </summary>
    public void updateText(int value)
    {
        playerBidText.text = "0/" + value.ToString();
        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().chooseBid = value;
    }
  
    /// <summary>
    /// Chooses a card for a bot to lead by drawing random positions in the current seat's hand
    /// until it hits a non-spade; if the club, heart and diamond lists are all empty it accepts the
    /// first draw. The loop needs a non-spade in playerCard whenever one of those lists is
    /// non-empty, so hand and suit lists must stay in step. Seat 0 is skipped.
    /// </summary>
    public void getMaxCard()
    {
        playerIndex = CallBreakManager.turnIndex;
        if (playerIndex != 0)
        {
            int cardPointer;
            while (true)
            {
                cardPointer = Random.Range(0, CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().playerCard.Count());
                if (CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Club].Count() == 0 && CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Heart].Count() == 0 && CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Diamond].Count() == 0)
                {
                    // The pick goes into this instance's maxCards, even though the card comes from
                    // the turn seat's hand.
                    maxCards.Add(CallBreakManager.instanse.currentPlayers[CallBreakManager.turnIndex].GetComponent<PlayerBehaviour>().playerCard[cardPointer]);
                    break;
                }

                if (CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().playerCard[cardPointer].GetComponent<CardBehaviour>().currentCardType == CardType.Spade)
                {
                    continue;
                }
                else
                {
                    maxCards.Add(CallBreakManager.instanse.currentPlayers[CallBreakManager.turnIndex].GetComponent<PlayerBehaviour>().playerCard[cardPointer]);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Leads a trick. For a bot, plays the card chosen by getMaxCard, records its suit as
    /// firstCard, puts it in checkCardList and schedules turnManager; for seat 0, enables the hand
    /// for clicking instead.
    /// </summary>
    public void playerThrowCard()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            CallBreakManager.instanse.dealingCard.Play();
        }
        
        playerIndex = CallBreakManager.turnIndex;

        if (playerIndex != 0)
        {
            // Each bot seat animates to its own table spot: seats 1 and 3 to x 8.9 and -8.9 turned
            // 90 degrees, seat 2 to y 6.7.
            maxCards[0].SetActive(true);
            if (CallBreakManager.turnIndex == 1)
            {
                LeanTween.moveLocal(maxCards[0], new Vector2(8.9f, 1.3f), 0.4f);
                LeanTween.rotateZ(maxCards[0], 90, 0.4f);
                card = maxCards[0];
                // The lead sets firstCard, which every later play in this trick is matched
                // against.
                firstCard = card.GetComponent<CardBehaviour>().currentCardType;
                CallBreakManager.instanse.checkCardList.Add(card);
                // Removing from the suit list keeps PerformTurn and getMaxCard from choosing it
                // again; playerCard keeps it until bidOfPlayer resolves the trick.
                CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard].Remove(card);
            }

            if (CallBreakManager.turnIndex == 2)
            {
                LeanTween.moveLocal(maxCards[0], new Vector2(0, 6.7f), 0.4f);
                card = maxCards[0];
                firstCard = card.GetComponent<CardBehaviour>().currentCardType;
                CallBreakManager.instanse.checkCardList.Add(card);
                CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard].Remove(card);
                
            }

            if (CallBreakManager.turnIndex == 3)
            {
                LeanTween.moveLocal(maxCards[0], new Vector2(-8.9f, 1.3f), 0.4f);
                LeanTween.rotateZ(maxCards[0], 90, 0.4f);
                
                card = maxCards[0];
                firstCard = card.GetComponent<CardBehaviour>().currentCardType;
                CallBreakManager.instanse.checkCardList.Add(card);
                CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard].Remove(card);
            }

            // Clearing lets maxCards[0] point at the next getMaxCard pick.
            maxCards.Clear();
        }

        else
        {
            if (PlayerPrefs.GetInt("vibrate") == 1)
            {
                Handheld.Vibrate();
            }

            // Pulses seat 0's child 1 to green with no loop limit as a turn cue.
            LeanTween.color(GameObject.Find("Player_0").transform.GetChild(1).gameObject, Color.green, 1f).setLoopCount(-1);
            // Enabling every collider lets the human click a card to throw.
            for (int j = 0; j < CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count; j++)
            {
                CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[j].GetComponent<BoxCollider2D>().enabled = true;
            }

            // With one card left the play is made automatically.
            if (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count == 1)
            {
                CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[0].GetComponent<CardBehaviour>().clickCardToThrow();
            }

        }

        // Only the bot path schedules turnManager here.
        if (playerIndex != 0)
        {
            StartCoroutine(turnManager());
        }

    }

    /// <summary>
    /// Plays a bot's card when following. checkCardList is first sorted highest value first, so
    /// index 0 is the best card on the table; the bot then tries the led suit, then spades, then
    /// any suit, and in each case plays its highest card if it beats that card, else its lowest.
    /// For example, with 20 the highest on the table and a led-suit list of 22, 15, 7, it plays 22;
    /// with 30 on the table it plays 7.
    /// </summary>
    public void PerformTurn()
    {
        playerIndex = CallBreakManager.turnIndex;
        if (playerIndex != 0)
        {
            CallBreakManager.instanse.checkCardList.Sort((p1, p2) => p1.GetComponent<CardBehaviour>().currentCardValue.CompareTo(p2.GetComponent<CardBehaviour>().currentCardValue));
            CallBreakManager.instanse.checkCardList.Reverse();

            if (CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard].Count() > 0)
            {
                // When the table's best card is a spade, the same highest-or-lowest choice is made
                // against it.
                if (CallBreakManager.instanse.checkCardList[0].GetComponent<CardBehaviour>().currentCardType == CardType.Spade)
                {
                    if (CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard][0].GetComponent<CardBehaviour>().currentCardValue > CallBreakManager.instanse.checkCardList[0].GetComponent<CardBehaviour>().currentCardValue)
                    {
                        card = CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard][0];
                        CallBreakManager.instanse.checkCardList.Add(card);
                        card.SetActive(true);
                        CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard].Remove(card);
                    }
                    else
                    {
                        int tempCount = CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard].Count();
                        card = CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard][tempCount - 1];
                        CallBreakManager.instanse.checkCardList.Add(card);
                        card.SetActive(true);
                        CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard].Remove(card);
                    }
                }
                else
                {
                    if (CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard][0].GetComponent<CardBehaviour>().currentCardValue > CallBreakManager.instanse.checkCardList[0].GetComponent<CardBehaviour>().currentCardValue)
                    {
                        card = CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard][0];
                        CallBreakManager.instanse.checkCardList.Add(card);
                        card.SetActive(true);
                        CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard].Remove(card);
                    }
                    else
                    {
                        int tempCount = CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard].Count();
                        card = CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard][tempCount - 1];
                        CallBreakManager.instanse.checkCardList.Add(card);
                        card.SetActive(true);
                        CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)firstCard].Remove(card);
                    }
                }
            }
            else if (CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade].Count() > 0)
            {
                if (CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade][0].GetComponent<CardBehaviour>().currentCardValue > CallBreakManager.instanse.checkCardList[0].GetComponent<CardBehaviour>().currentCardValue)
                {
                    card = CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade][0];
                    CallBreakManager.instanse.checkCardList.Add(card);
                    card.SetActive(true);
                    CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade].Remove(card);
                }
                else
                {
                    int tempCount = CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade].Count();
                    card = CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade][tempCount - 1];
                    CallBreakManager.instanse.checkCardList.Add(card);
                    card.SetActive(true);
                    CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[(int)CardType.Spade].Remove(card);
                }
            }
            else
            {
                // No led suit and no spades: suits are drawn at random from 0 to 3 until a
                // non-empty list turns up; Random.Range with int bounds excludes 4.
                int randomIndex;
                while (true)
                {
                    randomIndex = Random.Range(0, 4);
                    if (CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[randomIndex].Count() > 0)
                    {
                        break;
                    }

                }
                if (CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[randomIndex][0].GetComponent<CardBehaviour>().currentCardValue > CallBreakManager.instanse.checkCardList[0].GetComponent<CardBehaviour>().currentCardValue)
                {
                    card = CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[randomIndex][0];
                    CallBreakManager.instanse.checkCardList.Add(card);
                    card.SetActive(true);
                    CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[randomIndex].Remove(card);
                }
                else
                {
                    int tempCount = CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[randomIndex].Count();
                    card = CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[randomIndex][tempCount - 1];
                    CallBreakManager.instanse.checkCardList.Add(card);
                    card.SetActive(true);
                    CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().cardTypeList[randomIndex].Remove(card);
                }
            }
            if (PlayerPrefs.GetInt("sound") == 1)
            {
                CallBreakManager.instanse.dealingCard.Play();
            }

            // Animates to the same table spots as a lead, and scales the card to 1.
            if (playerIndex == 1)
            {
                LeanTween.moveLocal(card, new Vector2(8.9f, 1.3f), 0.4f);
                LeanTween.rotateZ(card, 90, 0.4f);
                LeanTween.scale(card, new Vector2(1, 1), 0.4f);
            }
            if (playerIndex == 2)
            {
                LeanTween.moveLocal(card, new Vector2(0f, 6.7f), 0.4f);
                LeanTween.scale(card, new Vector2(1, 1), 0.4f);
            }
            if (playerIndex == 3)
            {
                LeanTween.moveLocal(card, new Vector2(-8.9f, 1.3f), 0.4f);
                LeanTween.rotateZ(card, 90, 0.4f);
                LeanTween.scale(card, new Vector2(1, 1), 0.4f);
            }
            StartCoroutine(turnManager());
        }
        else
        {
            // Seat 0 follows by clicking, so its cards are enabled and highlighted as in
            // playerThrowCard, then availableToThrowCardsAnimation runs.
            CallBreakManager.isBidComplete = true;
            if (PlayerPrefs.GetInt("vibrate") == 1)
            {
                Handheld.Vibrate();
            }
            LeanTween.color(GameObject.Find("Player_0").transform.GetChild(1).gameObject, Color.green, 1f).setLoopCount(-1);
            for (int j = 0; j < CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count; j++)
            {
                CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[j].GetComponent<BoxCollider2D>().enabled = true;
            }
            if (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count == 1)
            {
                CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[0].GetComponent<CardBehaviour>().clickCardToThrow();
            }
            CallBreakManager.instanse.availableToThrowCardsAnimation();
        }
    }

    /// <summary>
    /// Lets other code start turnManager on this component.
    /// </summary>
    public void CustomStartCoroutine()
    {
        StartCoroutine(turnManager());
    }

    /// <summary>
    /// Advances play after each card. Below four cards it waits 0.6 seconds and asks
    /// CallBreakManager for the next turn. At four it resolves the trick with bidOfPlayer, hides
    /// and clears the table, then either starts the next round if the winner's hand is empty or has
    /// the winner lead.
    /// </summary>
    public IEnumerator turnManager()
    {
        if (CallBreakManager.instanse.checkCardList.Count() != 4)
        {
            yield return new WaitForSeconds(0.6f);
            CallBreakManager.instanse.TurnManagment();
        }
        else
        {
            yield return new WaitForSeconds(1f);
            // bidOfPlayer sets playerIndex and turnIndex to the winner, which the checks below
            // depend on.
            bidOfPlayer();

            yield return new WaitForSeconds(0.3f);
            for (int i = 0; i < CallBreakManager.instanse.checkCardList.Count(); i++)
            {
                CallBreakManager.instanse.checkCardList[i].SetActive(false);
            }
            // Clearing checkCardList after hiding lets the next trick count from zero toward four.
            CallBreakManager.instanse.checkCardList.Clear();
            yield return new WaitForSeconds(0.5f);




            CardBehaviour.oneClick = false;
            // An empty hand for the winner ends the round; the bid flags are reset before
            // startNextRound.
            if (CallBreakManager.instanse.currentPlayers[playerIndex].GetComponent<PlayerBehaviour>().playerCard.Count() == 0)
            {
               
                UIManager.isOKClick = false;
                CallBreakManager.isBidComplete = false;
                
                UIManager.instance.startNextRound();
            }
            else
            {
                if (CallBreakManager.turnIndex != 0)
                {
                    // A bot winner leads: getMaxCard then playerThrowCard on this same instance,
                    // since maxCards belongs to the instance.
                    getMaxCard();
                    yield return new WaitForSeconds(0.1f);
                    playerThrowCard();
                }
                else
                {
                    // The human winner leads by clicking, so seat 0 is enabled as in
                    // playerThrowCard.
                    CallBreakManager.isBidComplete = true;
                    if (PlayerPrefs.GetInt("vibrate") == 1)
                    {
                        Handheld.Vibrate();
                    }
                    LeanTween.color(GameObject.Find("Player_0").transform.GetChild(1).gameObject, Color.green, 1f).setLoopCount(-1);
                    for (int j = 0; j < CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count; j++)
                    {
                        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[j].GetComponent<BoxCollider2D>().enabled = true;
                    }
                    if (CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard.Count == 1)
                    {
                        CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerCard[0].GetComponent<CardBehaviour>().clickCardToThrow();
                    }
                }
            }
           
        }
    }

    /// <summary>
    /// Finds the trick winner, sends all four cards to that seat's pile, adds one to its tricks won
    /// and removes the trick from every hand. Cards are ranked by value, highest first; if the top
    /// card is neither the led suit nor a spade, the led suit is moved ahead and sorted by value,
    /// so its highest card wins.
    /// </summary>
    public void bidOfPlayer()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            CallBreakManager.instanse.bidAudio.Play();
        }
        
        CallBreakManager.instanse.checkCardList.Sort((p1, p2) => p1.GetComponent<CardBehaviour>().currentCardValue.CompareTo(p2.GetComponent<CardBehaviour>().currentCardValue));
        CallBreakManager.instanse.checkCardList.Reverse();

        if (CallBreakManager.instanse.checkCardList[0].GetComponent<CardBehaviour>().currentCardType != firstCard && CallBreakManager.instanse.checkCardList[0].GetComponent<CardBehaviour>().currentCardType != CardType.Spade)
        {
            // True sorts after false in ascending order, so OrderByDescending on the match puts
            // led-suit cards first. Example: club 18, heart 13, heart 9, diamond 5 with hearts led
            // becomes heart 13, heart 9, club 18, diamond 5.
            CallBreakManager.instanse.checkCardList = CallBreakManager.instanse.checkCardList.OrderByDescending(p1 => p1.GetComponent<CardBehaviour>().currentCardType == firstCard).ThenByDescending(p1 => p1.GetComponent<CardBehaviour>().currentCardValue).ToList();
        }

        for (int j = 0; j < CallBreakManager.instanse.currentPlayers.Count; j++)
        {
            // The seat whose hand still holds checkCardList[0] is the winner; this test needs that
            // hand unchanged, which is why removal for a seat follows its check.
            if (CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().playerCard.Contains(CallBreakManager.instanse.checkCardList[0]))
            {
                for (int i = 0; i < CallBreakManager.instanse.checkCardList.Count(); i++)
                {
                    

                    // Every trick card moves to the winner's pile spot and turnIndex becomes the
                    // winner, but only the first pass adds to bid, so a trick counts once.
                    if (j == 0)
                    {
                        LeanTween.moveLocal(CallBreakManager.instanse.checkCardList[i], new Vector2(0f, -18.4f), 0.25f);
                        LeanTween.rotateZ(CallBreakManager.instanse.checkCardList[i], 0, 0.25f);
                        CallBreakManager.turnIndex = 0;
                        playerIndex = 0;
                        if (i == 0)
                        {
                            CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().bid += 1;
                            CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().playerBidText.text = CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().bid + "/" + CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().chooseBid;
                        }
                    }

                    if (j == 1)
                    {
                        LeanTween.moveLocal(CallBreakManager.instanse.checkCardList[i], new Vector2(38.9f, 0f), 0.25f);
                        LeanTween.rotateZ(CallBreakManager.instanse.checkCardList[i], 90, 0.25f);
                        CallBreakManager.turnIndex = 1;
                        playerIndex = 1;
                        if (i == 0)
                        {
                            CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().bid += 1;
                            CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().playerBidText.text = CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().bid + "/" + CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().chooseBid;
                        }
                    }

                    if (j == 2)
                    {
                        LeanTween.moveLocal(CallBreakManager.instanse.checkCardList[i], new Vector2(0f, 18.1f), 0.25f);
                        LeanTween.rotateZ(CallBreakManager.instanse.checkCardList[i], 0, 0.25f);
                        CallBreakManager.turnIndex = 2;
                        playerIndex = 2;
                        if (i == 0)
                        {
                            CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().bid += 1;
                            CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().playerBidText.text = CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().bid + "/" + CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().chooseBid;
                        }
                    }

                    if (j == 3)
                    {
                        LeanTween.moveLocal(CallBreakManager.instanse.checkCardList[i], new Vector2(-38.9f, 0f), 0.25f);
                        LeanTween.rotateZ(CallBreakManager.instanse.checkCardList[i], 90, 0.25f);
                        CallBreakManager.turnIndex = 3;
                        playerIndex = 3;
                        if (i == 0)
                        {
                            CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().bid += 1;
                            CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().playerBidText.text = CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().bid + "/" + CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().chooseBid;
                        }
                    }
                }
            }
            // Runs for every seat, taking this trick's cards out of each hand.
            for (int i = 0; i < CallBreakManager.instanse.checkCardList.Count(); i++)
            {
                CallBreakManager.instanse.currentPlayers[j].GetComponent<PlayerBehaviour>().playerCard.Remove(CallBreakManager.instanse.checkCardList[i]);
            }

        }

    }

    /// <summary>
    /// Hands the turn to TurnManagment at once, without turnManager's delay.
    /// </summary>
    void PassTheTurn()
    {
        CallBreakManager.instanse.TurnManagment();
    }

    /// <summary>
    /// Resets the table between rounds: refills cardDeck from cardDeckMajorCopy at the origin,
    /// gathers 13 face-down cards from each of the four seats into backCards at one spot, then
    /// clears each seat's back cards and bid counts. Each playerBackCard must hold at least 13
    /// cards.
    /// </summary>
    public static void clearbackCardsAndBid()
    {
        CallBreakManager.instanse.cardDeck.Clear();

        for (int i = 0; i < CallBreakManager.instanse.cardDeckMajorCopy.Count; i++)
        {
            LeanTween.rotateZ(CallBreakManager.instanse.cardDeckMajorCopy[i], 0, 0.1f);
            CallBreakManager.instanse.cardDeckMajorCopy[i].transform.localPosition = new Vector3(0, 0, 0);
            CallBreakManager.instanse.cardDeck.Add(CallBreakManager.instanse.cardDeckMajorCopy[i]);
        }

        // index counts from 0 over the 52 added cards, so backCards[index] is the card just added
        // only when backCards starts empty.
        int counter = 0; int index = 0;
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j <= 12; j++)
            {
                CallBreakManager.instanse.backCards.Add(CallBreakManager.instanse.currentPlayers[counter].GetComponent<PlayerBehaviour>().playerBackCard[j]);
                CallBreakManager.instanse.backCards[index].transform.position = new Vector2(0.92f, 0.029f);
                CallBreakManager.instanse.backCards[index].transform.Rotate(new Vector3(0f, 0f, 0));
                CallBreakManager.instanse.backCards[index].SetActive(true);
                index++;
            }
            counter++;
        }
        
        // Clearing happens after the copy above, which still needs the cards. Bots get the label
        // BOT and their number with the name hidden; seat 0's label is blanked.
        for (int i = 0; i <= 3; i++)
        {
            CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>().playerBackCard.Clear();
            CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>().bid = 0;
            CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>().chooseBid = 0;
            if (i != 0)
            {
                CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>().playerBidText.text = "BOT " + i;
                CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>().playerName.gameObject.SetActive(false);
            }
            else
            {
                CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>().playerBidText.text = string.Empty;
            }
        }

      


    }
}
