/*
 * Drives the bidding, score and end-of-game panels of a four-player card game and keeps the scores
 * for each round. Panels are loaded from Resources, parented beside the resource panel and kept on
 * StackManager's stack, so each handler pops and destroys the top panel before pushing its own.
 * uimanagerStart must run before the first round because it resets the round counter and builds
 * the totals in seat order. After each hand, startNextRound calls scoreBoard, which appends four
 * RoundScore entries. scoreBoard then either redraws the score panel through roundScore or, at
 * round 5, builds the winner panel through winnerBoard.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using LitJson;
using System;
using System.Globalization;




public class UIManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake without a duplicate check, so the last UIManager to wake is the one other
    /// scripts reach.
    /// </summary>
    public static UIManager instance;
    public GameObject backButton;
    public GameObject settingButton;
    public GameObject scoreButton;
    public GameObject scorePanel;
    /// <summary>
    /// Set when the user picks a bid button and cleared after OK, so bidPanelclickOk can tell
    /// whether a default bid is needed.
    /// </summary>
    public static bool isClick = false;
    public static bool isOKClick = false;
    /// <summary>
    /// Rows of the open score panel, one per seat, refilled from children 4 to 7 each time
    /// clickScoreButton builds the panel.
    /// </summary>
    public List<GameObject> score;
    /// <summary>
    /// Running totals indexed by seat number, until winnerBoard sorts the list by points.
    /// </summary>
    public List<WinScore> totalScore;
    public int round;
    public AudioSource winnerAudio;
    public int bidValue = 1; // for default bid value 
    public Color buttonColor;
    /// <summary>
    /// Previously highlighted bid button; it must be assigned before the first userChooseBid call,
    /// which recolours it without a null check.
    /// </summary>
    public static Button lastClickBidButton;
    public Text gameRound;
    /// <summary>
    /// Last computed round score, overwritten for each seat in turn by scoreBoard.
    /// </summary>
    public float storeScore;
    /// <summary>
    /// Holds four entries per scored round, in seat order 0 to 3, which roundScore relies on to
    /// pick the row.
    /// </summary>
    public List<RoundScore> playerScore;


   

    private void Awake()
    {

        instance = this;
    }

    public void uimanagerStart() {

        round = 1;
        isClick = false;
        isOKClick = false;
        playerScore = new List<RoundScore>(); //list for individual round score

        // Rebuilds the totals in seat order; this is needed before a new game because winnerBoard
        // leaves the list sorted by points.
        totalScore = new List<WinScore>();
        totalScore.Add(new WinScore(0,0,"User"));
        totalScore.Add(new WinScore(1,0, "Bot 1"));
        totalScore.Add(new WinScore(2,0, "Bot 2"));
        totalScore.Add(new WinScore(3,0, "Bot 3"));

    }


	//on PointerClick PointerDown call
    public void userChooseBid() {
        // Reads the button from the event system, so this only works as the handler of a
        // selectable bid button; the button's name must be an integer because it is parsed as the
        // bid.
        GameObject button = EventSystem.current.currentSelectedGameObject;
        Debug.Log("Clicked Button = " + button.name);

        if (PlayerPrefs.GetInt("sound") == 1)//if sound is on
        {
            CallBreakManager.instanse.fingerClickAudio.Play();
        }

        // Unhighlights the previous choice before highlighting the new one, so only one bid button
        // carries buttonColor.
        lastClickBidButton.gameObject.GetComponent<Image>().color= Color.white;
        button.GetComponent<Image>().color = buttonColor;
        lastClickBidButton = button.GetComponent<Button>();
        Debug.Log("BUTTON NAME-" + button.name);
        bidValue = int.Parse(button.name);
        Debug.Log(bidValue);
        // Offline, the user's bid label updates right away; online, the bid is only sent when OK
        // is pressed.
        if (MainScreenScripts.isPlayOnline == false) {

            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().updateText(bidValue);
        }

        isClick = true;
    }


	//on OK button is pressed
    public void bidPanelclickOk() {
        Debug.Log("Into bidPanelClickOk");
        // Puts the time scale back to 1 so play continues at normal speed whatever paused it.
        Time.timeScale = 1;

        if (PlayerPrefs.GetInt("sound") == 1)//if sound is on
        {
            CallBreakManager.instanse.fingerClickAudio.Play();
        }
        
        Destroy(StackManager.instance.Pop());//destroys the panel and pops the prefab from stack 
        isOKClick = true;
        // No bid button was pressed, so seat 0 gets a bid of 1, shown as 0/1, and the same value
        // is sent when online.
        if (isClick == false)
        {

            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().playerBidText.text = "0"+"/"+1;
            CallBreakManager.instanse.currentPlayers[0].GetComponent<PlayerBehaviour>().chooseBid = 1;
            bidValue = 1;
        }
        if (MainScreenScripts.isPlayOnline == true)
        {

            MultiPlayerManager.instance.SendBid(bidValue);

            // Clears the fill of an image under seat PEER_ID's player object; the child path
            // 0,1,2,0 must match the player prefab.
            CallBreakManager.instanse.currentPlayers[MultiPlayerManager.PEER_ID].transform.GetChild(0).GetChild(1).GetChild(2).GetChild(0).gameObject.GetComponent<Image>().fillAmount=0;
           
        }
        // Cleared so the next bid panel starts with no selection.
        isClick = false;
    }


    //on back button clicked. shows the comfirmation popup and ask for permissin leave? yes/no
    public void BackGame()
    {
        if (PlayerPrefs.GetInt("sound") == 1)//if sound is on
        {
            CallBreakManager.instanse.fingerClickAudio.Play();
        }
        // Pops the current top panel first, so the confirmation panel replaces it on the stack.
        Destroy(StackManager.instance.Pop());
        GameObject confirmationPanel = Instantiate(Resources.Load("ConfirmationPanel") as GameObject);
        confirmationPanel.name = "ConfirmationPanel";
        // Parents with worldPositionStays false so the prefab keeps its own local layout under
        // that parent.
        confirmationPanel.transform.SetParent(MainScreenScripts.instanse.resourcePanel.transform.parent, false);
        StackManager.instance.Push(confirmationPanel);

        // Children 3 and 4 of the prefab are the yes and no buttons, and both route to
        // MainScreenScripts.
        confirmationPanel.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() => { MainScreenScripts.instanse.confirmanationYes(); });
        confirmationPanel.transform.GetChild(4).GetComponent<Button>().onClick.AddListener(() => { MainScreenScripts.instanse.confirmanationNo(); });
    }

	//on score button is clicked. displays the score panel
    public void clickScoreButton() {

        if (PlayerPrefs.GetInt("sound") == 1)//if sound is on
        {
            CallBreakManager.instanse.fingerClickAudio.Play();
        }
        // Closes the chat panel and pops the top panel before the score panel is pushed in its
        // place.
        ChatScript.instance.closePanel();
        Destroy(StackManager.instance.Pop());
        scorePanel = Instantiate(Resources.Load("ScorePanel") as GameObject);
        scorePanel.name = "ScorePanel";
        scorePanel.transform.SetParent(MainScreenScripts.instanse.resourcePanel.transform.parent, false);
        StackManager.instance.Push(scorePanel);
        // Child 2 of the score panel is its close button.
        scorePanel.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => { scorePanelClickCancle(); });


        // Score rows come from children 4 to 7, one per seat, and roundScore writes into them by
        // index.
        score.Clear();
        for (int index = 4; index <= 7; index++) { 
            score.Add(scorePanel.transform.GetChild(index).gameObject);
        }

        // Online games fill the rows through MultiPlayerGame; offline games fill them from this
        // class's playerScore list.
        if (MainScreenScripts.isPlayOnline == true)
        {
            MultiPlayerGame.instance.roundScore();

        }
        else {
            roundScore();
        }
    }

	//on cross button to close score panel
    public void scorePanelClickCancle() {
        Time.timeScale = 1;

        if (PlayerPrefs.GetInt("sound") == 1)//if sound is on
        {
            CallBreakManager.instanse.fingerClickAudio.Play();
        }
        Destroy(StackManager.instance.Pop());
    }

	
	//starts the other round of the callbreak game
    public void startNextRound() {

        // Round 5 was the last, so time is frozen, and scoreBoard, seeing round 5, builds the
        // winner panel instead of redrawing the score panel.
        if (round == 5)
        {
			Time.timeScale=0;
            scoreBoard();
            // Past the last round, so no sixth hand is dealt below.
            round += 1;
        }
        else {
			// Between rounds, an interstitial is shown and the score panel opened; scoreBoard then
			// appends this round and redraws the rows, so the panel already shows the hand just
			// played.
			AdmobManager.instance.ShowInterstitial();
            clickScoreButton();
            scoreBoard();

            // Example: after round 2 is scored, round becomes 3 and the offline label reads Round
            // 3/5.
            round += 1;
        
            if (MainScreenScripts.isPlayOnline == false) { //for offline only
            
                gameRound.text = "Round " + round + "/5";
            }
        }


		// Card and bid state is cleared in both branches, even after the final round.
		PlayerBehaviour.clearbackCardsAndBid();
        if(round != 6){
            CallBreakManager.instanse.AssignCardsToPlayer();

            // The next hand is dealt now, and the players restart after the coroutine's delay.
            StartCoroutine(WaitForNewRound());
        }
    }

	//waits for the animation to complete before new round 
    private IEnumerator WaitForNewRound() {
        // WaitForSeconds uses scaled time, so this delay only runs out while the time scale is
        // above zero.
        yield return new WaitForSeconds(0.6f);
        for (int i = 0; i <= 3; i++)
        {
            CallBreakManager.instanse.currentPlayers[i].GetComponent<PlayerBehaviour>().startMethodCode();
        }
        // Resets the shared card statics for a fresh 13-card hand before the first play starts.
        CardBehaviour.totalCards = 13;
        CardBehaviour.reArrengeX = 0.01f;

        CallBreakManager.instanse.playGameFirst();

    }


	//calculate the player score 
    public void scoreBoard() {
        float value;
        
        // Each seat is scored from the relation between its chooseBid and bid fields.
        for (int playerNo = 0; playerNo <= 3; playerNo++)
        {
            // Equal values score chooseBid. Example: 4 and 4 give 4.
            if (CallBreakManager.instanse.currentPlayers[playerNo].GetComponent<PlayerBehaviour>().chooseBid == CallBreakManager.instanse.currentPlayers[playerNo].GetComponent<PlayerBehaviour>().bid)
            {
                value = CallBreakManager.instanse.currentPlayers[playerNo].GetComponent<PlayerBehaviour>().chooseBid;
                storeScore = value;
            }
            else if (CallBreakManager.instanse.currentPlayers[playerNo].GetComponent<PlayerBehaviour>().chooseBid > CallBreakManager.instanse.currentPlayers[playerNo].GetComponent<PlayerBehaviour>().bid)
            {
                value = CallBreakManager.instanse.currentPlayers[playerNo].GetComponent<PlayerBehaviour>().chooseBid;
                storeScore = -value;
            }
            else {
                // If chooseBid is below bid, the difference is written after a decimal point.
                // Example: chooseBid 3 and bid 5 build the string 3.2, parsed as 3.2.
                value = CallBreakManager.instanse.currentPlayers[playerNo].GetComponent<PlayerBehaviour>().bid - CallBreakManager.instanse.currentPlayers[playerNo].GetComponent<PlayerBehaviour>().chooseBid;
                string number = CallBreakManager.instanse.currentPlayers[playerNo].GetComponent<PlayerBehaviour>().chooseBid + "." + value;
                // Invariant culture keeps the point as the decimal separator on devices whose
                // locale uses a comma.
                storeScore = float.Parse(number, CultureInfo.InvariantCulture);
                
            }
            
            Debug.Log("p  "+playerNo);
            Debug.Log("round " + round);
            Debug.Log("storeScore " + storeScore);

            RoundScore roundScoreObj = new RoundScore(playerNo,round, storeScore);

            // Round 1 overwrites the total, so scores from a previous game are dropped; later
            // rounds add to it.
            if (round > 1) {
                totalScore[playerNo].totalPoints = totalScore[playerNo].totalPoints +storeScore ;
            }

            else {
                totalScore[playerNo].totalPoints = storeScore ;
            }

            playerScore.Add(roundScoreObj);
        }


        // At round 5 the winner panel is built; earlier rounds redraw the score panel rows that
        // startNextRound opened.
        if (round >= 5)
        {
            winnerBoard();
        }
        else {
            roundScore();
        }
    }

    //gameboard 
    public void roundScore() {
        // Seat index for the current entry; it cycles 0 to 3 because playerScore holds four
        // entries per round in seat order.
        int playerCount = 0;

        Debug.Log("playerScoreCount  " + playerScore.Count);

        for (int index = 0; index < playerScore.Count; index++) {

            RoundScore roundObj = playerScore[index];

            Debug.Log("roundObj points  " + roundObj.points);
            Debug.Log("roundObj round  " + roundObj.round);

            if (roundObj.points < 0)
            {
                // Each row has a text child named Round plus the round number; negative scores are
                // coloured red.
                score[playerCount].transform.Find("Round" + roundObj.round.ToString()).gameObject.GetComponent<Text>().text = (roundObj.points).ToString();
                score[playerCount].transform.Find("Round" + roundObj.round.ToString()).gameObject.GetComponent<Text>().color = Color.red;
            }
            else {
                score[playerCount].transform.Find("Round" + roundObj.round.ToString()).gameObject.GetComponent<Text>().text = (roundObj.points).ToString();
                
            }

            // Child 7 of a row shows the total. Entries are walked round by round, so the latest
            // round's pass sets the final text; round 1 shows its own points instead. Example: a
            // total of 7.26 is shown as 7.3.
            float number = (float)Math.Round(totalScore[playerCount].totalPoints,1);

            if (roundObj.round > 1)
            {
                score[playerCount].transform.GetChild(7).gameObject.GetComponent<Text>().text = (number).ToString();
            }
            else {
                score[playerCount].transform.GetChild(7).gameObject.GetComponent<Text>().text = (roundObj.points).ToString();
            }

            if (playerCount == 3)
            {
                playerCount = 0;

            }
            else {
                playerCount++;
            }
        }
    }

    //for final winner board 
    public void winnerBoard() {
        


        if (PlayerPrefs.GetInt("sound") == 1) {
            winnerAudio.Play();
        }

        
        // Replaces whatever panel is on top of the stack with the winner panel.
        Destroy(StackManager.instance.Pop());
        GameObject winnerPanel = Instantiate(Resources.Load("WinnerPanel") as GameObject);
        winnerPanel.name = "WinnerPanel";
        winnerPanel.transform.SetParent(MainScreenScripts.instanse.resourcePanel.transform.parent, false);
        StackManager.instance.Push(winnerPanel);

        // Child 3 shares through SettingScript and child 2 returns home.
        winnerPanel.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() => { SettingScript.instance.shareUs(); });
        winnerPanel.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(() => { homeButton(); });

        int i = 1;

        // Sorting ascending and then reversing puts the highest total first, so ImagePlayer1 gets
        // the top score. Example: totals 12.3, -4, 8 and 5.1 fill ImagePlayer1 to 4 as 12.3, 8,
        // 5.1 and -4. List.Sort is not stable, so tied players may appear in either order.
        totalScore.Sort((p1, p2) => p1.totalPoints.CompareTo(p2.totalPoints));
        totalScore.Reverse();



        for (int playerCount = 0; playerCount <= 3; playerCount++) {
            Debug.Log("name "+ totalScore[playerCount].name);
            Debug.Log("totalPoints " + totalScore[playerCount].totalPoints.ToString());

            // Child 2 holds the name and child 4 the points. i selects ImagePlayer1..4 by rank.
            winnerPanel.transform.Find("ImagePlayer" + i.ToString()).transform.GetChild(2).gameObject.GetComponent<Text>().text = totalScore[playerCount].name;
            winnerPanel.transform.Find("ImagePlayer" + i.ToString()).transform.GetChild(4).gameObject.GetComponent<Text>().text = ((float)Math.Round(totalScore[playerCount].totalPoints, 1)).ToString();
                
            // The first two ranks hide children 5 and 6 of their slot; ranks 3 and 4 keep them
            // shown.
            if(playerCount <= 1)
            {
				winnerPanel.transform.Find("ImagePlayer" + i.ToString()).transform.GetChild(5).gameObject.SetActive(false);
				winnerPanel.transform.Find("ImagePlayer" + i.ToString()).transform.GetChild(6).gameObject.SetActive(false);
			}
            i++;
        }
    }

    //on cross button for winner panel
    public void homeButton() {
        // Lifts the time freeze that startNextRound sets after the last round before leaving.
        Time.timeScale = 1;
        if (PlayerPrefs.GetInt("sound") == 1)//if sound is on
        {
            CallBreakManager.instanse.fingerClickAudio.Play();
        }

        // Clears the online flag before the scene at build index 0 is loaded.
        MainScreenScripts.isPlayOnline = false;

        Destroy(StackManager.instance.Pop());
        SceneManager.LoadScene(0);
       
    }
   
}
