/*
 * Drives a mobile app's screen navigation and background session work from one persistent
 * component. On Awake it registers itself as the static runtime instance, finds or creates the
 * main manager and store objects, and starts platform-service and Facebook initialisation. Show
 * and Hide swap the current screen with tweens and keep a history stack of earlier screens, which
 * Back and the Android escape key walk back through; every screen change also sets the
 * orientation. Once a hash string is set, RunInfos starts coroutines that authorise the user and
 * keep polling the profile, the online count and per-game player counts. These stop when
 * ClearAccount clears _bLooping and stops all coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class UIScreenManager : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Awake; an instance that wakes later replaces it.
    /// </summary>
    public static UIScreenManager runtime = null;

    public List<GameObject> PrebabGames;
    public UIRoot root = null;
    public List<UIScreen> screens = new List<UIScreen>();
    public UIScreen currentScreen = null;
    public GameObject CommonScreen;
    /// <summary>
    /// Screens that were current before the one now shown. Show pushes the outgoing screen, or pops
    /// the top entry when that entry is the screen being shown; Back re-shows the top entry.
    /// </summary>
    public List<UIScreen> screensStack = new List<UIScreen>();

    public UISprite bottom_chat_btn_bg = null;
    public UISprite bottom_profile_btn_bg = null;
    public UISprite bottom_settings_button_bg = null;

    public GameObject mainManagerPrefab;
    public MainManager _mManager;
    public Messager _Messager;
    public GameObject GooglePlayMarketPrefab = null;
    public GooglePlayMarket _GooglePlayMarket = null;

    public GameObject panelExit = null;

    /// <summary>
    /// Cleared while a Back transition runs, so presses within the next 0.3 seconds are ignored;
    /// Backing sets it again.
    /// </summary>
    private bool _back = true;
    private GameObject _gameRoot = null;
    /// <summary>
    /// Loop condition shared by the polling coroutines; RunInfos sets it true and ClearAccount sets
    /// it false.
    /// </summary>
    private bool _bLooping = true;
    /// <summary>
    /// Makes CheckBonus run only once per session, on the first successful profile read;
    /// ClearAccount resets it.
    /// </summary>
    private bool _isBonusChecking = false;
    /// <summary>
    /// Lets Wait1Sec have only one delayed callback pending at a time.
    /// </summary>
    private bool _waitingClick = false;

    public delegate void BackDelegate();

    void Awake()
    {
        runtime = this;
        // Keeps this component's object across scene loads.
        DontDestroyOnLoad(this);
        GlobalData.IsMobile = true;

        CommonScreen.SetActive(false);
        // Every registered screen is activated here. Start then calls StartNewAccount, which shows
        // the first screen immediately and hides the rest.
        screens.ForEach(a => a.gameObject.SetActive(true));

        // Reuses a scene object tagged MainManager when one exists; FindGameObjectWithTag returns
        // null when nothing is found, so the prefab is instantiated only then.
        GameObject objMainManager = GameObject.FindGameObjectWithTag("MainManager") ?? (GameObject)Instantiate(mainManagerPrefab);
        objMainManager.name = "MainManager";
        _mManager = objMainManager.GetComponent<MainManager>();
        _mManager._page = GlobalData.PAGES.MainMenu;

        GameObject objGooglePlayMarket = GameObject.FindGameObjectWithTag("GooglePlayMarket") ?? (GameObject)Instantiate(GooglePlayMarketPrefab);
        _GooglePlayMarket = objGooglePlayMarket.GetComponent<GooglePlayMarket>();

        // Service setup waits in that coroutine until GlobalData.isOnLine becomes true.
        StartCoroutine(TryingInitGoogleServices());

        if (!FB.IsInitialized)
        {
            // Together with InitFbCallback and TryingReInitFaceBook this retries every 5 seconds
            // until FB reports it is initialised.
            FB.Init(InitFbCallback, OnHideUnity);
        }
    }

    /// <summary>
    /// Expects "hash" or "hash;url". For example, "abc;srv/api.php" sets the hash to abc, URL to
    /// srv/api.php and URL2 to srv, then starts RunInfos. Null or empty input does nothing.
    /// </summary>
    private void set_hash(string hsh)
    {
        if (!string.IsNullOrEmpty(hsh))
        {
            string[] hash = hsh.Split(';');
            _mManager.SetHash(hash[0]);

            if (hash.Length > 1)
            {
                GlobalData.URL = hash[1];
                GlobalData.URL2 = hash[1].Replace("/api.php", string.Empty);
            }
            else
            {
                Debug.Log("used Old URL");
            }
            RunInfos();
        }
    }


    // Use this for initialization
    void Start()
    {
        GlobalData.IsMobile = true;
        Screen.orientation = ScreenOrientation.AutoRotation;

        StartNewAccount();
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Stops polling and resets per-account state. StopAllCoroutines ends every coroutine this
    /// component started, including the retry loops and the polling loops.
    /// </summary>
    public void ClearAccount()
    {
        _bLooping = false;
        _isBonusChecking = false;
        _mManager._myId = 0;
        _Messager.CheckMsgs(false);
        UIScreenMain.runtime.BonusPage.ClearDays();

        StopAllCoroutines();
    }

    /// <summary>
    /// Shows screens[0] immediately and hides every other active screen without animation; the list
    /// must hold at least one screen.
    /// </summary>
    public void StartNewAccount()
    {
        CommonScreen.SetActive(true);
        Show(screens[0], true);
        for (int i = 1; i < screens.Count; i++)
        {
            if (screens[i].gameObject.activeSelf)
            {
                Hide(screens[i], true);
            }
        }
    }

    /// <summary>
    /// Runs after FB.Init finishes. On failure it schedules another Init 5 seconds later, so the
    /// cycle repeats until initialisation succeeds.
    /// </summary>
    void InitFbCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            StartCoroutine(TryingReInitFaceBook());
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
    }

    IEnumerator TryingReInitFaceBook()
    {
        yield return new WaitForSeconds(5f);

        FB.Init(InitFbCallback, OnHideUnity);
    }

    /// <summary>
    /// Waits one second, then checks once per second until GlobalData.isOnLine is true (set by
    /// Authorization or SetMyProfileInfo). It then registers the notification, messaging, ads and
    /// analytics services one time.
    /// </summary>
    IEnumerator TryingInitGoogleServices()
    {
        yield return new WaitForSeconds(1);
        while (!GlobalData.isOnLine)
        {
            yield return new WaitForSeconds(1f);
        }

        SA_Singleton<AndroidNotificationManager>.Instance.OnNotificationIdLoaded += OnNotificationIdLoaded;
        SA_Singleton<AndroidNotificationManager>.Instance.LocadAppLaunchNotificationId();
        SA_Singleton<GoogleCloudMessageService>.Instance.RgisterDevice();
        GoogleMobileAd.Init();
        GoogleMobileAd.AddKeyword("game");
        GoogleMobileAd.AddKeyword("cards");
        GoogleMobileAd.TagForChildDirectedTreatment(false);
        SA_Singleton<AndroidGoogleAnalytics>.Instance.StartTracking();

        SA_Singleton<AndroidGoogleAnalytics>.Instance.SetTrackerID("UA-00000000-0");

        SA_Singleton<AndroidGoogleAnalytics>.Instance.EnableAdvertisingIdCollection(true);
        SA_Singleton<AndroidGoogleAnalytics>.Instance.SendTiming("App Started", DateTime.UtcNow.ToFileTime());

        // Calls InitStore again every 3 seconds until the store reports that it is initialised.
        while (!_GooglePlayMarket.IsStoreInit())
        {
            _GooglePlayMarket.InitStore();
            yield return new WaitForSeconds(3f);
        }
    }

    public void LocalNotification(string title, string message, int duration)
    {
        SA_Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(title, message, duration);
    }

    public void ToastNotification(string messagae, int duration)
    {
        SA_Singleton<AndroidNotificationManager>.Instance.ShowToastNotification(messagae, duration);
    }

    private void OnNotificationIdLoaded(int notificationid)
    {
        Debug.Log("App was laucnhed with notification id: " + notificationid);
    }

    public void GetAndroidId()
    {
        // The handler subscribes before the request, and OnAndroidIdLoaded unsubscribes, so each
        // request handles one result.
        AndroidNativeUtility.OnAndroidIdLoaded += OnAndroidIdLoaded;
        SA_Singleton<AndroidNativeUtility>.Instance.LoadAndroidId();
    }

    private void OnAndroidIdLoaded(string id)
    {
        AndroidNativeUtility.OnAndroidIdLoaded -= OnAndroidIdLoaded;
        AndroidMessage.Create("Android Id Loaded: ", id);
    }

    /// <summary>
    /// Finds the screen by screenName. An unknown name logs an error and changes nothing.
    /// </summary>
    public void Show(string screenName, bool immediate = false)
    {
        UIScreen screen = screens.FirstOrDefault(a => a.screenName == screenName);
        if (screen == null)
        {
            Debug.LogError(String.Format("Can't find screen '{0}'", screenName));
            return;
        }
        Show(screen, immediate);
    }

    public void Show(UIScreen screen, bool immediate = false)
    {
        // BeforeShow and the bottom-button highlights run before the early return, so they refresh
        // even when the screen is already current.
        screen.BeforeShow();

        HandleBottomBtnSelection(bottom_chat_btn_bg, screen == UIScreenChat.runtime);
        // The profile button is highlighted only when the profile screen shows the user's own
        // profile.
        HandleBottomBtnSelection(bottom_profile_btn_bg, (screen == UIScreenProfile.runtime && UIScreenProfile.runtime.curProfileIsSelf));
        HandleBottomBtnSelection(bottom_settings_button_bg, false);

        if (currentScreen == screen)
            return;

        HandleScreenMode(screen);

        if (currentScreen != null)
        {
            // Example: showing B from A gives a stack of [A]. Showing A from B then matches the
            // top entry, so it is popped and the stack is empty again. Showing C from B would push
            // B instead.
            if (screensStack.Count == 0 || screen != screensStack.LastOrDefault())
            {
                screensStack.Add(currentScreen);
            }
            else if (screen == screensStack.LastOrDefault())
            {
                screensStack.RemoveAt(screensStack.Count - 1);
            }

            Hide(currentScreen, immediate);
        }
        currentScreen = screen;

        screen.gameObject.SetActive(true);
        // Animated shows restart each tween from sample 0 and play it forward; immediate shows
        // snap the tweens to their end state.
        if (!immediate)
        {
            screen.tweens_showHide.ForEach(a =>
            {
                a.Sample(0f, false);
                a.PlayForward();
            });
        }
        else
        {
            screen.tweens_showHide.ForEach(a =>
            {
                a.Sample(1f, true);
            });
        }
    }

    /// <summary>
    /// Hides every active screen after index 0 without animation, clears the history, and lets the
    /// main screen show itself.
    /// </summary>
    public void ShowMainPage(bool immediate = false)
    {
        for (int i = 1; i < screens.Count; i++)
        {
            if (screens[i].gameObject.activeSelf)
            {
                Hide(screens[i], true);
            }
        }
        screensStack.Clear();
        CommonScreen.SetActive(true);
        UIScreenMain.runtime.Show(false);
    }

    public void SetGameRoot(GameObject gRoot)
    {
        _gameRoot = gRoot;
    }

    /// <summary>
    /// Returns whether a game root was stored. If one was, it activates that object and forgets it,
    /// so a second call returns false.
    /// </summary>
    public bool IsGameRoorExist()
    {
        if (_gameRoot == null) return false;

        _gameRoot.SetActive(true);
        _gameRoot = null;
        return true;
    }

    void HandleScreenMode(UIScreen screen)
    {
        if (screen.isLandscape)
        {
            SwitchToLandscape();
        }
        else
        {
            SwitchToPortrait();
        }
    }

    void HandleBottomBtnSelection(UISprite btnBg, bool isSelected)
    {
        // Strips the suffix first so repeated calls never stack it. For example, "chat_selected"
        // becomes "chat", then becomes "chat_selected" again if selected.
        btnBg.spriteName = btnBg.spriteName.Replace("_selected", string.Empty);
        if (isSelected)    btnBg.spriteName += "_selected";
    }

    public void Hide(string screenName, bool immediate = false)
    {
        UIScreen screen = screens.FirstOrDefault(a => a.screenName == screenName);
        if (screen == null)
        {
            Debug.LogError(String.Format("Can't find screen '{0}'", screenName));
            return;
        }
        Hide(screen, immediate);
    }

    public void Hide(UIScreen screen, bool immediate = false)
    {
        // The screen named GameField is never hidden by this method, including through HideAll,
        // Back and ShowMainPage.
        if (screen.screenName == "GameField")
            return;

        screen.BeforeHide();

        // currentScreen is cleared only when the hidden screen is the current one.
        if (currentScreen == screen)
        {
            currentScreen = null;
        }
        if (!immediate)
        {
            screen.tweens_showHide.ForEach(a =>
            {
                a.Sample(1f, false);
                a.PlayReverse();
            });

            // Only the first tween gets the callback that deactivates the object, and its
            // onFinished list is replaced. tweens_showHide must hold at least one tween.
            EventDelegate onFinish = new EventDelegate(() => { screen.gameObject.SetActive(false); }) { oneShot = true };
            screen.tweens_showHide[0].onFinished = new List<EventDelegate>() { onFinish };
        }
        else
        {
            screen.tweens_showHide.ForEach(a =>
            {
                a.Sample(0f, true);
            });
            screen.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Like ShowMainPage without reshowing the main screen: it hides screens after index 0
    /// immediately and clears the history.
    /// </summary>
    public void HideAll()
    {
        for (int i = 1; i < screens.Count; i++)
        {
            if (screens[i].gameObject.activeSelf)
            {
                Hide(screens[i], true);
            }
        }
        screensStack.Clear();
    }

    public void Back()
    {
        if (!_back)
            return;

        // A GameField entry in the history makes Back tear down the screens instead of stepping
        // back.
        bool myGameScr = screensStack.Any(screen => screen.screenName == "GameField");

        // With empty history or a game in the history, it hides every active screen and clears the
        // history. It then reactivates any stored game root, and shows the main page through
        // CheckStackEmpty only when no game screen was in the history.
        if ((screensStack.Count == 0) || myGameScr)
        {
            foreach (UIScreen item in screens)
            {
                if (item.gameObject.activeSelf)
                {
                    Hide(item, true);
                }
            }
            screensStack.Clear();
            IsGameRoorExist();

            if (!myGameScr)
                CheckStackEmpty();

            return;
        }

        // Blocks Back for 0.3 seconds; Backing then re-enables it and runs CheckStackEmpty.
        _back = false;
        StartCoroutine(Backing());

        // The top history entry's own Show(false) is called.
        screensStack.Last().Show(false);
        SoundManager.Instance.ClickOn();
    }

    IEnumerator Backing()
    {
        yield return new WaitForSeconds(.3f);
        _back = true;

        CheckStackEmpty();
    }

    /// <summary>
    /// Returns true and shows the main screen only when a main manager exists, no game is running
    /// and the history is empty. Random ads are stopped on every call.
    /// </summary>
    public bool CheckStackEmpty()
    {
        bool backOne = false;

        if ((_mManager != null) && (_mManager._baseGame == null) && (screensStack.Count == 0))
        {
            currentScreen = null;
            UIScreenMain.runtime.Show(false); 

            backOne = true;
        }

        UIScreenGameInfo.runtime.StopRandomAds();
        return backOne;
    }

    void Update()
    {
        // Input.GetKey is true on every frame while the key is held. Repeated Back calls are
        // limited by the 0.3-second _back lock.
        if ((Application.platform == RuntimePlatform.Android) && Input.GetKey(KeyCode.Escape))
        {
            // Without a logged-in id (0), escape only opens the exit panel.
            if ((_mManager == null) || (_mManager._myId == 0))
            {
                panelExit.SetActive(true);
                return;
            }

            bool myGame = ((_mManager != null) && (_mManager._baseGame != null));

            // With empty history or a running game, the exit panel opens, and its txtGame child is
            // visible only during a game; otherwise it steps back.
            if ((screensStack.Count == 0) || myGame)
            {
                GameObject subMessage = panelExit.transform.FindChild("modalNoEnergy").FindChild("txtGame").gameObject;

                subMessage.SetActive(myGame);

                panelExit.SetActive(true);
            }
            else
                Back();
        }
    }

    /// <summary>
    /// Opens the exit panel with the in-game text hidden.
    /// </summary>
    public void QuitFromMenu()
    {
        GameObject subMessage = panelExit.transform.FindChild("modalNoEnergy").FindChild("txtGame").gameObject;
        subMessage.SetActive(false);
        panelExit.SetActive(true);

        SoundManager.Instance.ClickOn();
    }

    /// <summary>
    /// During a game, exit goes through the GameGuiBase on the "GameGUI" child of the object tagged
    /// GUI; otherwise the application quits.
    /// </summary>
    public void Quit()
    {
        if ((_mManager != null) && (_mManager._baseGame != null))
        {
            GameObject gameGui = GameObject.FindGameObjectWithTag("GUI");
            GameObject childGameGUI = gameGui.transform.FindChild("GameGUI").gameObject;

            GameGuiBase game_GUI = childGameGUI.GetComponent<GameGuiBase>();

            game_GUI.GameExit();
        }
        else
            Application.Quit();
    }

    void OnApplicationQuit()
    {
        NetworkManager.Instance.AccountExit();
    }

    /// <summary>
    /// First requests come 3, 1 and 2 seconds after the call. The online-count and per-game loops
    /// then repeat at that same interval, while UserInfo runs once.
    /// </summary>
    public void RunInfos()
    {
        _bLooping = true;

        _Messager.CheckMsgs(true);

        //	Main page info
        StartCoroutine(GetNumPlayers(3f));
        StartCoroutine(UserInfo(1f));
        StartCoroutine(NumPlayersInGames(2f));
    }
    /// <summary>
    /// Shows the server's reply text as the online player count.
    /// </summary>
    void SetNumPlayers(object sender, AnswerWebParams sendparams)
    {
        UIScreenMain.runtime.txtNumGamers.text = sendparams.text;
    }
    public void UpdateUserInfo()
    {
        // Skips the request for ids below 1.
        if (_mManager._myId < 1)
        {
            Debug.Log("_myId problem: " + _mManager._myId);
            return;
        }

        NetworkManager.Instance.GetUserInfo(SetMyProfileInfo);
    }

    /// <summary>
    /// After the delay, it authorises when no id is known; otherwise it starts polling the profile
    /// every 10 seconds.
    /// </summary>
    IEnumerator UserInfo(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        if (_mManager._myId == 0)
        {
            NetworkManager.Instance.Authorization(Authorization);
        }
        else
        {
            StartCoroutine(ReadMyProfile(10f));
        }
    }

    void Authorization(System.Object sender, AnswerWebParams wwwGet)
    {
        // The reply is "ok,login,avatarPath", split on commas. Any other first field marks the app
        // offline and sends Authorization again at once, with no delay.
        string[] sAdmitted = wwwGet.text.Split(',');
        GlobalData.isOnLine = (sAdmitted[0] == "ok");

        if (GlobalData.isOnLine)
        {
            UIScreenMain.runtime.lbl_playerName.text = sAdmitted[1];

            GlobalData.user_login = _mManager._myLogin = sAdmitted[1];
            GlobalData.pathAva = sAdmitted[2];
            // On success it shows the login, loads the avatar, checks admin status, reads the
            // profile now and every 10 seconds, and asks the server whether there is a game to
            // return to.
            _mManager.LoadAva(sAdmitted[2], _mManager._myId, sAdmitted[1], false, UIScreenMain.runtime._ava);

            _mManager.AdminChecking();

            NetworkManager.Instance.GetUserInfo(SetMyProfileInfo);
            StartCoroutine(ReadMyProfile(10f));

            // check game
            NetworkManager.Instance.TryReturnToGame(TryReturnToGame);
        }
        else
        {
            NetworkManager.Instance.Authorization(Authorization);
        }
    }

    IEnumerator GetNumPlayers(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        while (_bLooping)
        {
            // While a game is running (_baseGame is set), the request is skipped but the loop
            // keeps going.
            if (_mManager._baseGame == null)
                NetworkManager.Instance.GetNumUsersOnLine(SetNumPlayers);

            yield return new WaitForSeconds(delayTime);
        }
    }

    IEnumerator NumPlayersInGames(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        while (_bLooping)
        {
            // Also needs a known user id before asking for per-game counts.
            if (_mManager._myId != 0)
            {
                if (_mManager._baseGame == null)
                    NetworkManager.Instance.NumPlayersInGames(PlayersInGames);
            }


            yield return new WaitForSeconds(delayTime);
        }
    }

    void PlayersInGames(System.Object sender, AnswerWebParams sendparams)
    {
        // The reply holds semicolon-separated counts, and the entry at 0-based position k goes to
        // game type id k+1. For example, "5;2" gives type 1 a count of 5 and type 2 a count of 2.
        // A shorter reply updates fewer types.
        string[] nums = sendparams.text.Split(';');

        //	Last game type might be not exist in answer of server
        for (int i = 1; i < nums.Length + 1; i++)
        {
            int num = Int32.Parse(nums[i - 1]);

            UIScreenMain.runtime.roulette.UpdateItemInfo(GlobalData.GetGameTypeById(i), num);
        }
    }

    /// <summary>
    /// get my user profile (server request every 10 seconds inside myProfile)
    /// </summary>
    IEnumerator ReadMyProfile(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        while (_bLooping)
        {
            if (_mManager._baseGame == null)
                NetworkManager.Instance.GetUserInfo(SetMyProfileInfo);

            yield return new WaitForSeconds(delayTime);
        }

    }

    void SetMyProfileInfo(System.Object sender, AnswerWebParams wwwGet)
    {
        // The reply is split on semicolons, and a single field means offline. Otherwise field 3 is
        // gold, 4 is energy (shown and stored as _myFishkas), 5 is the pro end value and 6 is the
        // user id, so at least seven fields are needed.
        string[] sAdmitted = wwwGet.text.Split(';');

        if (sAdmitted.Length == 1)
        {
            GlobalData.isOnLine = false;
            return;
        }

        GlobalData.isOnLine = true;
        _mManager._myId = System.Int32.Parse(sAdmitted[6]);
        UIScreenMain.runtime.lbl_playerGold.text = sAdmitted[3];

        UIScreenMain.runtime.lbl_playerEnergy.text = sAdmitted[4];
        _mManager._myFishkas = int.Parse(sAdmitted[4]);

        int dateEnd = System.Int32.Parse(sAdmitted[5]);
        // For example, an end value of 0 with a previous non-pro state sets _proAcc, shows "PRO"
        // and switches the avatar border sprite. An end value of -1 turns pro off.
        bool oldPro = _mManager._proAcc;
        // Any end value of 0 or more marks the account as pro. The labels are updated only when
        // the status flips.
        _mManager._proAcc = dateEnd > -1;
        if (oldPro != _mManager._proAcc)
        {
            UIScreenMain.runtime.lbl_playerName_Pro.text = (_mManager._proAcc ? "PRO" : string.Empty);
            UIScreenMain.runtime.AvaBorder.spriteName = (_mManager._proAcc ? "ava_canvas" : "user_add");
        }

        // The bonus check runs only after the first successful profile read of a session.
        if (!_isBonusChecking)
        {
            NetworkManager.Instance.CheckBonus(PlayerBonus);
            _isBonusChecking = true;
        }
    }

    void PlayerBonus(System.Object sender, AnswerWebParams sendparams)
    {
        // A numeric reply builds and shows the bonus page for that value. A non-numeric reply
        // shows the super bonus, except for admins.
        if (GlobalData.IsNumber(sendparams.text))
        {
            int res = System.Int32.Parse(sendparams.text);
            UIScreenMain.runtime.BonusPage.CreateContent(res);

            Show(UIScreenMain.runtime.BonusPage);
            SoundManager.Instance.GetBonus();
        }
        else if (!_mManager.IsAdmin())
        {
            UIScreenMain.runtime.BonusPage.ShowSuperBonus();
        }
    }

    void TryReturnToGame(System.Object sender, AnswerWebParams wwwGet)
    {
        // Any non-empty reply starts the restore request.
        if (wwwGet.text.Length > 0)
        {
            StartCoroutine(RestoreGame());
        }
    }

    IEnumerator RestoreGame()
    {
        // Posts init_restart for the saved game type and id. A non-empty body hides Main and
        // CommonScreen immediately, then runs that game in Restore mode with the body as its data.
        // Errors are only logged.
        WWWForm form = new WWWForm();
        form.AddField("api", "games");
        form.AddField("api_2", GlobalData.game_ss_type);
        form.AddField("func", "init_restart");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("gid", GlobalData.game_ss_idnt);

        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (www.error != null)
        {
            Debug.Log("init_restart:(" + GlobalData.game_ss_idnt + ") :" + www.error);
        }
        else
        {
            Debug.Log("init_restart=" + www.text);
            if (www.text.Length > 0)
            {
                _mManager.requestGameID = GlobalData.game_ss_type;
                Hide("Main", true);
                CommonScreen.gameObject.SetActive(false);
                CommonScreen.SetActive(false);
                _mManager.RunGame(_mManager.requestGameID, www.text, BaseGame.ENTER_STATUS.Restore);
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// Calls func after wait seconds. Calls made while one is pending are dropped, not queued.
    /// </summary>
    public void Wait1Sec(BackDelegate func, float wait)
    {
        if (_waitingClick)
            return;

        _waitingClick = true;
        StartCoroutine(Waiting1Sec(func, wait));
    }

    IEnumerator Waiting1Sec(BackDelegate func, float wait)
    {
        yield return new WaitForSeconds(wait);

        if (func != null) func();

        _waitingClick = false;
    }

    /// <summary>
    /// Landscape sets the UIRoot manual height to 640, limits rotation to the two landscape sides
    /// and hides CommonScreen. HandleScreenMode calls this or SwitchToPortrait on every screen
    /// change.
    /// </summary>
    public void SwitchToLandscape()
    {
        root.manualHeight = 640;

        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;

        CommonScreen.gameObject.SetActive(false);
    }

    /// <summary>
    /// Portrait sets the manual height to 1136, limits rotation to the two portrait sides and shows
    /// CommonScreen again.
    /// </summary>
    public void SwitchToPortrait()
    {
        root.manualHeight = 1136;

        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.orientation = ScreenOrientation.Portrait;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;

        CommonScreen.gameObject.SetActive(true);
    }
}
