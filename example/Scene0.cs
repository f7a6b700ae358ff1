// Scene 0, built in code the way Unity would load it from the scene file (which is not written): the
// managers' templates, the table with its 52 cards, 52 back cards and four seats, the main screen, its
// panels and buttons wired to the methods they call. Art is blank.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Both build steps go to Engine for scene 0: Build creates the objects and Wire connects the
/// manager that outlives a scene load. The static fields below carry state from one call to the
/// next.
/// </summary>
public static class Scene0
{
    /// <summary>
    /// Both fields are static, so they survive between builds. Build creates templates only once
    /// and reuses it afterwards. It also stores the newest update dialog in updateDialog, which
    /// Wire reads.
    /// </summary>
    static GameObject templates, updateDialog;
    /// <summary>
    /// The ranks run from lowest to highest. Index r gives a card value of r + 2, so "2" is 2 and
    /// "A" is 14.
    /// </summary>
    public static readonly string[] Ranks = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };
    /// <summary>
    /// The positions are seat 0 at the bottom, then right, top and left, in screen units. The same
    /// points place the table's PosRef spots and each seat's profile panel.
    /// </summary>
    static readonly Vector3[] seats = { new Vector3(0, -3.5f), new Vector3(6.5f, 0.5f), new Vector3(0, 3.5f), new Vector3(-6.5f, 0.5f) };

    public static void Register() => Engine.RegisterScene(0, Build, Wire);

    /// <summary>
    /// SetParent with false keeps the new object's local transform as it is, and a null parent
    /// leaves the object at the root. An object created inactive can still take children, and they
    /// stay hidden until it is activated.
    /// </summary>
    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(GameObject g) where T : Component => g.AddComponent<T>();

    static Text Label(string name, Transform parent, string text, bool active = true)
    {
        Text t = Add<Text>(Obj(name, parent, active));
        t.text = text;
        return t;
    }

    /// <summary>
    /// When a label is given, its child is named "txt_" plus the lowercased button name. The
    /// localization loop below looks for that prefix to find which texts to translate.
    /// </summary>
    static Button Btn(string name, Transform parent, UnityAction onClick, string label = null, bool active = true)
    {
        GameObject g = Obj(name, parent, active);
        Add<Image>(g);
        Button b = Add<Button>(g);
        b.onClick.AddListener(onClick);
        if (label != null) Label("txt_" + name.ToLowerInvariant(), g.transform, label);
        return b;
    }

    /// <summary>
    /// Each template gets a child index equal to its place in the call order. SingletonManager
    /// reads these indexes below, so reordering the calls changes which manager each field gets.
    /// </summary>
    static GameObject Template<T>(string tag) where T : Component
    {
        var g = new GameObject(typeof(T).Name) { tag = tag };
        g.AddComponent<T>();
        g.transform.SetParent(templates.transform, false);
        return g;
    }

    static void Build()
    {
        // The templates are made only on the first build, or again if the holder has lost its
        // children. Later loads hand the same template objects to the new SingletonManager.
        if (templates == null || templates.transform.childCount == 0)
        {
            templates = new GameObject("Templates");
            Template<AdmobManager>("Admob");
            Template<FirebaseManager>("Firebase");
            Template<MultiPlayerManager>("MultiPlayer");
            Template<StackManager>("Stack");
            Template<InAppManager>("Inapp");
            Engine.MakeAsset(templates);
        }
        // GetChild(0) to GetChild(4) must follow the Template call order above: Admob, Firebase,
        // MultiPlayer, Stack, then Inapp.
        SingletonManager singletons = Add<SingletonManager>(Obj("SingletonManager", null));
        singletons.admobManagerClone = templates.transform.GetChild(0).gameObject;
        singletons.firebaseManagerClone = templates.transform.GetChild(1).gameObject;
        singletons.multiPlayerManagerClone = templates.transform.GetChild(2).gameObject;
        singletons.stackManagerClone = templates.transform.GetChild(3).gameObject;
        singletons.inappManagerClone = templates.transform.GetChild(4).gameObject;

        // The scripts' own objects come first so that the buttons below can call them.
        GameObject managers = Obj("Managers", null);
        // CallBreakManager sits at the root, not under Managers.
        CallBreakManager table = Add<CallBreakManager>(Obj("CallBreakManager", null));
        UIManager ui = Add<UIManager>(Obj("UIManager", managers.transform));
        MainScreenScripts main = Add<MainScreenScripts>(Obj("MainScreenScripts", managers.transform));
        MultiPlayerGame online = Add<MultiPlayerGame>(Obj("MultiPlayerGame", managers.transform));
        ChatScript chat = Add<ChatScript>(Obj("ChatScript", managers.transform));
        UserManager users = Add<UserManager>(Obj("UserManager", managers.transform));
        Add<FBFriendManager>(Obj("FBFriendManager", managers.transform));
        LocalizationManager languages = Add<LocalizationManager>(Obj("LocalizationManager", managers.transform));
        Add<TimeManager>(Obj("TimeManager", managers.transform));
        Add<SettingScript>(Obj("SettingScript", managers.transform));

        BuildTable(table);
        // Seats go into currentPlayers in index order, so currentPlayers[0] is the local player's
        // seat. MultiPlayerManager treats screen seat 0 as "me".
        for (int i = 0; i < 4; i++) table.currentPlayers.Add(BuildSeat(i, main));

        Transform canvas = Obj("Canvas", null).transform;
        main.resourcePanel = Obj("Panels", canvas);

        GameObject hud = Obj("GameHud", canvas);
        ui.backButton = Btn("Back", hud.transform, ui.BackGame, "Back").gameObject;
        // One score button is shared by UIManager and MainScreenScripts.
        ui.scoreButton = main.scoreButton = Btn("Score", hud.transform, ui.clickScoreButton, "Score").gameObject;
        main.tableInfoButton = Btn("TableInfo", hud.transform, main.showTableInfo, "Table info").gameObject;
        ui.gameRound = Label("Round", hud.transform, "Round 1/5");
        main.yourTurnPanel = Label("YourTurn", hud.transform, "Your turn", false).gameObject;
        main.waitingText = Label("Waiting", hud.transform, "Waiting for players...", false);
        main.gameStartText = Label("GameStart", hud.transform, string.Empty, false);
        main.progressBarText = Label("ProgressText", hud.transform, string.Empty, false);
        chat.chatButton = Btn("Chat", hud.transform, chat.chatButtonClick, "Chat", false).gameObject;
        chat.chatPanel = Obj("ChatPanel", hud.transform, false);
        // Six emoji buttons are named "0" to "5", and each calls sendEmojiss. They are added to
        // emojiList in that same order, so a button's list index matches its name.
        for (int i = 0; i < 6; i++)
        {
            Button emoji = Btn(i.ToString(), chat.chatPanel.transform, chat.sendEmojiss);
            emoji.image.sprite = new Sprite("emoji " + i);
            chat.emojiList.Add(emoji.gameObject);
        }
        string[] lines = { "Hello!", "Well played!", "Hurry up!", "Good luck!" };
        // Each message button gets a child Text named "Text" that holds its line.
        for (int i = 0; i < lines.Length; i++) Label("Text", Btn("Message" + i, chat.chatPanel.transform, chat.sendMessagess).transform, lines[i]);
        Btn("Close", chat.chatPanel.transform, chat.closePanel, "Close");

        // The order of this screen's children matters. MultiPlayerManager.OnProfile uses
        // GetChild(4) for Profile, GetChild(5) for Logout and GetChild(6) for DefaultAvatar.
        // Offline, Online, Language and Quit take indexes 0 to 3, so adding a child before these
        // shifts those indexes.
        GameObject screen = main.MainScreenPanel = Obj("MainScreen", canvas);
        Btn("Offline", screen.transform, main.offlineGameStart, "Play Offline");
        Btn("Online", screen.transform, main.onlineGamePlaye, "Play Online");
        Btn("Language", screen.transform, languages.panelOpen, "Language");
        Btn("Quit", screen.transform, main.confirmationMethod, "Quit");
        // Profile and Logout start hidden. OnProfile shows them once the server confirms a
        // sign-in.
        Btn("Profile", screen.transform, main.playerProfileClicked, "Profile", false);
        Btn("Logout", screen.transform, main.logout, "Logout", false);
        // OnProfile uses this blank texture as a guest's picture.
        Add<RawImage>(Obj("DefaultAvatar", screen.transform)).texture = new Texture2D(128, 128);
        Btn("BuyCoins", screen.transform, main.watchVideoPanel, "Buy Coins");
        // The Facebook Friends button starts hidden. OnProfile shows it only for a Facebook
        // sign-in.
        main.fbFriendsButton = Btn("FBFriends", screen.transform, main.playingWithFBFriends, "Facebook Friends", false).gameObject;
        Label("txt_title", screen.transform, "Call Break");

        main.loginScreenPanel = Obj("LoginPanel", canvas, false);
        Label("txt_login_title", main.loginScreenPanel.transform, "Sign in to play online");
        Btn("Guest", main.loginScreenPanel.transform, main.GuestUserClicked, "Play as Guest");
        Btn("Facebook", main.loginScreenPanel.transform, users.FBLogin, "Facebook Login");
        Btn("Skip", main.loginScreenPanel.transform, main.skipButtonCliked, "Skip");

        languages.languagePanel = Obj("LanguagePanel", canvas, false);
        // Each language button passes the name of the file to load.
        Btn("English", languages.languagePanel.transform, () => languages.loadLocalizedText("en.json"), "English");
        Btn("Spanish", languages.languagePanel.transform, () => languages.loadLocalizedText("es.json"), "Español");
        Btn("Close", languages.languagePanel.transform, languages.cancle, "Close");
        // Only the main screen and the login panel are searched. A direct child named txt_* is
        // added, as is the first child of a button whose label starts with txt_. For example,
        // Offline adds txt_offline, txt_title is added directly, and DefaultAvatar has no children
        // and is skipped.
        foreach (Transform panel in new[] { screen.transform, main.loginScreenPanel.transform })
            foreach (Transform child in panel)
                if (child.name.StartsWith("txt_")) languages.localizedTextList.Add(child.GetComponent<Text>());
                else if (child.childCount > 0 && child.GetChild(0).name.StartsWith("txt_")) languages.localizedTextList.Add(child.GetChild(0).GetComponent<Text>());

        // The dialog starts hidden. Its "Note" label is found again by name in Wire.
        GameObject update = updateDialog = Obj("UpdateDialog", canvas, false);
        Label("Note", update.transform, string.Empty);
        // FirebaseManager.instance is read when the button is clicked, not when it is built.
        Btn("Update", update.transform, () => FirebaseManager.instance.UpdateApp(), "Update");
        Btn("Close", update.transform, () => FirebaseManager.instance.ClosePanel(), "Close");

        // The toast is active, with an image and an empty text.
        main.showOnlineMessageBox = Obj("OnlineToast", canvas);
        Add<Image>(main.showOnlineMessageBox);
        Label("Text", main.showOnlineMessageBox.transform, string.Empty);

        // Both audio sources sit on the same object. Only the field they are assigned to tells
        // them apart.
        main.backGroundAudio = Add<AudioSource>(main.gameObject);
        main.coinCollectionSound = Add<AudioSource>(main.gameObject);
        main.onlineButtonColor = new Color(0.5f, 0.5f, 0.5f);
        ui.winnerAudio = Add<AudioSource>(ui.gameObject);
        ui.buttonColor = new Color(0.3f, 0.8f, 0.3f);
        online.btnColor = new Color(0.3f, 0.8f, 0.3f);
        // The online game and the table share one grey card colour.
        online.colorCard = table.colorCard = new Color(0.6f, 0.6f, 0.6f);
    }

    /// <summary>FirebaseManager lives on across scene loads, so each load points it at this scene's update dialog.</summary>
    static void Wire()
    {
        // Wire uses the dialog from the latest Build. transform.Find("Note") searches only the
        // dialog's direct children.
        FirebaseManager.instance.panelUpdateDialog = updateDialog;
        FirebaseManager.instance.text_updateNote = updateDialog.transform.Find("Note").GetComponent<Text>();
    }

    static void BuildTable(CallBreakManager table)
    {
        table.totalCards = Obj("DeckPile", table.transform);
        // Deck and BackCards are root objects, not children of the table.
        Transform deck = Obj("Deck", null).transform;
        Transform backs = Obj("BackCards", null).transform;
        // Suits go in the order club, heart, spade, diamond, with ranks ascending inside each
        // suit. A card's place in cardDeck is suit × 13 + r, so index 28 is r = 2 in spades, the
        // card "4S".
        foreach (CardType suit in new[] { CardType.Club, CardType.Heart, CardType.Spade, CardType.Diamond })
            for (int r = 0; r < Ranks.Length; r++)
            {
                // A card's name is its rank plus its suit's first letter, such as "10H" or "QC".
                // MultiPlayerManager.OnRejoin finds cards by this name when the server sends
                // card_key. Cards start hidden.
                GameObject card = Obj(Ranks[r] + suit.ToString()[0], deck, false);
                Add<SpriteRenderer>(card);
                // A card's collider starts off, so the card takes no click.
                // MultiPlayerManager.OnTurn turns on the colliders of the cards in hand when it is
                // this player's turn to throw.
                Add<BoxCollider2D>(card).enabled = false;
                CardBehaviour behaviour = Add<CardBehaviour>(card);
                behaviour.currentCardType = suit;
                // Spades rank above every other card: 15 to 27 against 2 to 14.
                behaviour.currentCardValue = r + 2 + (suit == CardType.Spade ? 13 : 0);
                table.cardDeck.Add(card);
                // Both lists hold the same card objects.
                table.cardDeckMajorCopy.Add(card);
                // The count is read before the back is added, so the backs are named Back0 to
                // Back51, one per card.
                Add<SpriteRenderer>(Obj("Back" + table.backCards.Count, backs, false));
                // The last child of the holder is the back just created.
                table.backCards.Add(backs.GetChild(backs.childCount - 1).gameObject);
            }
        for (int i = 0; i < 4; i++)
        {
            GameObject spot = Obj("PosRef" + i, table.transform);
            spot.transform.position = seats[i];
            table.posRef.Add(spot.transform);
        }
        table.delingDeckAudio = Add<AudioSource>(table.gameObject);
        table.showCardsAudio = Add<AudioSource>(table.gameObject);
        table.dealingCard = Add<AudioSource>(table.gameObject);
        table.bidAudio = Add<AudioSource>(table.gameObject);
        table.fingerClickAudio = Add<AudioSource>(table.gameObject);
    }

    static GameObject BuildSeat(int index, MainScreenScripts main)
    {
        GameObject seat = Obj("Player_" + index, null);
        PlayerBehaviour player = Add<PlayerBehaviour>(seat);
        // The profile panel is the seat's child 0, and TurnGlow is child 1. The panel's children
        // are Frame (0) and Canvas (1).
        GameObject profile = Obj("Profile_Pannel", seat.transform);
        profile.transform.position = seats[index];
        Add<Image>(Obj("Frame", profile.transform));
        // In the canvas, children are added in this order: SeatName 0, the profile button 1, Timer
        // 2, Name 3, BidText 4, ShowEmojis 5, ShowMessages 6. MultiPlayerManager.OnTurn reaches
        // Timer/Fill through GetChild(0).GetChild(1).GetChild(2).GetChild(0), so adding a child
        // before Timer moves its target.
        Transform canvas = Obj("Canvas", profile.transform).transform;
        Add<SpriteRenderer>(Obj("TurnGlow", seat.transform));

        Label("SeatName", canvas, index == 0 ? "You" : string.Empty);
        // The lambda captures this call's index, so each seat's button passes its own seat number.
        player.profileButton = Btn("Image", canvas, () => main.roomPlayerProfile(index));
        // The picture is the button's child 0. BidLabel follows as child 1 and starts hidden.
        Add<RawImage>(Obj("RawImage", player.profileButton.transform)).texture = new Texture2D(128, 128);
        Label("BidLabel", player.profileButton.transform, string.Empty, false);
        // The fill starts empty. It is the object OnTurn activates for the seat whose turn it is.
        Add<Image>(Obj("Fill", Obj("Timer", canvas).transform)).fillAmount = 0;
        // Seat 0's name starts blank, and seats 1 to 3 read "BOT 1" to "BOT 3".
        player.playerName = Label("Name", canvas, index == 0 ? string.Empty : "BOT " + index);
        player.playerBidText = Label("BidText", canvas, string.Empty);
        Add<Image>(Obj("Image", Obj("ShowEmojis", canvas, false).transform));
        Label("Text", Obj("ShowMessages", canvas, false).transform, string.Empty);
        return seat;
    }
}
