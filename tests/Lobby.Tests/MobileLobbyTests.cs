/*
 * Drives the mobile lobby end to end against the game server from LobbyTest, through the scene the
 * start builds. Tests check screens, labels, sounds and the requests the server saw. The
 * constructor hooks OnRequest so that every request line lands in _requests, and Requests counts
 * the lines for one API function by prefix. The flows cover sign-in, screen navigation, escape and
 * exit, a restored game, message polling, category buttons and notifications. The second group
 * pins down stack rules, sign-in retries, profile polling, bonus replies and message-record
 * parsing, often by calling a script's private reply handler directly through Reply.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Mobile lobby, through the scene the start builds.</summary>
public class MobileLobbyTests : LobbyTest
{
    /// <summary>
    /// The server's request hook fills this queue; Requests and the total-count checks read it. A
    /// concurrent queue lets the writer and the readers run on different threads.
    /// </summary>
    private readonly ConcurrentQueue<string> _requests = new ConcurrentQueue<string>();

    public MobileLobbyTests()
    {
        Server.OnRequest = line => _requests.Enqueue(line);
        // static readonly records of the stand-ins outlive LobbyTest's reset
        FB.Reset();
        // ResetStatics skips init-only fields, so these collections would otherwise carry calls
        // over from earlier tests.
        GoogleMobileAd.Calls.Clear();
        AndroidMessage.Shown.Clear();
    }

    /// <summary>
    /// Both properties read the current runtime instance, so each test sees the screens of its own
    /// lobby.
    /// </summary>
    private static UIScreenManager Mgr { get { return UIScreenManager.runtime; } }
    private static UIScreenMain Main { get { return UIScreenMain.runtime; } }

    /// <summary>Requests the server answered, e.g. "user/auth".</summary>
    private int Requests(string apiFunc)
    {
        // A trailing space follows the function name in the match, so "user/auth" does not also
        // count a longer name that starts the same way.
        return _requests.Count(r => r.StartsWith(apiFunc + " "));
    }

    private Host Lobby(string hash = "test1")
    {
        // Five seconds let the sign-in, profile and bonus replies arrive before a test reads the
        // lobby.
        Host h = Start("mobile", hash);
        h.Execute("wait 5");
        return h;
    }

    private static int Played(string clip)
    {
        // Counts every play of the named clip over the source's whole record, so tests compare
        // counts before and after an action. Null entries are skipped.
        return SoundManager.Instance.source.Played.Count(c => c != null && c.name == clip);
    }

    private static string[] Stack()
    {
        // Screen names in stack order, oldest first; the current screen is not in the list.
        return Mgr.screensStack.Select(s => s.screenName).ToArray();
    }

    private static int Marks()
    {
        // Counts the bonus days whose "mark" child is active; day 2 shows 2 marks.
        return Main.BonusPage.days.Count(d => d.transform.FindChild("mark").gameObject.activeSelf);
    }

    /// <summary>A private NetworkManager callback of a script, called as the reply would call it.</summary>
    private static void Reply(object script, string handler, string text)
    {
        // Invokes a non-public instance handler with null as its first argument and an
        // AnswerWebParams holding the reply text, the shape a network reply passes.
        script.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(script, new object[] { null, new AnswerWebParams { text = text } });
    }

    private static Texture AvaOf(MessagesTableItem row)
    {
        // The avatar texture of a message row, read from its avatar/Texture child.
        return row.transform.FindChild("avatar").FindChild("Texture").GetComponent<UITexture>().mainTexture;
    }

    // ------------------------------------------------------------------ flows

    [Fact]
    public void StartUp_SignsInAndShowsTheSession()
    {
        // Setting pro days before start-up makes the first profile read show the PRO label.
        User(1).ProDays = 30;
        Host h = Lobby();

        GameObject mm = GameObject.FindGameObjectWithTag("MainManager");
        Assert.Equal("MainManager", mm.name);
        Assert.Same(mm.GetComponent<MainManager>(), Mgr._mManager);
        // Expects name, gold, energy, PRO and an online count equal to the server's number of
        // online users.
        Assert.Equal(new[] { "Anna", "1500", "3000", "PRO", Server.State.Users.Count(u => u.Online).ToString() },
            new[] { Main.lbl_playerName.text, Main.lbl_playerGold.text, Main.lbl_playerEnergy.text, Main.lbl_playerName_Pro.text, Main.txtNumGamers.text });
        Assert.Equal("ava_canvas", Main.AvaBorder.spriteName);
        Assert.Equal(4, Main._ava.mainTexture.width); // the server's picture, not the scene's 2x2 blank
        Assert.Equal(Server.State.PlayersOfType(9).ToString(), h.Find("UIRoot/Main/Roulette/Grid/FoolClassic/players").GetComponent<UILabel>().text);
        Assert.Same(Main.BonusPage, Mgr.currentScreen); // Anna's bonus: day 2
        Assert.Equal(2, Marks());
        // The admin check runs once during start-up.
        Assert.Equal(1, Requests("user/is_admin"));
        // Facebook gets Init and then ActivateApp, in that order.
        Assert.Equal(new[] { "Init", "ActivateApp" }, FB.Calls);
        Assert.Contains("Init()", GoogleMobileAd.Calls);
        Assert.Empty(Errors());
    }

    [Fact]
    public void Screens_ShowBackOrientationAndHighlight()
    {
        Host h = Lobby();
        h.Execute("call UIRoot ShowMainPage");
        h.Execute("click UIRoot/CommonScreen/BottomPanel/btnChat");
        // The selected bottom button gets the "_selected" sprite, and the one it replaces goes
        // back to its plain sprite.
        Assert.Equal("btn_chat_selected", Mgr.bottom_chat_btn_bg.spriteName);
        h.Execute("click UIRoot/CommonScreen/BottomPanel/btnProfile");
        Assert.Equal(new[] { "btn_chat", "btn_profile_selected" }, new[] { Mgr.bottom_chat_btn_bg.spriteName, Mgr.bottom_profile_btn_bg.spriteName });
        h.Execute("call UIRoot Show GameInfo");
        // With GameInfo current, the stack holds the three screens under it.
        Assert.Equal(new[] { "Main", "Chat", "Profile" }, Stack());
        // GameInfo sets the root's manual height to 640 and hides the common screen; going back
        // restores 1136 and the common screen.
        Assert.Equal(640, Mgr.root.manualHeight);
        Assert.False(Mgr.CommonScreen.activeSelf);
        h.Execute("call UIRoot Show Nowhere");
        // The unknown screen logs exactly one error, which is why the test ends with Assert.Single
        // rather than Empty.
        Assert.Equal(new[] { "ERROR: Can't find screen 'Nowhere'" }, Errors());

        h.Execute("call UIRoot Back");
        h.Execute("call UIRoot Back"); // within the 0.3 s lock: ignored
        Assert.Equal("Profile", Mgr.currentScreen.screenName);
        Assert.Equal(1136, Mgr.root.manualHeight);
        Assert.True(Mgr.CommonScreen.activeSelf);
        h.Execute("wait 0.5");
        Assert.False(UIScreenGameInfo.runtime.gameObject.activeSelf); // deactivated once its hide tween ended
        h.Execute("click UIRoot/CommonScreen/btnBack");
        Assert.Equal("Chat", Mgr.currentScreen.screenName);
        h.Execute("wait 0.5");
        // HideAll empties the stack and turns Chat off at once, with no tween wait.
        h.Execute("call UIRoot HideAll");
        Assert.Empty(Stack());
        Assert.False(UIScreenChat.runtime.gameObject.activeSelf);

        int calls = 0;
        // Wait1Sec runs the callback once after the delay.
        Mgr.Wait1Sec(() => calls++, 1f);
        Mgr.Wait1Sec(() => calls += 10, 1f); // one pending call at a time: dropped
        h.Execute("wait 1.1");
        // Once the first callback has fired, a new one is accepted, so the count is 1 + 1 = 2.
        Mgr.Wait1Sec(() => calls++, 0.5f);
        h.Execute("wait 0.6");
        Assert.Equal(2, calls);
        Assert.Single(Errors());
    }

    [Fact]
    public void EscapeQuitAndAccountExit()
    {
        Host h = Lobby();
        h.Execute("call UIRoot ShowMainPage");
        h.Execute("key Escape"); // nothing to go back to: the exit panel, without the game line
        Assert.True(Mgr.panelExit.activeSelf);
        Assert.False(h.Find("UIRoot/panelExit/modalNoEnergy/txtGame").activeSelf);
        h.Execute("click UIRoot/panelExit/modalNoEnergy/btnNo");
        h.Execute("click UIRoot/CommonScreen/BottomPanel/btnChat");
        h.Execute("key Escape"); // a screen to go back to: Back
        Assert.False(Mgr.panelExit.activeSelf);
        Assert.Same(Main, Mgr.currentScreen);

        // The settings button plays one click sound and opens the exit panel.
        int clicks = Played("click_on");
        h.Execute("click UIRoot/CommonScreen/BottomPanel/btnSettings");
        Assert.True(Mgr.panelExit.activeSelf);
        Assert.Equal(clicks + 1, Played("click_on"));
        h.Execute("click UIRoot/panelExit/modalNoEnergy/btnYes");
        // Yes asks the engine to quit, yet the user stays online until the host quits. The quit
        // sends user/glid_exit and marks the user offline.
        Assert.True(EngineHost.QuitRequested);
        Assert.True(User(1).Online);
        h.Execute("quit");
        Assert.Equal(1, Requests("user/glid_exit"));
        Assert.False(User(1).Online);
        Assert.Empty(Errors());
    }

    [Fact]
    public void UnfinishedGameIsRestoredAndQuitThroughItsGui()
    {
        Host h = Lobby("test3"); // Vera is in game 501 (chess)
        BaseGame game = Mgr._mManager._baseGame;
        Assert.Equal("Game_Chess(Clone)", game.gameObject.name);
        Assert.Equal(GlobalData.GAME_TYPE.Chess, game._gameType);
        Assert.Equal(BaseGame.ENTER_STATUS.Restore, game._enterStatus);
        // The enter data starts with the game id 501.
        Assert.StartsWith("501;1;", game._enterData);
        // While a game runs, the main screen and the common screen stay hidden.
        Assert.False(Main.gameObject.activeSelf);
        Assert.False(Mgr.CommonScreen.activeSelf);

        h.Execute("key Escape");
        // With a game running, the exit panel shows its game line.
        Assert.True(h.Find("UIRoot/panelExit/modalNoEnergy/txtGame").activeSelf);
        h.Execute("click UIRoot/panelExit/modalNoEnergy/btnYes"); // Quit: the game GUI's GameExit
        h.Execute("wait 0.1");
        // The app does not quit. The server marks game 501 finished, and the game object and the
        // GUI-tagged object go. The main screen returns with the common screen.
        Assert.False(EngineHost.QuitRequested);
        Assert.True(Server.State.Games.First(g => g.Id == 501).Finished);
        Assert.Null(Mgr._mManager._baseGame);
        Assert.Null(GameObject.FindGameObjectWithTag("GUI"));
        Assert.Same(Main, Mgr.currentScreen);
        Assert.True(Mgr.CommonScreen.activeSelf);
        Assert.Empty(Errors());
    }

    [Fact]
    public void PrivateMessages_RowsCounterAndPolling()
    {
        Host h = Lobby();
        // Another ten seconds let the message polls fill the rows.
        h.Execute("wait 10");
        var rows = UIScreenMessages.runtime.messagesItems;
        Assert.Equal(new[] { "Dasha", "Boris", "Vera" }, rows.Select(r => r.userName));
        Assert.Equal(new[] { "I am at table 101", "2024-05-02 10:25" }, new[] { rows[1].message, rows[1].time });
        // Unread counts per row; only rows with a non-zero count show the badge.
        Assert.Equal(new[] { 1, 2, 0 }, rows.Select(r => r.msgCount));
        Assert.Equal(new[] { true, true, false }, rows.Select(r => r.transform.FindChild("msgCount").gameObject.activeSelf));
        // The row's avatar is the same texture object the manager caches for that user.
        Assert.Same(Mgr._mManager.GetAva(2), AvaOf(rows[1]));
        Assert.NotNull(AvaOf(rows[1]));
        // The notifier shows the total unread, 1 + 2 = 3, and one new-message sound played.
        Assert.Equal("3", Mgr._Messager._numNotif.text);
        Assert.True(Mgr._Messager._icoNotif.activeSelf);
        Assert.Equal(1, Played("new_message"));

        // A new message added on the server shows up on a later poll as a third row with count 1.
        // Both counters then read 4, and a second sound plays.
        lock (Server.State) Server.State.AddMessage(3, 1, "Rematch tonight?");
        h.Execute("wait 10");
        Assert.Equal(3, rows.Count);
        Assert.Equal(new object[] { "Rematch tonight?", 1, true }, new object[] { rows[2].message, rows[2].msgCount, rows[2].transform.FindChild("msgCount").gameObject.activeSelf });
        Assert.Equal(new[] { "4", "4" }, new[] { Mgr._Messager._numNotif.text, UIScreenMessages.runtime.lbl_messagesCount.text });
        Assert.Equal(2, Played("new_message"));

        // CheckMsgs(false) stops polling, so 25 s pass with no message request.
        Mgr._Messager.CheckMsgs(false);
        int polls = Requests("message/get_list") + Requests("user/message_count");
        h.Execute("wait 25");
        Assert.Equal(polls, Requests("message/get_list") + Requests("user/message_count"));
        // CheckMsgs(true) restarts polling, and requests resume within 4 s.
        Mgr._Messager.CheckMsgs(true);
        h.Execute("wait 4");
        Assert.True(Requests("message/get_list") + Requests("user/message_count") > polls);
        Mgr._Messager.CheckMsgs(true);                       // while they run: replaced, not doubled
        polls = Requests("message/get_list") + Requests("user/message_count");
        h.Execute("wait 20");
        // Exactly 4 requests of the two kinds arrive in 20 s, the count of a single polling loop.
        Assert.Equal(4, Requests("message/get_list") + Requests("user/message_count") - polls);
        Assert.Empty(Errors());
    }

    [Fact]
    public void CategoryButtonsSwitchTheRoulette()
    {
        Host h = Lobby();
        h.Execute("call UIRoot ShowMainPage");
        GameRow_TypeButton card = Main.typeButtons[0], table = Main.typeButtons[1];
        Assert.Equal(new[] { "9 игр", "11 игр" }, new[] { card.lbl_gamesCount.text, table.lbl_gamesCount.text });
        // Alphas of the highlight, the normal icon and the selected icon, in that order.
        Func<GameRow_TypeButton, float[]> alphas = b => new[] { b.sprite_highlight.alpha, b.sprite_ico_normal.alpha, b.sprite_ico_selected.alpha };
        Func<string, bool> row = name => h.Find("UIRoot/Main/Roulette/Grid/" + name).activeSelf;
        Assert.True(row("FoolClassic") && !row("Chess"));

        h.Execute("click UIRoot/Main/GameTypes/GameRow_TypeButton_Table");
        h.Execute("wait 0.2");
        // Mid-way through the fade the highlight is partly visible.
        Assert.InRange(table.sprite_highlight.alpha, 0.1f, 0.9f); // fading
        h.Execute("wait 0.4");
        // A selected button reads (1, 0, 1) and an unselected one (0, 1, 0); the table rows
        // replace the card rows.
        Assert.Equal(new[] { 1f, 0f, 1f }, alphas(table));
        Assert.Equal(new[] { 0f, 1f, 0f }, alphas(card));
        Assert.True(row("Chess") && row("Domino") && !row("FoolClassic"));

        // A card row switched on by hand stays on after a second click on the selected table
        // button, so the main screen was not told again.
        h.Find("UIRoot/Main/Roulette/Grid/FoolClassic").SetActive(true);
        h.Execute("click UIRoot/Main/GameTypes/GameRow_TypeButton_Table"); // already selected: main screen not told again
        Assert.True(row("FoolClassic"));
        h.Execute("click UIRoot/Main/GameTypes/GameRow_TypeButton_Card");
        h.Execute("wait 0.6");
        Assert.Equal(new[] { 1f, 0f, 1f }, alphas(card));
        Assert.True(row("FoolClassic") && !row("Chess"));
        Assert.Empty(Errors());
    }

    [Fact]
    public void NotificationsAndAndroidId()
    {
        Host h = Lobby();
        // The notification manager records each call with its arguments.
        var calls = SA_Singleton<AndroidNotificationManager>.Instance.Calls;
        // Execute returns a reply starting with "called" once the method ran.
        Assert.StartsWith("called", h.Execute("call UIRoot LocalNotification Bonus Come_back 3600"));
        Assert.StartsWith("called", h.Execute("call UIRoot ToastNotification Hello 2"));
        // The last two recorded calls, in order, carry the arguments passed.
        Assert.Equal(new[] { "ScheduleLocalNotification(Bonus, Come_back, 3600)", "ShowToastNotification(Hello, 2)" }, calls.Skip(calls.Count - 2));
        h.Execute("call UIRoot GetAndroidId");
        h.Execute("call UIRoot GetAndroidId"); // the handler left after the first id: one message per call
        // Each GetAndroidId shows one message with the device id after "Android Id Loaded: |".
        Assert.Equal(Enumerable.Repeat("Android Id Loaded: |" + AndroidNativeUtility.DeviceAndroidId, 2), AndroidMessage.Shown);
        Assert.Empty(Errors());
    }

    // ------------------------------------------------------------------ rules and error paths

    [Fact]
    public void ShowHide_StackRule_HideTweenAndGameField()
    {
        Host h = Lobby();
        h.Execute("call UIRoot ShowMainPage");
        Mgr.Show("Chat");
        Mgr.Show("Profile");
        Mgr.Show("Messages");
        // Messages is current, so the stack lists the three screens under it.
        Assert.Equal(new[] { "Main", "Chat", "Profile" }, Stack());
        Mgr.Show("Profile"); // the top entry: going back pops it
        Assert.Equal(new[] { "Main", "Chat" }, Stack());
        Mgr.Show("Profile"); // already current: the stack stays
        Assert.Equal(new[] { "Main", "Chat" }, Stack());
        h.Execute("wait 0.1");
        Mgr.Show("Messages"); // shown again while its hide tween still runs: it stays on
        h.Execute("wait 0.5");
        Assert.True(UIScreenMessages.runtime.gameObject.activeSelf);
        // Profile, hidden when popped, is off once its tween has ended.
        Assert.False(UIScreenProfile.runtime.gameObject.activeSelf);

        // Renaming the private chat screen to "GameField" lets the test exercise that name's
        // special handling.
        UIScreenPrivateChat.runtime.screenName = "GameField";
        GameObject gameRoot = new GameObject("GameRoot");
        gameRoot.SetActive(false);
        // The game root starts inactive; Back with a GameField in the stack turns it on.
        Mgr.SetGameRoot(gameRoot);
        Mgr.Show("GameField");
        Mgr.Hide("GameField", true); // never hidden through the manager
        Assert.True(UIScreenPrivateChat.runtime.gameObject.activeSelf);
        Mgr.Show("Chat");
        h.Execute("call UIRoot Back"); // a GameField in the stack: everything else goes
        Assert.Empty(Stack());
        Assert.True(gameRoot.activeSelf);
        Assert.True(UIScreenPrivateChat.runtime.gameObject.activeSelf);
        h.Execute("wait 0.5");
        // After their hide tweens, every other screen is off.
        Assert.False(Main.gameObject.activeSelf || UIScreenChat.runtime.gameObject.activeSelf || UIScreenMessages.runtime.gameObject.activeSelf);
        Assert.Empty(Errors());
    }

    [Theory]
    [InlineData("test1", false)]
    [InlineData("test3", true)] // Vera's restored game runs
    public void Back_ToAnEmptyStack_ReshowsMainOnlyWithoutAGame(string hash, bool gameOn)
    {
        // Runs once without and once with a restored game.
        Host h = Lobby(hash);
        Assert.Equal(new[] { "Main" }, Stack()); // under the bonus page
        // The first Back closes the bonus page. The second Back, on an empty stack, shows Main
        // only when no game runs.
        h.Execute("call UIRoot Back");
        h.Execute("wait 0.5");
        h.Execute("call UIRoot Back");
        h.Execute("wait 0.5");
        Assert.Equal(!gameOn, Main.gameObject.activeSelf);
        Assert.Equal(gameOn, Mgr._mManager._baseGame != null);
        Assert.False(Main.BonusPage.gameObject.activeSelf);
        Assert.Empty(Errors());
    }

    [Fact]
    public void Authorization_WrongHashRetriesAndStaysOffline()
    {
        Host h = Start("mobile", "late");
        h.Execute("wait 3");
        // The unknown hash fails sign-in, and auth is retried more than ten times within 3 s.
        Assert.True(Requests("user/auth") > 10);
        Assert.False(GlobalData.isOnLine);
        Assert.Equal("", Main.lbl_playerName.text);
        Assert.Empty(GoogleMobileAd.Calls); // Google services wait for the player to be online
        h.Execute("key Escape"); // not signed in: only the exit panel
        Assert.True(Mgr.panelExit.activeSelf);

        // Once the seeded user carries that hash, a later retry signs in, and Google ads
        // initialise exactly once.
        lock (Server.State) User(1).Hash = "late";
        h.Execute("wait 3");
        Assert.True(GlobalData.isOnLine);
        Assert.Equal("Anna", Main.lbl_playerName.text);
        Assert.Equal(1, GoogleMobileAd.Calls.Count(c => c == "Init()"));
        Assert.Empty(Errors());
    }

    [Fact]
    public void ProfilePoll_ProFlipBonusOnceAndOfflineReply()
    {
        Host h = Lobby();
        // Without pro days the PRO label is empty and the avatar border is "user_add".
        Assert.Equal(new[] { "", "user_add" }, new[] { Main.lbl_playerName_Pro.text, Main.AvaBorder.spriteName });
        lock (Server.State) { User(1).ProDays = 7; User(1).Gold = 1700; }
        // A profile poll within ten seconds picks up the new pro days and gold.
        h.Execute("wait 10");
        Assert.Equal(new[] { "PRO", "ava_canvas", "1700" }, new[] { Main.lbl_playerName_Pro.text, Main.AvaBorder.spriteName, Main.lbl_playerGold.text });
        // Negative pro days switch the label and the border back.
        lock (Server.State) User(1).ProDays = -1;
        h.Execute("wait 10");
        Assert.Equal(new[] { "", "user_add" }, new[] { Main.lbl_playerName_Pro.text, Main.AvaBorder.spriteName });
        // Repeated polls ask for the bonus only once.
        Assert.Equal(1, Requests("user/bonus")); // once per account

        lock (Server.State) { User(1).Hash = "expired"; User(1).Gold = 5; }
        h.Execute("wait 10"); // the poll's one-field reply: offline, labels kept
        // With the hash changed the poll reply sets offline, and the labels keep their last
        // values.
        Assert.False(GlobalData.isOnLine);
        Assert.Equal("1700", Main.lbl_playerGold.text);
        Assert.Empty(Errors());
    }

    [Theory]
    [InlineData("test2", 2, false, 0, true)]  // Boris: no day: the super bonus
    [InlineData("test2", 2, true, 0, false)]  // an admin gets no super bonus
    public void BonusReply_DayPageOrSuperBonus(string hash, int id, bool admin, int marks, bool super)
    {
        // The admin flag is set before start-up, so the first bonus reply already sees it.
        User(id).Admin = admin;
        Lobby(hash);
        Assert.Equal(marks, Marks());
        Assert.Equal(super, Main.BonusPage.superBonusPanel.activeSelf);
        // The bonus page counts as open when it shows day marks or the super bonus.
        Assert.Equal(marks > 0 || super, Main.BonusPage.IsOpen());
        // The bonus sound plays only for a day page.
        Assert.Equal(marks > 0 ? 1 : 0, Played("get_bonus"));
        Assert.Empty(Errors());
    }

    [Fact]
    public void MessageRecords_BadRecordStopsBatch_NewerRewrites_OlderNot()
    {
        Host h = Lobby("test4"); // Gleb has no letters
        Messager m = Mgr._Messager;
        var rows = UIScreenMessages.runtime.messagesItems;
        // Records are split by ";" and fields by "<!>". The second record is malformed, and the
        // batch stops there, so the third record is dropped too, although it is well formed.
        Reply(m, "RecieveNewLetters", "10<!>2<!>Boris<!>/ava/2.png<!>d10<!>first<!>0<!>2;bad<!>5<!>Dasha<!>/ava/5.png<!>d<!>lost;11<!>1<!>Anna<!>/ava/1.png<!>d<!>lost");
        h.Execute("wait 0.1");
        Assert.Equal(new[] { "Boris" }, rows.Select(r => r.userName));
        Assert.Equal(2, rows[0].msgCount);
        // The avatar of the new row is downloaded and stored in the manager's cache.
        Assert.Same(Mgr._mManager.GetAva(2), AvaOf(rows[0])); // downloaded and cached

        Reply(m, "RecieveNewLetters", "9<!>2<!>Boris<!>/ava/2.png<!>d9<!>older");
        // A record with an older id does not rewrite the row.
        Assert.Equal(new[] { "first", "d10" }, new[] { rows[0].message, rows[0].time });
        Reply(m, "RecieveNewLetters", "12<!>2<!>Boris<!>/ava/2.png<!>d12<!>newer<!>1<!>0");
        // A newer id rewrites text and time, and a count of 0 hides the badge.
        Assert.Equal(new[] { "newer", "d12" }, new[] { rows[0].message, rows[0].time });
        Assert.False(rows[0].transform.FindChild("msgCount").gameObject.activeSelf);
        Reply(m, "RecieveNewLetters", "ok"); // two characters: nothing new
        Assert.Single(rows);

        Texture2D cached = new Texture2D(8, 8);
        // An avatar already cached for that user is used as it is, with no download.
        Mgr._mManager.AddAvaItem(5, "/ava/5.png", "Dasha", cached);
        Reply(m, "RecieveNewLetters", "13<!>5<!>Dasha<!>/ava/5.png<!>d13<!>hi");
        Assert.Equal(new[] { "Boris", "Dasha" }, rows.Select(r => r.userName));
        Assert.Same(cached, AvaOf(rows[1]));
        // A record with no count field gives the row count 0.
        Assert.Equal(0, rows[1].msgCount);
        Assert.Empty(Errors());
    }

    [Fact]
    public void NotificationCounter_SoundOncePerChange_ZeroHidesIcon()
    {
        Lobby("test4"); // Gleb: "0" unread, the icon stays hidden
        Messager m = Mgr._Messager;
        Assert.False(m._icoNotif.activeSelf);
        Reply(m, "RecieveNewNotification", "2");
        Reply(m, "RecieveNewNotification", "2");
        // Two identical counts play the sound once, and both counters read 2.
        Assert.Equal(new object[] { "2", true, 1, "2" }, new object[] { m._numNotif.text, m._icoNotif.activeSelf, Played("new_message"), UIScreenMessages.runtime.lbl_messagesCount.text });
        Reply(m, "RecieveNewNotification", "5");
        // A changed count plays the sound again.
        Assert.Equal(2, Played("new_message"));
        Reply(m, "RecieveNewNotification", "0");
        // Zero hides the icon and the messages-count label and plays no sound.
        Assert.Equal(new object[] { "0", false, 2, false }, new object[] { m._numNotif.text, m._icoNotif.activeSelf, Played("new_message"), UIScreenMessages.runtime.lbl_messagesCount.gameObject.activeSelf });
        Assert.Empty(Errors());
    }

    [Fact]
    public void ClearAccount_StopsPolls_AndANewHashBringsTheNewPlayer()
    {
        Host h = Lobby();
        // After ClearAccount and StartNewAccount, Main shows without bonus marks, and no request
        // reaches the server for 30 s.
        h.Execute("call UIRoot ClearAccount");
        h.Execute("call UIRoot StartNewAccount");
        Assert.Same(Main, Mgr.currentScreen);
        Assert.Equal(0, Marks());
        int requests = _requests.Count;
        h.Execute("wait 30");
        Assert.Equal(requests, _requests.Count);

        // The argument holds the hash and the server URL separated by ";"; the other account then
        // signs in.
        h.Execute("call UIRoot set_hash test2;" + Server.Url);
        h.Execute("wait 5");
        Assert.Equal(new[] { "Boris", "800" }, new[] { Main.lbl_playerName.text, Main.lbl_playerGold.text });
        Assert.True(Main.BonusPage.superBonusPanel.activeSelf); // the bonus is checked again
        Assert.Empty(Errors());
    }
}
