/*
 * Drives the main menu scene. Awake finds or creates the shared MainManager and network manager
 * objects. Start restores the card or table tab and launches two polling coroutines: UserInfo
 * waits until MainManager holds a hash, then repeatedly posts to GlobalData.URL and writes rating,
 * energy and account data into labels and MainManager fields, while NumPlayersInGames does the
 * same for per-game player counts. Both loops run while bLooping is true, and set_hash supplies
 * the hash and API URL they use. Game selection stores GlobalData.game_ss_type, which OpenRules
 * reads to pick a rules panel, and the help and rules modals slide in and out with position
 * tweens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuPage : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recent instance, so other objects can reach this page without
    /// holding a reference.
    /// </summary>
    public static MainMenuPage Instance { get; private set; }
    private MainManager _mManager;
    public string strHashStandalone = "test1";
    public UILabel      _rateTXT;
    public UILabel      _heatTXT;
    public UILabel      _dolphinNumTXT;
    public UILabel      _energyNumTXT;
    public UISprite     _energyIco;
    public GameObject   _btnCardGame;
    public GameObject   _cardGames;
    public GameObject   selCardGame;
    public GameObject   _btnTableGame;
    public GameObject   selTableGame;
    public GameObject   _tableGames;
    public GameObject   _modalHelp;
    /// <summary>
    /// Cached in Awake from _modalHelp; the open, close and finish methods reuse this one tween for
    /// both directions.
    /// </summary>
    TweenPosition       _tweenPosHelp;
    /// <summary>
    /// True while a closing slide runs, so FinishTweenPosHelp knows to hide the modal rather than
    /// leave it open.
    /// </summary>
    bool                _bOpenCloseHelp;
    public GameObject   _modalRules;
    TweenPosition       _tweenPosRules;
    /// <summary>
    /// Plays the same role as _bOpenCloseHelp, but for the rules modal and FinishTweenPosRules.
    /// </summary>
    bool                _bOpenCloseRules;
    /// <summary>
    /// Board and card game tiles whose TweenScale is rewound and replayed each time their tab is
    /// shown.
    /// </summary>
    public List<GameObject> _gameBoard;
    public List<GameObject> _gameCards;
    /// <summary>
    /// One label per game, filled in list order from the semicolon-separated games_players reply.
    /// </summary>
    public List<UILabel>    _txtNumPlayers;
    public UILabel      _txtPlsCards;
    public UILabel      _txtPlsDesc;

    public GameObject   _listGames;
    public GameObject   panelPreload;
    public PreLoadGame  _preLoader;

    public GameObject mainManagerPrefab;
    public GameObject PrefabNetworkManager;

    void Awake()
    {
        Instance = this;
        // Reuses a MainManager already tagged in the scene and only creates one from the prefab
        // when none is found.
        var goMainManager = GameObject.FindGameObjectWithTag("MainManager");
        if (goMainManager == null)
            goMainManager = Instantiate(mainManagerPrefab) as GameObject;
        goMainManager.name = "MainManager";
        _mManager = goMainManager.GetComponent<MainManager>();
        // Marks the current page; UserInfo compares this field against WebPlaying to choose its
        // polling interval.
        _mManager._page = GlobalData.PAGES.MainMenu;

        // The network manager is created only when none is tagged, and no reference to it is kept
        // here.
        GameObject goNetworkManager = GameObject.FindGameObjectWithTag("NetworkManager");
        if (goNetworkManager == null)
            Instantiate(PrefabNetworkManager);

        // Both tween components must exist, because the open, close and finish methods use them
        // without checks.
        _tweenPosHelp = _modalHelp.GetComponent<TweenPosition>();
        _tweenPosRules = _modalRules.GetComponent<TweenPosition>();
    }

    public void GotoEmptyScene()
    {
        _mManager.GoToEmptyScene();
    }

    // ##################################################################################

    //  Use this for initialization
    void Start()
    {
        // Must be set before the coroutines start, because both polling loops exit as soon as it
        // is false.
        bLooping = true;
        GlobalData.game_numPls = 0;
        GlobalData.game_ss_idnt = 0;

        if (_mManager != null)
        {
            // A tournament type of -1 resets the selected game type to 0; any other value keeps
            // the previous selection.
            if (_mManager._tournGameType == -1)
                GlobalData.game_ss_type = 0;

            // Restores whichever tab was last shown, as recorded in MainManager by ShowCardsGame
            // and ShowTableGame.
            if (_mManager._tabCardsOrTable)
                ShowCardsGame();
            else
                ShowTableGame();
        }

        // Player counts are first fetched after 3 seconds and then every 3 seconds; user info
        // polls every 10 seconds outside WebPlaying.
        StartCoroutine(NumPlayersInGames(3));
        StartCoroutine(UserInfo(10));
    }

    public void set_hash(string hsh)
    {
        // A null or empty argument leaves the hash and both URLs untouched.
        if (!string.IsNullOrEmpty(hsh))
        {
            // Part 0 is the hash, and an optional part 1 replaces the API URL. For input
            // "h;X/api.php", URL becomes "X/api.php" and URL2 becomes "X".
            string[] strHash = hsh.Split(';');

            _mManager.SetHash(strHash[0]);
            if (strHash.Length > 1)
            {
                GlobalData.URL = strHash[1];
                GlobalData.URL2 = strHash[1].Replace("/api.php", string.Empty);
            }
            else
            {
                Debug.Log("used Old URL");
            }
        }
    }

    public void OnClickGame(string strName)
    {
        // The button name must be a numeric string, or int.Parse throws. The value stored here
        // decides which rules panel OpenRules shows.
        GlobalData.game_ss_type = int.Parse(strName);
        _preLoader.OpenPreLoad();
        SoundManager.Instance.GameChoose();
    }

    public void OnClickExit()
    {
        _preLoader.ClosePreLoad();
    }

    // ##################################################################################
    IEnumerator TestJumpToGamePage()
    {
        // Waits 3.1 seconds, then hides the question, admin and preload buttons and shows the
        // preloader. After 10 more seconds it loads the WebPlaying level asynchronously. Panel
        // references are looked up under the UI_RootPanels tag before the load.
        yield return new WaitForSeconds(3.1f);

        Transform trRoot = GameObject.FindGameObjectWithTag("UI_RootPanels").transform;
        UIPanel panelUp = trRoot.FindChild("panelUp").GetComponent<UIPanel>();
        UIPanel panelProfile = trRoot.FindChild("panelProfile").GetComponent<UIPanel>();
        UIPanel panelDown = trRoot.FindChild("panelDown").GetComponent<UIPanel>();
        UIPanel panelGame = trRoot.FindChild("panelGame").GetComponent<UIPanel>();
        UIPanel panelTables = trRoot.FindChild("panelTables").GetComponent<UIPanel>();
        // Вкл/Откл кнопки вопрос и CallToAdmin ###################################
        trRoot.FindChild("back").FindChild("btnQuest").gameObject.SetActive(false);
        trRoot.FindChild("back").FindChild("btnCallToAdmin").gameObject.SetActive(false);
        Transform trPanelPreload = trRoot.FindChild("panelPreload");
        trPanelPreload.FindChild("btnRandom").gameObject.SetActive(false);
        trPanelPreload.FindChild("btnTops").gameObject.SetActive(false);
        trPanelPreload.FindChild("btnTurnaments").gameObject.SetActive(false);
        trPanelPreload.FindChild("btnTables").gameObject.SetActive(false);

        Transform trPreloader = trRoot.FindChild("panelPreloader");
        trPreloader.gameObject.SetActive(true);

        yield return new WaitForSeconds(10f);

        AsyncOperation async = Application.LoadLevelAsync("WebPlaying");
        // Yielding the AsyncOperation resumes this coroutine only after the level has finished
        // loading.
        yield return async;

        if (async.isDone)
        {
            trPreloader.gameObject.SetActive(false);
            // Only the top panel stays visible, with its icoDelphin icon hidden. The other panels
            // are turned off but reset to full alpha, so they appear fully opaque when
            // reactivated.
            panelUp.gameObject.SetActive(true);
            panelUp.alpha = 1f;
            panelUp.transform.FindChild("back").FindChild("icoDelphin").gameObject.SetActive(false);

            panelProfile.gameObject.SetActive(false);
            panelProfile.alpha = 1f;

            panelDown.gameObject.SetActive(false);
            panelDown.alpha = 1f;

            panelGame.gameObject.SetActive(false);
            panelGame.alpha = 1f;
            
            panelTables.gameObject.SetActive(false);
            panelTables.alpha = 1f;
            trRoot.FindChild("back").gameObject.SetActive(false);
        }
    }

    IEnumerator fadeTo(UIPanel panel, float aValue, float aTime)
    {
        // Lowers alpha by 0.1 every 0.1 seconds; from an alpha of 1 this takes about ten steps,
        // roughly one second.
        while (panel.alpha > 0)
        {
            panel.alpha -= .1f;
            yield return new WaitForSeconds(.1f);
            Debug.Log("fadeTo");

        }
        // The last subtraction can leave alpha slightly below zero, so it is set to exactly 0.
        panel.alpha = 0;
        yield return null;
    }
    
    // ########################################################################
    public Texture _avaDefault;
    private bool bLooping;
    IEnumerator UserInfo(float delayTime)
    {
        // Checks every 0.2 seconds until MainManager returns a non-empty hash, since every request
        // below sends that hash.
        while (string.IsNullOrEmpty(_mManager.GetHash()))
        {
            yield return new WaitForSeconds(.2f);
            Debug.Log("UserInfo: GetHash");
        }
        // Runs once, after a hash exists and before the first info request.
        _mManager.AdminChecking();

        while (bLooping)
        {
            WWWForm form = new WWWForm();
            form.AddField("api", "user");
            form.AddField("func", "info");
            form.AddField("hash", _mManager.GetHash());

            WWW wwwGet = new WWW(GlobalData.URL, form);
            yield return wwwGet;

            if (wwwGet.error != null)
            {
                Debug.Log("info Error: " + wwwGet.error);
            }
            else if (wwwGet.text == "auth_error")
            {
                Debug.Log("info: " + wwwGet.text);
            }
            else if (wwwGet.text.Length > 0)
            {
                // The reply needs at least seven semicolon-separated fields: 0 rating, 1 heat, 3
                // dolphins, 4 energy (also stored as _myFishkas), 5 pro-day count and 6 user id.
                string[] strBl = wwwGet.text.Split(';');

                _rateTXT.text = strBl[0];
                _heatTXT.text = strBl[1];
                _dolphinNumTXT.text = strBl[3];
                _energyNumTXT.text = strBl[4];

                // Any value above -1 counts as a pro account, so "-1" gives false and "0" gives
                // true.
                int numDayPro = int.Parse(strBl[5]);
                _mManager._proAcc = numDayPro > -1;

                _mManager._myFishkas = int.Parse(strBl[4]);

                _mManager._myId = int.Parse(strBl[6]);

            }
            Debug.Log("UserInfo");
            // Releases the request's resources before waiting for the next iteration.
            wwwGet.Dispose();

            // Polls every 20 seconds while MainManager reports the WebPlaying page, otherwise
            // every delayTime seconds.
            if (_mManager._page == GlobalData.PAGES.WebPlaying)
                yield return new WaitForSeconds(20f);
            else
                yield return new WaitForSeconds(delayTime);
        }
    }

    // ##################################################################################
    // Help
    // ##################################################################################
    public void OpenHelp()
    {
        // Clearing the flag keeps FinishTweenPosHelp from hiding the modal when this opening slide
        // ends.
        _bOpenCloseHelp = false;
        // Places the modal one screen height up, then slides it down to the origin.
        _modalHelp.transform.position = new Vector3(0f, Screen.height, 0f);
        _tweenPosHelp.from = new Vector3(0f, Screen.height, 0f);
        _tweenPosHelp.to = Vector3.zero;
        _tweenPosHelp.PlayForward();
        SoundManager.Instance.OpenWindow();
        _modalHelp.SetActive(true);
    }

    public void ClothHelp()
    {
        // Setting the flag makes FinishTweenPosHelp hide the modal once this closing slide ends.
        _bOpenCloseHelp = true;
        _tweenPosHelp.ResetToBeginning();
        // The slide starts from the modal's current position, even if the opening slide has not
        // finished, and ends one screen height up.
        _tweenPosHelp.from = _modalHelp.transform.position;
        _tweenPosHelp.to = new Vector3(0f, Screen.height, 0f);
        _tweenPosHelp.PlayForward();
    }

    // ##################################################################################
    // Rule
    // ##################################################################################
    public void OpenRules()
    {
        _bOpenCloseRules = false;
        _modalRules.transform.position = new Vector3(0f, Screen.height, 0f);
        _tweenPosRules.from = new Vector3(0f, Screen.height, 0f);
        _tweenPosRules.to = Vector3.zero;
        _tweenPosRules.PlayForward();
        SoundManager.Instance.OpenWindow();
        _modalRules.SetActive(true);

        // Shows only the child of Games whose name pairs with the current game_ss_type and scrolls
        // it to the top. Every other child is hidden, and if no pair matches, all of them are
        // hidden.
        Transform trGames = _modalRules.transform.FindChild("Games");
        foreach (Transform child in trGames)
        {
            if (child.name == "NardsLong" && GlobalData.game_ss_type == 8)
            {
                child.gameObject.SetActive(true);
                // Each rules child that can be shown must have a Scroll Bar child carrying a
                // UIScrollBar.
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "NardsShort" && GlobalData.game_ss_type == 7)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "Preferance" && GlobalData.game_ss_type == 19)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "Chess" && GlobalData.game_ss_type == 1)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "ChessGiveaway" && GlobalData.game_ss_type == 2)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "Checkers" && GlobalData.game_ss_type == 3)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "CheckersGiveaway" && GlobalData.game_ss_type == 4)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "CheckersTwoSteps" && GlobalData.game_ss_type == 5)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "Corners" && GlobalData.game_ss_type == 6)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "Deberch" && GlobalData.game_ss_type == 11)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "Belot" && GlobalData.game_ss_type == 12)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "Mahjong" && GlobalData.game_ss_type == 16)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "King" && GlobalData.game_ss_type == 15)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "Thousand" && GlobalData.game_ss_type == 14)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "FoolClassic" && GlobalData.game_ss_type == 9)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "FoolTransfer" && GlobalData.game_ss_type == 10)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "Bridge" && GlobalData.game_ss_type == 13)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "Domino" && GlobalData.game_ss_type == 18)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else if (child.name == "Reversi" && GlobalData.game_ss_type == 17)
            {
                child.gameObject.SetActive(true);
                child.FindChild("Scroll Bar").GetComponent<UIScrollBar>().value = 0f;
            }
            else
                child.gameObject.SetActive(false);
        }
    }

    public void ClothRules()
    {
        // Runs the same close sequence as ClothHelp, applied to the rules modal and its flag.
        _bOpenCloseRules = true;
        _tweenPosRules.ResetToBeginning();
        _tweenPosRules.from = _modalRules.transform.position;
        _tweenPosRules.to = new Vector3(0f, Screen.height, 0f);
        _tweenPosRules.PlayForward();
    }
    // ##################################################################################

    // ##################################################################################

    public void FinishTweenPosHelp()
    {
        // Stops the tween after either direction, but hides and rewinds the modal only after a
        // close started by ClothHelp.
        _tweenPosHelp.enabled = false;
        if (_bOpenCloseHelp)
        {
            _modalHelp.SetActive(false);
            _bOpenCloseHelp = false;
            _tweenPosHelp.ResetToBeginning();
        }
    }

    public void FinishTweenPosRules()
    {
        // Works like FinishTweenPosHelp for the rules modal, keyed on _bOpenCloseRules.
        _tweenPosRules.enabled = false;
        if (_bOpenCloseRules)
        {
            _modalRules.SetActive(false);
            _bOpenCloseRules = false;
            _tweenPosRules.ResetToBeginning();
        }
    }

    public void ShowGamesList()
    {
        // Shows the game list and hides both the preloader and its panel.
        _listGames.SetActive(true);
        _preLoader.ClosePreLoad();
        panelPreload.SetActive(false);
        SoundManager.Instance.ClickOn();
    }

    public void ShowCardsGame()
    {
        // Stored in MainManager so that Start reopens this tab when the menu loads again.
        _mManager._tabCardsOrTable = true;

        _cardGames.SetActive(true);

        // The active tab's button sprite is hidden and the other tab's sprite shown, while the sel
        // objects mark the current selection.
        _btnCardGame.GetComponent<UISprite>().enabled = false; ;
        _btnTableGame.GetComponent<UISprite>().enabled = true;

        selCardGame.SetActive(true);
        selTableGame.SetActive(false);

        _tableGames.SetActive(false);

        // Every card tile must carry a TweenScale; each is rewound and replayed so the tiles
        // animate in on every switch.
        foreach (GameObject gb in _gameCards)
        {
            TweenScale tw = gb.GetComponent<TweenScale>();
            tw.ResetToBeginning();
            tw.PlayForward();
        }
    }

    public void ShowTableGame()
    {
        // Stored for Start, mirroring ShowCardsGame with the roles of the two tabs swapped.
        _mManager._tabCardsOrTable = false;

        _tableGames.SetActive(true);

        _btnCardGame.GetComponent<UISprite>().enabled = true;
        _btnTableGame.GetComponent<UISprite>().enabled = false;

        _cardGames.SetActive(false);

        selCardGame.SetActive(false);
        selTableGame.SetActive(true);

        // Every board tile must carry a TweenScale, rewound and replayed as in ShowCardsGame.
        foreach (GameObject gb in _gameBoard)
        {
            TweenScale tw = gb.GetComponent<TweenScale>();
            tw.ResetToBeginning();
            tw.PlayForward();
        }
    }

    //###########################################################################
    IEnumerator NumPlayersInGames(float delayTime)
    {
        // Waits once before the first request; later requests follow the same delay at the end of
        // each iteration.
        yield return new WaitForSeconds(delayTime);
        while (bLooping)
        {
            // While offline no request is made, but the loop keeps waiting and checking again.
            if (GlobalData.isOnLine)
            {
                WWWForm form = new WWWForm();
                form.AddField("api", "games");
                form.AddField("api_2", "main");
                form.AddField("func", "games_players");
                form.AddField("hash", _mManager.GetHash());

                WWW wwwGet = new WWW(GlobalData.URL, form);
                yield return wwwGet;

                if (wwwGet.error != null)
                {
                    Debug.Log("games_players Error: " + wwwGet.error);
                }
                else if (wwwGet.text.Length > 0)
                {
                    // The reply must have at least as many fields as _txtNumPlayers has labels,
                    // and each field must be an integer, or int.Parse throws.
                    string[] glist = wwwGet.text.Split(';');
                    int numPlsDesc = 0;
                    int numPlsCards = 0;

                    for (int i = 0; i < _txtNumPlayers.Count; i++)
                    {
                        _txtNumPlayers[i].text = glist[i];
                        // Indices 0–7 and 15–17 add to the board total and every other index to
                        // the cards total; for example, index 9 counts as cards and index 16 as
                        // board.
                        if (i < 8 || (i > 14 && i < 18))
                            numPlsDesc += int.Parse(glist[i]);
                        else
                            numPlsCards += int.Parse(glist[i]);
                    }

                    _txtPlsCards.text = numPlsCards.ToString();
                    _txtPlsDesc.text = numPlsDesc.ToString();
                }
                wwwGet.Dispose();
            }
            yield return new WaitForSeconds(delayTime);
            Debug.Log("NumPlayersInGames, isOnLine=" + GlobalData.isOnLine);
        }
    }
}
