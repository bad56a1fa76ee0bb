/*
 * Drives the lobby panel where the player chooses how to enter an online match of the current game
 * type, GlobalData.game_ss_type. The choices are a random-opponent search, a list of open tables
 * refreshed every two seconds, or tournament tabs whose content TournamentPage supplies. Each
 * action posts a form to GlobalData.URL and reacts to a plain-text reply. Searching, creating a
 * table and joining one all lead to IsStartGame, which polls until the server reports a started
 * game; RunGame then resets this page and hands off to MainManager.PlayGame. Shared state is
 * _idMyTable (the seat held, -1 for none), bRunRandomGame (a search is pending) and bCheckGame
 * (the flag IsStartGame loops on), and the exit coroutines reset these before sending any
 * follow-up join or create request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TablesPage : MonoBehaviour {
	/// <summary>
	/// Singleton access set in Awake; if several instances exist, the last one to wake is the one
	/// returned.
	/// </summary>
	public static TablesPage Instance { get { return instance; } }
	private static TablesPage instance;

	/// <summary>
	/// Looked up by tag in Start when not assigned in the inspector; every server coroutine ends at
	/// once without a request while it is still null.
	/// </summary>
	private MainManager _mManager;

	//imgTourn
	public GameObject imgTourn;
    //panelTables
    public GameObject panelTables;
    /// <summary>
    /// Slides panelTables between one screen height above and the origin; FinishTableTween reads
    /// _needClosseTable to tell which direction just ended.
    /// </summary>
    private TweenPosition _tweenPosTable;
	public Texture _icoNoOne;
	//PanelProAccBuy
	public GameObject PanelProAccBuy;

	//tabNew
	public Transform tabNewGame;
	/// <summary>
	/// Elapsed search time, rewritten every frame by Update while bRunRandomGame is set.
	/// </summary>
	public UILabel txtRandomTimer;
	/// <summary>
	/// Shared form used both for the random search (SetNumPlayers with isTable false) and for
	/// creating a table (isTable true), which switches which seat widgets it shows.
	/// </summary>
	public Transform randomGame;
	public Transform chessGame;
	public Transform cornerGame;
	public Transform nardsShot;
	public Transform nardsLong;
	public Transform mahjongGame;
	public Transform dominoGame;
	public Transform pineapple;
	public Transform foolClasicGame;
	public Transform foolTransferGame;
	public Transform bridgeGame;
	public Transform kingGame;
	public Transform thousandGame;
	public Transform deberchGame;
	public Transform belotGame;
	public Transform preferanceGame;
	/// <summary>
	/// Options panel last toggled by Convention, kept so HideConvention can collapse it when the
	/// new-table form reopens.
	/// </summary>
	private Transform _trConvention;
	/// <summary>
	/// Seat count sent as "cp" for both searches and table creation. SetNumPlayers sets the default
	/// for the game type and the avatar click handlers add or remove one for each toggled seat.
	/// </summary>
	public int _numPlRandom = 2;

	//tab
	public GameObject tab01;
	public GameObject tab02;
	public GameObject tab03;
	public GameObject tab04;
	//ico
	public GameObject ico01;
	public GameObject ico02;
	public GameObject ico03;
	public GameObject ico04;

	/// <summary>
	/// Set when RunRandomGame starts a search and cleared by an exit reply or a failed request;
	/// while set, the run and new-table buttons stay hidden and joins go through
	/// ExitRandomGameJoinToTable.
	/// </summary>
	private bool bRunRandomGame;
	/// <summary>
	/// Loop condition of IsStartGame; clearing it ends polling after the current wait and request
	/// finish.
	/// </summary>
	private bool bCheckGame;
	public Transform trNoEnergy;
	public UILabel _txtFishkaFree;
	/// <summary>
	/// Lets FishkaFreeTimerShow run at most one countdown at a time.
	/// </summary>
	private bool _isTimersFishkaFree;
	/// <summary>
	/// Seconds left until free chips, decremented once per second by FishkaFreeTimerShow.
	/// </summary>
	private int _timeStarting;

	public GameObject _bet;
	public UIScrollBar _BetScrollBar;
	public UILabel _betTxt;
	/// <summary>
	/// Lets BetSetMax preset the slider only until BetChange has run once.
	/// </summary>
	private bool _betFirst = true;

	//tablelist
	public List<GameObject> _items;
	public GameObject _tableItemPrefab;
	public UIGrid _tableGride;
	public UIScrollBar _tableScrollBar;
	public UIScrollView _tableScroll;
	/// <summary>
	/// Row highlighted by SelectTable; JointToGame and OnTableLookGame read table and game ids from
	/// its name.
	/// </summary>
	private GameObject _selTable;
	private float _timerRandomGame;
	/// <summary>
	/// Game type whose table list ReadingTables polls; -1 makes the loop end on its next pass.
	/// </summary>
	private int _gameTableReading = -1;

	/// <summary>
	/// Id of the table the player sits at, or -1. It is set only after an "ok" reply to add or
	/// create, and reset only after an "ok" reply to exit.
	/// </summary>
	private int _idMyTable = -1;
	/// <summary>
	/// JointToTable switches tables only while this is -1.
	/// </summary>
	private int _idMyTableWillbe = -1;
	private TweenPosition _tweenPos;
	/// <summary>
	/// Tells TweenPosFinish whether the tournament tween that just ended was a close, which hides
	/// imgTourn, or an open.
	/// </summary>
	private bool _bOpenClose;
	/// <summary>
	/// Set by CloseTable so FinishTableTween deactivates panelTables only after a slide-out, never
	/// after the slide-in started by the open methods.
	/// </summary>
	private bool _needClosseTable;

	void Awake() {
		instance = this;
	}

	void Start() {
		// The tag lookup runs only if no manager was assigned; if no tagged object exists,
		// _mManager stays null and every server coroutine returns at once.
		if (_mManager == null) {
			GameObject goMainManager = GameObject.FindGameObjectWithTag("MainManager");
			if (goMainManager != null) {
				_mManager = goMainManager.GetComponent<MainManager>();
			}
		}
		_tweenPos = imgTourn.GetComponent<TweenPosition>();
        _tweenPosTable = panelTables.GetComponent<TweenPosition>();
	}

	/// <summary>
	/// Resets the page before a game starts: stops table polling, leaves the held table, empties
	/// the list and hides the tournament and new-game views.
	/// </summary>
	private void ClearInfo() {
		bRunRandomGame = false;
		bCheckGame = false;

		_gameTableReading = -1;
		// This works because ReadTablesList starts ReadingTables by name; Unity's
		// StopCoroutine(string) stops only coroutines started with the string overload.
		StopCoroutine("ReadingTables");

		_bet.SetActive(true);

		// Runs before _idMyTable is reset on the next line, because the table id is captured as
		// the coroutine argument.
		if (_idMyTable != -1) {
			StartCoroutine(ExitTable(_idMyTable));
		}
		_idMyTable  = _idMyTableWillbe = -1;

		ClearTableList();
		TournamentPage.Instance.HideAll();
		_selTable = null;

		tabNewGame.gameObject.SetActive(false);
		_timerRandomGame = 0f;
	}

	/// <summary>
	/// Places imgTourn one screen height above its rest position and slides it down to the origin;
	/// the object is activated after the tween is told to play, in the same frame.
	/// </summary>
	public void OpenTournamentImg() {
		_bOpenClose = false;
		imgTourn.transform.position = new Vector3(0f, Screen.height, 0f);
		_tweenPos.from = new Vector3(0f, Screen.height, 0f);
		_tweenPos.to = Vector3.zero;
		_tweenPos.PlayForward();

		imgTourn.SetActive(true);

		SoundManager.Instance.OpenWindow();
	}
	
	/// <summary>
	/// Slides imgTourn from wherever it is back above the screen; it stays active until
	/// TweenPosFinish sees _bOpenClose.
	/// </summary>
	public void ClothTournament() {
		_bOpenClose = true;
		_tweenPos.ResetToBeginning();
		_tweenPos.from = imgTourn.transform.position;
		_tweenPos.to = new Vector3(0f, Screen.height, 0f);
		_tweenPos.PlayForward();
	}
	
	/// <summary>
	/// Disables the tween after either direction, but only a close hides imgTourn and rewinds the
	/// tween for the next opening.
	/// </summary>
	public void TweenPosFinish() {
		_tweenPos.enabled = false;
		if (_bOpenClose) {
			imgTourn.SetActive(false);
			_bOpenClose = false;
			_tweenPos.ResetToBeginning();
		}
	}
	
	/// <summary>
	/// Refreshes the header and slides the panel in only when it is hidden; if it is already
	/// showing, only the tab changes.
	/// </summary>
	public void OpenTournamentTab() {
		if (!panelTables.activeSelf) {
			ReadGameInfo();

			SoundManager.Instance.OpenWindow();
			panelTables.SetActive(true);
			panelTables.transform.position = new Vector3(0f, Screen.height, 0f);
			_tweenPosTable.from = new Vector3(0f, Screen.height, 0f);
			_tweenPosTable.to = Vector3.zero;
			_tweenPosTable.ResetToBeginning();
			_tweenPosTable.PlayForward();
		}
		OpenTab(ico03.name);
	}
	
	/// <summary>
	/// Same opening sequence as OpenTournamentTab, landing on the tables tab.
	/// </summary>
	public void OpenTables() {
		if (!panelTables.activeSelf) {
			ReadGameInfo();

			SoundManager.Instance.OpenWindow();
			panelTables.SetActive(true);
			panelTables.transform.position = new Vector3(0f, Screen.height, 0f);
			_tweenPosTable.from = new Vector3(0f, Screen.height, 0f);
			_tweenPosTable.to = Vector3.zero;
			_tweenPosTable.ResetToBeginning();
			_tweenPosTable.PlayForward();
		}
		
		OpenTab(ico02.name);

		// The grid is repositioned and the scroll reset after the tab becomes active, so rows are
		// laid out in the now-visible view.
		_tableGride.Reposition();
		_tableScroll.ResetPosition(); //для исправления бага с невидимыми элементами сетки
	}
	
	/// <summary>
	/// Same opening sequence, landing on the new-game (random search) tab.
	/// </summary>
	public void OpenRandomTab() {
		if (!panelTables.activeSelf) {
			ReadGameInfo();

			SoundManager.Instance.OpenWindow();
			panelTables.SetActive(true);
			panelTables.transform.position = new Vector3(0f, Screen.height, 0f);
			_tweenPosTable.from = new Vector3(0f, Screen.height, 0f);
			_tweenPosTable.to = Vector3.zero;
			_tweenPosTable.ResetToBeginning();
			_tweenPosTable.PlayForward();
		}
		OpenTab(ico01.name);
	}
	
	/// <summary>
	/// Starts the slide-out from the current position; FinishTableTween deactivates panelTables
	/// when it ends.
	/// </summary>
	public void CloseTable () {
		_needClosseTable = true;
		_tweenPosTable.from = panelTables.transform.position;
		_tweenPosTable.to = new Vector3(0f, Screen.height, 0f);
		_tweenPosTable.ResetToBeginning();
		_tweenPosTable.PlayForward();
	}

	/// <summary>
	/// The flag is cleared after every finish, so a later slide-in is never taken for a close.
	/// </summary>
	public void FinishTableTween() {
		if (_needClosseTable) {
			panelTables.SetActive(false);
		}
		_needClosseTable = false;
	}
	
	/// <summary>
	/// Switches among four tabs keyed by icon name: the chosen tab is shown, its own icon hidden
	/// and the other three icons shown as buttons. A name that matches no icon changes nothing.
	/// </summary>
	public void OpenTab (string icoName)
	{
		// Every per-game options panel is hidden so the shared randomGame form shows alone, in
		// search mode.
		if (ico01.name == icoName) {//---Новая игра ------------------
			cornerGame.gameObject.SetActive (false);
			chessGame.gameObject.SetActive (false);
			nardsShot.gameObject.SetActive (false);
			nardsLong.gameObject.SetActive (false);
			dominoGame.gameObject.SetActive (false);
			mahjongGame.gameObject.SetActive (false);
			deberchGame.gameObject.SetActive (false);
			belotGame.gameObject.SetActive (false);
			foolClasicGame.gameObject.SetActive (false);
			foolTransferGame.gameObject.SetActive (false);
			thousandGame.gameObject.SetActive (false);
			pineapple.gameObject.SetActive (false);
			preferanceGame.gameObject.SetActive (false);
			kingGame.gameObject.SetActive (false);
			bridgeGame.gameObject.SetActive (false);

			SetNumPlayers(randomGame, false);
			tabNewGame.gameObject.SetActive(true);
			randomGame.gameObject.SetActive (true);
			TweenScale tweenScale = randomGame.GetComponent<TweenScale>();
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();

			// The bet and run button appear only when no search runs and no seat is held; the
			// cancel button appears only while a search runs.
			_bet.SetActive(!bRunRandomGame && _idMyTable == -1);
			tabNewGame.FindChild("btnCansel").gameObject.SetActive(bRunRandomGame);
			tabNewGame.FindChild("btnRun").gameObject.SetActive(!bRunRandomGame && _idMyTable == -1);//если есть стол то нельзя запускать случайную игру

			BetSetMax();

			tab01.SetActive (true);
			tab02.SetActive (false);
			tab03.SetActive (false);
			tab04.SetActive (false);
			
			ico01.SetActive(false);
			ico02.SetActive(true);
			ico03.SetActive(true);
			ico04.SetActive(true);

			TournamentPage.Instance.HideAll();
		} else if (ico02.name == icoName) {//---Столы ------------------
			_tableScroll.gameObject.SetActive(true);

			// New-table is offered only when idle, and the leave button only while a seat is held.
			tab02.transform.FindChild("btnNewTable").gameObject.SetActive(!bRunRandomGame && _idMyTable == -1);
			tab02.transform.FindChild("btnCancel").gameObject.SetActive(_idMyTable != -1);
			tabNewGame.gameObject.SetActive (false);
			tab02.SetActive (true);
			tab01.SetActive (false);
			tab03.SetActive (false);
			tab04.SetActive (false);
			//обновить положение таблиц после вызова _tableScroll.gameObject.SetActive(true)
			_tableScroll.UpdatePosition();
			
			ico02.SetActive(false);
			ico01.SetActive(true);
			ico03.SetActive(true);
			ico04.SetActive(true);

			TournamentPage.Instance.HideAll();

			BetSetMax();
		} else if (ico03.name == icoName) {//---Каждую неделю ------------------
			tabNewGame.gameObject.SetActive (false);
			tab03.SetActive (true);
			tab01.SetActive (false);
			tab02.SetActive (false);
			tab04.SetActive (false);

			ico03.SetActive(false);
			ico01.SetActive(true);
			ico02.SetActive(true);
			ico04.SetActive(true);

			// Both tournament tabs take their content from TournamentPage; this tab asks it for
			// the weekly view, while the fourth tab only switches visibility here.
			TournamentPage.Instance.ShowEveryWeek();
		} else if (ico04.name == icoName) {//---Всегда---------------------
			tabNewGame.gameObject.SetActive (false);
			tab04.SetActive (true);
			tab01.SetActive (false);
			tab02.SetActive (false);
			tab03.SetActive (false);

			ico04.SetActive(false);
			ico01.SetActive(true);
			ico02.SetActive(true);
			ico03.SetActive(true);
		}
	}

	/// <summary>
	/// Copies the game-type sprite, name, player count and level texts and the level bar width from
	/// PreLoadGame's header into this panel's header, so both show the same game. Every FindChild
	/// path must exist on both sides or the call throws.
	/// </summary>
	private void ReadGameInfo() {
		Transform infoPanel = panelTables.transform.FindChild("backUp").FindChild("imgGameType");
		infoPanel.GetComponent<UISprite>().spriteName = PreLoadGame.Instance.imgGameType.GetComponent<UISprite>().spriteName;
		infoPanel.FindChild("txtType").GetComponent<UILabel>().text = PreLoadGame.Instance.imgGameType.FindChild("txtType").GetComponent<UILabel>().text;
		infoPanel.FindChild("playersTXT").GetComponent<UILabel>().text = PreLoadGame.Instance.imgGameType.FindChild("playersTXT").GetComponent<UILabel>().text;

		Transform trLvl = panelTables.transform.FindChild("backUp").FindChild("levels");
		trLvl.FindChild("backLvl").FindChild("txt").GetComponent<UILabel>().text = PreLoadGame.Instance.trLevels.FindChild("backLvl").FindChild("txt").GetComponent<UILabel>().text;
		trLvl.FindChild("imgLevel").FindChild("txtLevel").GetComponent<UILabel>().text = PreLoadGame.Instance.trLevels.FindChild("imgLevel").FindChild("txtLevel").GetComponent<UILabel>().text;
		trLvl.FindChild("imgLevel").FindChild("level").GetComponent<UISprite>().width = PreLoadGame.Instance.trLevels.FindChild("imgLevel").FindChild("level").GetComponent<UISprite>().width;
	}

	public void CloseNoEnergy() {
		trNoEnergy.gameObject.SetActive(false);
	}

	/// <summary>
	/// Formats elapsed seconds as minutes and zero-padded seconds; e.g. 125.7 s gives min 2 and sec
	/// 5, shown as "2:05".
	/// </summary>
	void Update() {
		if (bRunRandomGame) {
			_timerRandomGame += Time.deltaTime;
			int min = Mathf.FloorToInt(_timerRandomGame / 60);
			int sec = Mathf.FloorToInt(_timerRandomGame - min * 60);
			txtRandomTimer.text = string.Format("{0:0}:{1:00}", min, sec);
		}
	}

	/// <summary>
	/// Configures the shared form. isTable true shows the player's avatar, the seats and their
	/// "select" markers for creating a table; false shows only the info block for a search. It also
	/// resets _numPlRandom to the default for the game type.
	/// </summary>
	private void SetNumPlayers(Transform tr, bool isTable) {
		Transform myAva = tr.FindChild("myAva");
		UITexture myAvaTex = myAva.FindChild("ava").GetComponent<UITexture>();
		myAvaTex.mainTexture = ProfilePage.Instance._uiAva.mainTexture;

		myAva.gameObject.SetActive(isTable);
		tr.FindChild("title01").gameObject.SetActive(isTable);
		tr.FindChild("imageVS").gameObject.SetActive(isTable);

		Transform pl2 = tr.FindChild("Pl_02");
		Transform pl3 = tr.FindChild("Pl_03");
		Transform pl4 = tr.FindChild("Pl_04");

		pl2.gameObject.SetActive(isTable);
		pl2.FindChild("select").gameObject.SetActive(isTable);
		pl3.gameObject.SetActive(isTable);
		pl4.gameObject.SetActive(isTable);

		tr.FindChild("Info").gameObject.SetActive(!isTable);

		// The bet widget sits lower in table mode to leave room for the seat row.
		_bet.SetActive(true); //для закрытия бага с невидимой ставкой (после случайной игры) и для корректного отображения при переоткрытии
		_bet.transform.localPosition = new Vector3(0f, isTable ? -235f : -135f, 0f);

		// Two-player games: seats 3 and 4 are hidden in both modes and the count is 2.
		if (GlobalData.game_ss_type == 1 ||
			GlobalData.game_ss_type == 2 || //1/2
			GlobalData.game_ss_type == 3 ||
			GlobalData.game_ss_type == 4 ||
			GlobalData.game_ss_type == 5 ||
			GlobalData.game_ss_type == 6 ||
			GlobalData.game_ss_type == 7 || //1/2
			GlobalData.game_ss_type == 8 ||
			GlobalData.game_ss_type == 17 ||
			GlobalData.game_ss_type == 20)
		{
			pl3.gameObject.SetActive(false);
			pl4.gameObject.SetActive(false);
			_numPlRandom = 2;
		}
		else if (GlobalData.game_ss_type == 13 || GlobalData.game_ss_type == 15) //bridge//king
		{
			// Four-player games keep every seat preselected in table mode, and both click handlers
			// refuse toggles for these two types, so the count stays 4.
			pl2.FindChild("select").gameObject.SetActive(isTable);
			pl3.gameObject.SetActive(isTable);
			pl3.FindChild("select").gameObject.SetActive(isTable);
			pl4.gameObject.SetActive(isTable);
			pl4.FindChild("select").gameObject.SetActive(isTable);
			_numPlRandom = 4;
		}
		else if (GlobalData.game_ss_type == 19) //preferans
		{
			// Three seats, preselected in table mode.
			pl2.FindChild("select").gameObject.SetActive(isTable);
			pl3.gameObject.SetActive(isTable);
			pl3.FindChild("select").gameObject.SetActive(isTable);
			_numPlRandom = 3;
		}
		else
		{
			// Other types default to two players; seats 3 and 4 start unmarked and the click
			// handlers can mark them to raise the count.
			pl2.FindChild("select").gameObject.SetActive(isTable);
			pl3.FindChild("select").gameObject.SetActive(false);
			pl4.FindChild("select").gameObject.SetActive(false);
			_numPlRandom = 2;
		}
	}
	
	/// <summary>
	/// Presets the slider from the chip balance, only on first opening and only with a manager;
	/// e.g. 3000 chips gives 0.32, which BetChange maps to "2.5k", and 800 chips gives 0.19, which
	/// maps to "500".
	/// </summary>
	private void BetSetMax() {
		//проверяем только при первом открывании
		if (!_betFirst || _mManager == null) {
			return;
		}
		if (_mManager._myFishkas <= 250) {
			_BetScrollBar.value = 0f;
		} else if (_mManager._myFishkas <= 500) {
			_BetScrollBar.value = 0.12f;
		} else if (_mManager._myFishkas <= 1000) {
			_BetScrollBar.value = 0.19f;
		} else if (_mManager._myFishkas <= 2500) {
			_BetScrollBar.value = 0.25f;
		} else if (_mManager._myFishkas <= 5000) {
			_BetScrollBar.value = 0.32f;
		} else if (_mManager._myFishkas <= 10000) {
			_BetScrollBar.value = 0.39f;
		} else if (_mManager._myFishkas <= 25000) {
			_BetScrollBar.value = 0.45f;
		} else if (_mManager._myFishkas <= 50000) {
			_BetScrollBar.value = 0.52f;
		} else if (_mManager._myFishkas <= 100000) {
			_BetScrollBar.value = 0.59f;
		} else {
			_BetScrollBar.value = 0.55f;
		}
	}

	/// <summary>
	/// Maps the slider position to a bet label in steps of roughly 0.065; e.g. 0.19 falls under 0.2
	/// and gives "500". The label text itself is what AddTable and PlayRandomGame send as "chips".
	/// </summary>
	public void BetChange() {
		if (_BetScrollBar.value < 0.06f) { 
			_betTxt.text = "100";
		} else if (_BetScrollBar.value < 0.13f) { 
			_betTxt.text = "250";
		} else if (_BetScrollBar.value < 0.2f) {
			_betTxt.text = "500";
		} else if (_BetScrollBar.value < 0.26f) {
			_betTxt.text = "1k";
		} else if (_BetScrollBar.value < 0.33f) {
			_betTxt.text = "2.5k";
		} else if (_BetScrollBar.value < 0.4f) {
			_betTxt.text = "5k";
		} else if (_BetScrollBar.value < 0.46f) {
			_betTxt.text = "10k";
		} else if (_BetScrollBar.value < 0.53f) {
			_betTxt.text = "25k";
		} else if (_BetScrollBar.value < 0.6f) {
			_betTxt.text = "50k";
		} else if (_BetScrollBar.value < 0.66f) {
			_betTxt.text = "100k";
		} else if (_BetScrollBar.value < 0.73f) {
			_betTxt.text = "250k";
		} else if (_BetScrollBar.value < 0.8f) {
			_betTxt.text = "500k";
		} else if (_BetScrollBar.value < 0.86f) {
			_betTxt.text = "1m";
		} else if (_BetScrollBar.value < 0.94f) {
			_betTxt.text = "5m";
		} else if (_BetScrollBar.value > 0.94f) {
			_betTxt.text = "10m";
		}

		// From here on BetSetMax leaves the slider alone.
		_betFirst = false; //проверяем только при первом открывании?
	}

	/// <summary>
	/// Toggles an optional seat in search mode. Seat 2 is always taken, and bridge and king (13,
	/// 15) keep a fixed four. Each toggle moves the count by one; e.g. from 2, marking Pl_03 gives
	/// 3, then Pl_04 gives 4.
	/// </summary>
	public void OnClickRandomGameAva(string str) {
		if (str == "Pl_02") {
			return;
		}

		if (GlobalData.game_ss_type == 13 || GlobalData.game_ss_type == 15) {
			return;
		}

		Transform tr = tabNewGame.FindChild(str);
		Transform select = tr.FindChild("select");
		// The count is adjusted from the marker's state before it flips, so the count and the
		// markers stay in step.
		_numPlRandom = select.gameObject.activeSelf ? _numPlRandom - 1 : _numPlRandom + 1;
		select.gameObject.SetActive(!select.gameObject.activeSelf);
	}

	/// <summary>
	/// One button serves two tabs: on the new-game tab it starts a search, on the tables tab it
	/// confirms the new-table form.
	/// </summary>
	public void RunRandomGame() {
		if (tab01.activeSelf) {//---запуск случайной игры из новой игры-------------
			if (!bRunRandomGame) {
				bRunRandomGame = true;
				// A held table is left first by ExitTableRunRandom, which starts the search only
				// after an "ok" exit reply.
				StartCoroutine(_idMyTable != -1 ? ExitTableRunRandom(_idMyTable, GlobalData.game_ss_type, _numPlRandom, _betTxt.text) : PlayRandomGame(GlobalData.game_ss_type, _numPlRandom, _betTxt.text));
				_timerRandomGame = 0f;
				
				tabNewGame.FindChild("btnRun").gameObject.SetActive(false);
				tabNewGame.FindChild("btnCansel").gameObject.SetActive(true);

				_bet.SetActive(false);
				
				randomGame.FindChild("imageFind").gameObject.SetActive(true);
				randomGame.FindChild("txt").gameObject.SetActive(true);
				txtRandomTimer.text = "00:00";
				txtRandomTimer.gameObject.SetActive(true);
			}
		} else if (tab02.activeSelf) {//---случайная игра из таблиц-----------------
			_tableScroll.gameObject.SetActive(true);
			// A pending search is left first, so the table is created only after games_exit
			// succeeds.
			StartCoroutine(bRunRandomGame ? ExitRandomGameRunTable(GlobalData.game_ss_type) : AddTable(GlobalData.game_ss_type));

			randomGame.FindChild("imageFind").gameObject.SetActive(false);
			randomGame.FindChild("txt").gameObject.SetActive(false);
			txtRandomTimer.gameObject.SetActive(false);

			tabNewGame.gameObject.SetActive (false);

			tab02.transform.FindChild("btnNewTable").gameObject.SetActive(false);

			// Turns back on the table list collider that NewTable turned off while the form was
			// open.
			tab02.transform.FindChild("backTables").FindChild("panelScrollTables").GetComponent<BoxCollider>().enabled = true;
		}
	}

	/// <summary>
	/// Cancels the flow of the active tab: the running search on the new-game tab, or the open
	/// new-table form on the tables tab.
	/// </summary>
	public void CanselRandomGame() {
		_tableScroll.gameObject.SetActive(true);
		//обновить положение таблиц после вызова _tableScroll.gameObject.SetActive(true)
		_tableScroll.UpdatePosition();

		if (tab01.activeSelf) {
			tabNewGame.FindChild("btnCansel").gameObject.SetActive(false);

			randomGame.FindChild("imageFind").gameObject.SetActive(false);
			randomGame.FindChild("txt").gameObject.SetActive(false);
			txtRandomTimer.gameObject.SetActive(false);

			_bet.SetActive(true);
			
			// The flags are cleared without waiting for the exit reply, so a PlayRandomGame reply
			// of "ok" arriving later finds bRunRandomGame false and exits instead of polling.
			StartCoroutine(ExitFromRandomGame());
			bRunRandomGame = false;
			bCheckGame = false;
		} else if (tab02.activeSelf) {
			//перезагружаем вкладку
			OpenTab(ico02.name);

			tab02.transform.FindChild("btnNewTable").gameObject.SetActive(true);

			tab02.transform.FindChild("backTables").FindChild("panelScrollTables").GetComponent<BoxCollider>().enabled = true;
		}
	}
	
	/// <summary>
	/// Tells the server to drop the pending search for requestGameID. Any reply without a network
	/// error resets the search flag, requestGameID and buttons, but bCheckGame is cleared only on
	/// "ok"; a network error changes nothing.
	/// </summary>
	private IEnumerator ExitFromRandomGame() {
		if (_mManager == null) {
			yield break;
		}

		WWWForm form = new WWWForm();
		form.AddField("api", "games");
		form.AddField("api_2", "main");
		form.AddField("func", "games_exit");
		
		form.AddField("tid", _mManager.requestGameID);
		form.AddField("hash", _mManager.GetHash());
		
		WWW wwwExit = new WWW(GlobalData.URL, form);
		yield return wwwExit;
		
		if (wwwExit.error != null) {
			Debug.Log("games_exit=" + wwwExit.error);
		} else {
			if (wwwExit.text == "ok") {
				bCheckGame = false;
			}
			
			bRunRandomGame = false;
			_mManager.requestGameID = -1;
			
			tabNewGame.FindChild("btnRun").gameObject.SetActive(true);

			tab02.transform.FindChild("btnNewTable").gameObject.SetActive(true);
			_bet.SetActive(true);
		}
		
		wwwExit.Dispose();
	}

	/// <summary>
	/// Leaves the random search and, once the reply arrives without a network error, resets the
	/// search state and creates a table of gameType through AddTable.
	/// </summary>
	private IEnumerator ExitRandomGameRunTable(int gameType) {
		if (_mManager == null) {
			yield break;
		}
		
		WWWForm form = new WWWForm();
		form.AddField("api", "games");
		form.AddField("api_2", "main");
		form.AddField("func", "games_exit");
		
		form.AddField("tid", _mManager.requestGameID);
		form.AddField("hash", _mManager.GetHash());
		
		WWW wwwExit = new WWW(GlobalData.URL, form);
		yield return wwwExit;
		
		if (wwwExit.error != null) {
			Debug.Log("games_exit=" + wwwExit.error);
		} else {
			bCheckGame = false;

			bRunRandomGame = false;
			_mManager.requestGameID = -1;

			tabNewGame.FindChild("btnRun").gameObject.SetActive(true);

			tab02.transform.FindChild("btnNewTable").gameObject.SetActive(true);
			_bet.SetActive(true);

			StartCoroutine(AddTable(gameType));
		}
		
		wwwExit.Dispose();
	}

	/// <summary>
	/// Table-mode version of OnClickRandomGameAva that finds the seat under tab. It also keeps
	/// Pl_03 fixed for preference (19), whose three seats are all preselected.
	/// </summary>
	public void OnClickGameAva(string str, Transform tab) {
		if (str == "Pl_02") {
			return;
		}

		if (GlobalData.game_ss_type == 13 || GlobalData.game_ss_type == 15) {
			return;
		}

		if (str == "Pl_03" && GlobalData.game_ss_type == 19) {
			return;
		}

		Transform tr = tab.FindChild(str);
		Transform select = tr.FindChild("select");
		_numPlRandom = select.gameObject.activeSelf ? _numPlRandom - 1 : _numPlRandom + 1;
		select.gameObject.SetActive(!select.gameObject.activeSelf);
	}

	/// <summary>
	/// Stopping by name before starting keeps a single ReadingTables loop, now polling typeGame.
	/// </summary>
	public void ReadTablesList (int typeGame)
	{
		StopCoroutine ("ReadingTables");
		_gameTableReading = typeGame;
		StartCoroutine ("ReadingTables");
	}
	
	/// <summary>
	/// Requests the list every two seconds while PreLoadGame is open and _gameTableReading is set;
	/// while offline it only waits. The reply is handled later in TablesInfo.
	/// </summary>
	private IEnumerator ReadingTables ()
	{
		while (PreLoadGame.Instance.IsOpen()) {
			if (_gameTableReading == -1) {
				yield break;
			}
					
			if (GlobalData.isOnLine) {
				NetworkManager.Instance.ReadTablesList (TablesInfo, _gameTableReading);
			}
			yield return new WaitForSeconds (2);
			Debug.Log ("ReadingTables()");
		}
	}
	
	/// <summary>
	/// Parses the list reply: entries are split on ';' and fields on ','. Field 0 is the table id,
	/// 1 the seat count, 2 the seated players, 3 to 6 one user id per seat ("0" for empty), 7 the
	/// game id and 8 the bet ("0" for none). Existing rows are rewritten in order and missing ones
	/// created from the prefab.
	/// </summary>
	private void TablesInfo (object sender, AnswerWebParams sendparams)
	{
		if (sendparams.text.Length > 0) {
			string[] answers = sendparams.text.Split (new char[] { ';' });
			int i = 0;
			
			bool justAdded = false;
			
			foreach (string answer in answers) {
				string[] info = answer.Split (new char[] { ',' });
				GameObject obj = null;
				if (i < _items.Count) {
					obj = _items [i];
				} else {
					obj = NGUITools.AddChild (_tableGride.gameObject, _tableItemPrefab);
					_items.Add (obj);
					justAdded = true;
				}
				
				// The name carries the ids: JointToTable reads element 1 as the table id,
				// OnTableLookGame reads element 2 as the game id, and SelectTable matches the
				// whole name.
				obj.name = (_items.Count.ToString () + "," + info [0] + "," + info [7]);
				obj.transform.FindChild ("txtNumTable").GetComponent<UILabel> ().text = info [0];
				// Shown as seated over total, e.g. "2/4".
				obj.transform.FindChild ("txtPlayers").GetComponent<UILabel> ().text = info [2] + "/" + info [1];
				
				Transform tr = obj.transform;
				
				int tableId = int.Parse (info [0]);
				
				tr.FindChild ("btn").gameObject.SetActive (true);
				
				// The button is chosen in this order: the player's own table, a full table while
				// idle, any other table while seated (button hidden), then an open table while
				// idle, each with its own label.
				if (_idMyTable == tableId) {
					tr.FindChild ("btn").FindChild ("txt").GetComponent<UILabel> ().text = "Встать";
				} else if (info [2] == info [1] && _idMyTable == -1) {
					obj.transform.FindChild ("btn").FindChild ("txt").GetComponent<UILabel> ().text = "Смотреть";
				} else if (_idMyTable != -1) {
					tr.FindChild ("btn").gameObject.SetActive (false);
				} else if (_idMyTable == -1) {
					tr.FindChild ("btn").FindChild ("txt").GetComponent<UILabel> ().text = "Сесть";
				}
				
				// A nonzero bet hides the no-bet text and shows the amount next to the bet icon; a
				// zero bet clears the amount.
				if (info [8] != "0") {
					tr.FindChild ("txtBet").gameObject.SetActive (false);
					tr.FindChild ("icoBet").gameObject.SetActive (true);
					tr.FindChild ("numBet").GetComponent<UILabel> ().text = info [8];
				} else {
					tr.FindChild ("txtBet").gameObject.SetActive (true);
					tr.FindChild ("icoBet").gameObject.SetActive (false);
					tr.FindChild ("numBet").GetComponent<UILabel> ().text = string.Empty;
				}
				
				//выбор доступных разделов
				int numCp = int.Parse (info [1]) - 1;
				// numCp is the last seat index: with 4 seats it is 3 and all four seat children,
				// named "0" to "3", show; with 2 it is 1, and empty seats 2 and 3 are hidden.
				for (int j = 0; j < 4; j++) {
					if (info [3 + j] != "0") {
						int idUser = int.Parse (info [3 + j]);
						UserData uData = _mManager.GetUser (idUser);
						tr.FindChild (j.ToString ()).gameObject.SetActive (true);
						
						// id -1 means the user is not cached. The row is filled later by
						// ReadUserInfo, keyed by the seat index the server sends back.
						if (uData.id == -1) {
							NetworkManager.Instance.UserGetInfo (ReadUserInfo, idUser, tr, j);
						} else {
							// Only the part of the login before the first space is shown.
							string[] logParse = uData.login.Split (' ');
							tr.FindChild (j.ToString ()).FindChild ("login").GetComponent<UILabel> ().text = logParse [0];
							
							Texture2D ava = _mManager.GetAva (uData.id);
							UITexture txtAva = tr.FindChild (j.ToString ()).GetComponentInChildren<UITexture> ();
							if (txtAva != null) {
								txtAva.transform.name = uData.id.ToString ();

								// A cached texture is used at once; otherwise LoadAva downloads it
								// and caches it under the user id.
								if (ava != null) {
									txtAva.mainTexture = ava;
								} else {
									StartCoroutine (LoadAva (uData.strAvaPath, uData.id, uData.login, txtAva.transform));
								}
							}
						}
					} else {
						// Empty seats within capacity get the empty-seat label and the _icoNoOne
						// placeholder, and the avatar object is renamed back to "ava" so it no
						// longer carries a user id.
						if (j > numCp) {
							tr.FindChild (j.ToString ()).gameObject.SetActive (false);
						} else {
							tr.FindChild (j.ToString ()).gameObject.SetActive (true);
							tr.FindChild (j.ToString ()).FindChild ("login").GetComponent<UILabel> ().text = "пусто";
							
							//чистим аватарку матроса
							UITexture txtAva = tr.FindChild (j.ToString ()).GetComponentInChildren<UITexture> ();
							if (txtAva != null) {
								txtAva.mainTexture = _icoNoOne;
								txtAva.transform.name = "ava";
							}
						}
					}
				}
				
				i++;
			
				//убираем пропавшие столы
				if (_items.Count > answers.Length) {
					// Removes rows from the end until _items is no longer longer than the reply;
					// e.g. 5 rows and 3 entries delete the last 2. Each object is destroyed 0.1 s
					// later, while its list entry is dropped at once.
					int count = _items.Count - answers.Length;
					for (int j = 0; j < count; j++) {
						try {
							Destroy (_items [_items.Count - 1].gameObject, .1f);
						} catch (System.Exception e) {
							Debug.Log ("can't del table: " + e.Message);
						}
						_items.RemoveAt (_items.Count - 1);
					}
					
					// Shrinking the list also counts as a layout change.
					justAdded = true;
				}
				
				// Grid and scroll are reset only when rows were added or removed, so a plain
				// refresh keeps the scroll position.
				if (justAdded) {
					_tableGride.Reposition ();
					_tableScroll.ResetPosition ();
				}
			}
		}
		
		// An empty reply with rows on screen clears the whole list.
		if (sendparams.text.Length == 0 && _items.Count != 0) {
			ClearTableList ();
			_items.Clear ();
		}
	}

	//---Создание нового стола---------------------------------------------------------
	public void NewTable() {
		_tableScroll.gameObject.SetActive(false); //скрываем таблицу чтоб избежать бага с ghost столами (нужно только в этом месте)

		// With no seat held, opens the shared form in table mode with every per-game panel hidden.
		// The table list collider stays off until RunRandomGame or CanselRandomGame turns it back
		// on.
		if (_idMyTable == -1) {
			randomGame.gameObject.SetActive (false);
			cornerGame.gameObject.SetActive (false);
			chessGame.gameObject.SetActive (false);
			nardsShot.gameObject.SetActive (false);
			nardsLong.gameObject.SetActive (false);
			dominoGame.gameObject.SetActive (false);
			mahjongGame.gameObject.SetActive (false);
			deberchGame.gameObject.SetActive (false);
			belotGame.gameObject.SetActive (false);
			foolClasicGame.gameObject.SetActive (false);
			foolTransferGame.gameObject.SetActive (false);
			thousandGame.gameObject.SetActive (false);
			pineapple.gameObject.SetActive (false);
			preferanceGame.gameObject.SetActive (false);
			kingGame.gameObject.SetActive (false);
			bridgeGame.gameObject.SetActive (false);

			HideConvention();

			SetNumPlayers(randomGame, true);
			randomGame.gameObject.SetActive (true);
			TweenScale tweenScale = randomGame.GetComponent<TweenScale>();
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
			tabNewGame.gameObject.SetActive (true);

			tabNewGame.FindChild("btnCansel").gameObject.SetActive (true); //тут только отменить

			tab02.transform.FindChild("btnNewTable").gameObject.SetActive(false);
			
			tab02.transform.FindChild("backTables").FindChild("panelScrollTables").GetComponent<BoxCollider>().enabled = false;
		} else //если уже за столом то вначале покидаем его
		{
			// The form is not opened in this call; once the exit reply arrives the button has to
			// be pressed again.
			StartCoroutine (ExitTable (_idMyTable));
		}
	}

	/// <summary>
	/// Expands or collapses one game's options panel based on the current height of its "back"
	/// child. Above 0.5 it collapses and the arrow icon turns back; below 0.5 it is activated and
	/// grows with the icon rotated by -90 degrees. At exactly 0.5 nothing changes.
	/// </summary>
	public void Convention(Transform tr) {
		TweenScale ts = tr.FindChild("back").GetComponent<TweenScale>();
		if (ts.transform.localScale.y > 0.5f) {
			ts.PlayReverse();
			tr.FindChild("ico").localEulerAngles = new Vector3(0f, 0f, 0f);
		} else if (ts.transform.localScale.y < 0.5f) {
			tr.FindChild("back").gameObject.SetActive(true);
			ts.ResetToBeginning();
			ts.PlayForward();
			tr.FindChild("ico").localEulerAngles = new Vector3(0f, 0f, -90f);
		}

		// Remembered whichever way the panel went, for HideConvention.
		_trConvention = tr;
	}

	//скрыть открытую вкладку (если была открыта)
	private void HideConvention() {
		// HideConvention collapses the panel only when it is at least half expanded, and forgets
		// it in every case.
		if (_trConvention == null) {
			return;
		}
		TweenScale ts = _trConvention.FindChild("back").GetComponent<TweenScale>();
		if (ts.transform.localScale.y > 0.5f) {
			ts.PlayReverse();
			_trConvention.FindChild("ico").localEulerAngles = new Vector3(0f, 0f, 0f);
		}
		_trConvention = null;
	}

	/// <summary>
	/// Only a collapse, which ends with a height near 0, deactivates the panel; an expand leaves it
	/// active.
	/// </summary>
	public void EndConventionTweenScale(Transform tr) {
		TweenScale ts = tr.GetComponent<TweenScale>();
		//значение в этом месте два варианта: 1 и 0 (при нажатии в разное время немного отличается)
		if (ts.transform.localScale.y < 0.2f) {
			tr.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Reads the current game's options panel, encodes it as "key,value" pairs joined by ';', and
	/// posts stols/create with the seat count and bet. On "ok,&lt;id&gt;" the new table becomes
	/// _idMyTable and IsStartGame polls for the match.
	/// </summary>
	private IEnumerator AddTable (int gameType)
	{
		if (_mManager == null) {
			yield break;
		}
		
		string gParams = string.Empty;
		// Picks the options panel from the game type; any type not listed, 13 included, falls
		// through to bridgeGame.
		Transform tr = (
		                GlobalData.game_ss_type == 1  ||
		                GlobalData.game_ss_type == 2  ||
		                GlobalData.game_ss_type == 3  ||
		                GlobalData.game_ss_type == 4  ||
		                GlobalData.game_ss_type == 5  ||
		                GlobalData.game_ss_type == 17 ? chessGame :
		                GlobalData.game_ss_type == 6 ? cornerGame :
		                GlobalData.game_ss_type == 7 ? nardsShot :
		                GlobalData.game_ss_type == 8 ? nardsLong :
		                GlobalData.game_ss_type == 18 ? dominoGame :
		                GlobalData.game_ss_type == 16 ? mahjongGame :
		                GlobalData.game_ss_type == 11 ? deberchGame :
		                GlobalData.game_ss_type == 12 ? belotGame : 
		                GlobalData.game_ss_type == 9 ? foolClasicGame : 
		                GlobalData.game_ss_type == 10 ? foolTransferGame :
						GlobalData.game_ss_type == 14 ? thousandGame : //1000
						GlobalData.game_ss_type == 20 ? pineapple :
						GlobalData.game_ss_type == 19 ? preferanceGame : //преферанс
		                GlobalData.game_ss_type == 15 ? kingGame : bridgeGame);
		// Branches compare GameObject names, so each game panel needs a distinct name or an
		// earlier branch takes it.
		if (tr.name == chessGame.name || tr.name == cornerGame.name) {
			bool corner = tr.name == cornerGame.name;
			tr = tr.name == chessGame.name ? chessGame.FindChild("btnConventions").FindChild("back") : cornerGame.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			UIPopupList select = tr.FindChild("listMatches").GetComponent<UIPopupList>();
			// Popup choices are sent as 1-based positions, and a value missing from items gives 0.
			// For chess with rating on, the second match item, the first time item, 10 in the
			// field, the first color and no swap, gParams becomes "1,1;2,2;3,1;4,10;5,1;6,0".
			int listMatches = select.items.IndexOf(select.value) + 1;
			select = tr.FindChild("listTimes").GetComponent<UIPopupList>();
			int controlTime = select.items.IndexOf(select.value) + 1;
			// int.Parse throws on an empty or non-numeric field, which ends the coroutine before
			// any request is sent.
			int time = int.Parse(tr.FindChild("chatTxt").GetComponent<UIInput>().value);
			select = tr.FindChild("listColors").GetComponent<UIPopupList>();
			int colorFig = select.items.IndexOf(select.value) + 1;
			int changeColor = tr.FindChild("btnChangeColor").GetComponent<UIToggle>().value ? 1 : 0;
			 
			gParams = ("1," + raiting + ";2," + listMatches + ";3," + controlTime + ";4," + time + ";5,"
			          + colorFig + ";6," + changeColor); 
			
			// Corners adds a seventh pair for the placement choice.
			if (corner) {
				select = tr.FindChild("listPlasement").GetComponent<UIPopupList>();
				int listPlasement = select.items.IndexOf(select.value) + 1;
				gParams = gParams + ";7," + listPlasement;
			}
		} else if (tr.name == nardsLong.name) {
			tr = nardsLong.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			UIPopupList select = tr.FindChild("listMatches").GetComponent<UIPopupList>();
			int listMatches = select.items.IndexOf(select.value) + 1;
			int controlTime = int.Parse(tr.FindChild("chatTxt").GetComponent<UIInput>().value);
			
			gParams = ("1," + raiting + ";2," + listMatches + ";3," + controlTime); 
		} else if (tr.name == nardsShot.name) {
			tr = nardsShot.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			UIPopupList select = tr.FindChild("listMatches").GetComponent<UIPopupList>();
			int listMatches = select.items.IndexOf(select.value) + 1;
			int controlTime = int.Parse(tr.FindChild("chatTxt").GetComponent<UIInput>().value);
			int dDouble = tr.FindChild("btnDouble").GetComponent<UIToggle>().value ? 1 : 0;
			
			gParams = ("1," + raiting + ";2," + listMatches + ";3," + controlTime + ";4," + dDouble);
		} else if (tr.name == bridgeGame.name) {
			tr = bridgeGame.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			int controlTime = int.Parse(tr.FindChild("txtTime").GetComponent<UIInput>().value);

			gParams = ("1," + raiting + ";2," + controlTime); 
		} else if (tr.name == kingGame.name) {
			tr = kingGame.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			int controlTime = int.Parse(tr.FindChild("txtTime").GetComponent<UIInput>().value);
			int maxTimeForStep = int.Parse(tr.FindChild("txtMaxTime").GetComponent<UIInput>().value);
			UIPopupList select = tr.FindChild("listOtbiv").GetComponent<UIPopupList>();
			int otbiv = select.items.IndexOf(select.value) + 1;
			int eralash = tr.FindChild("btnEralash").GetComponent<UIToggle>().value ? 1 : 0;
			int eralashPlus = tr.FindChild("btnEralashPlus").GetComponent<UIToggle>().value ? 1 : 0;
			select = tr.FindChild("listMatches").GetComponent<UIPopupList>();
			int boys = select.items.IndexOf(select.value) + 1;
			int kingNeeding = tr.FindChild("btnKing").GetComponent<UIToggle>().value ? 1 : 0;

			gParams = ("1," + raiting + ";2," + controlTime + ";3," + maxTimeForStep + ";4," + otbiv + ";5," + eralash + ";6,"
				+ eralashPlus + ";7," + boys + ";8," + kingNeeding); 
		} else if (tr.name == preferanceGame.name) {
			tr = preferanceGame.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			UIPopupList select = tr.FindChild("listMatches").GetComponent<UIPopupList>();
			int typeOfTime = select.items.IndexOf(select.value) + 1;
			int controlTime = int.Parse(tr.FindChild("txtTime").GetComponent<UIInput>().value);
			
			gParams = ("1," + raiting + ";2," + typeOfTime + ";3," + controlTime);
		} else if (tr.name == pineapple.name) { //паина - слопало, лучшее, хуже - как преферанс
			tr = pineapple.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			int controlTime = int.Parse(tr.FindChild("txtTime").GetComponent<UIInput>().value);
			
			gParams = ("1," + raiting + ";2," + controlTime);
		} else if (tr.name == thousandGame.name) {
			tr = thousandGame.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			int controlTime = int.Parse(tr.FindChild("txtTime").GetComponent<UIInput>().value);
			int reservTime = int.Parse(tr.FindChild("txtMaxTime").GetComponent<UIInput>().value);
			UIPopupList select = tr.FindChild("listMatches").GetComponent<UIPopupList>();
			int typeOfPart = select.items.IndexOf(select.value) + 1;
			int goldCircle = tr.FindChild("btnGoldCircle").GetComponent<UIToggle>().value ? 1 : 0;
			int twoOnBarrel = tr.FindChild("btnTwoOnBarrel").GetComponent<UIToggle>().value ? 1 : 0;
			select = tr.FindChild("listFill").GetComponent<UIPopupList>();
			int listFill = select.items.IndexOf(select.value) + 1;

			gParams = ("1," + raiting + ";2," + controlTime + ";3," + reservTime + ";4,"
			           + typeOfPart + ";5," + goldCircle + ";6," + twoOnBarrel + ";7,"
			           + listFill); 
		} else if (tr.name == deberchGame.name) {
			tr = deberchGame.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			UIPopupList select = tr.FindChild("listMatches").GetComponent<UIPopupList>();
			int typeOfPart = select.items.IndexOf(select.value) + 1;
			int controlTime = int.Parse(tr.FindChild("txtTime").GetComponent<UIInput>().value);
			int mars = tr.FindChild("btnMars").GetComponent<UIToggle>().value ? 1 : 0;
			int isDouble = tr.FindChild("btnDouble").GetComponent<UIToggle>().value ? 1 : 0;
			int fourSevents = tr.FindChild("btnFour7").GetComponent<UIToggle>().value ? 1 : 0;
			
			gParams = ("1," + raiting + ";2," + typeOfPart + ";3," + controlTime + ";4," + mars + ";5,"
				+ isDouble + ";6," + fourSevents); 
		} else if (tr.name == belotGame.name) {
			tr = belotGame.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			UIPopupList select = tr.FindChild("listMatches").GetComponent<UIPopupList>();
			int typeOfPart = select.items.IndexOf(select.value) + 1;
			int controlTime = int.Parse(tr.FindChild("txtTime").GetComponent<UIInput>().value);
			int mars = tr.FindChild("btnMars").GetComponent<UIToggle>().value ? 1 : 0;
			int doezd = tr.FindChild("btnDoezd").GetComponent<UIToggle>().value ? 1 : 0;
			int kapo = tr.FindChild("btnKapo").GetComponent<UIToggle>().value ? 1 : 0;

			gParams = ("1," + raiting + ";2," + typeOfPart + ";3," + controlTime + ";4,"
				+ mars + ";5," + doezd + ";6," + kapo); 
		} else if (tr.name == foolClasicGame.name) {
			tr = foolClasicGame.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			UIPopupList select = tr.FindChild("listMatches").GetComponent<UIPopupList>();
			int typeOfPart = select.items.IndexOf(select.value) + 1;
			select = tr.FindChild("listNumGames").GetComponent<UIPopupList>();
			int numOfMatch = select.items.IndexOf(select.value) + 1;
			select = tr.FindChild("listTimes").GetComponent<UIPopupList>();
			int typeOfTime = select.items.IndexOf(select.value) + 1;
			int controlTime = int.Parse(tr.FindChild("txtTime").GetComponent<UIInput>().value);

			gParams = ("1," + raiting + ";2," + typeOfPart + ";3,"
				+ numOfMatch + ";4," + typeOfTime + ";5," + controlTime); 
		} else if (tr.name == foolTransferGame.name) {
			tr = foolTransferGame.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			UIPopupList select = tr.FindChild("listNumGames").GetComponent<UIPopupList>();
			int numGames = select.items.IndexOf(select.value) + 1;
			select = tr.FindChild("listTimes").GetComponent<UIPopupList>();
			int typeOfControlTime = select.items.IndexOf(select.value) + 1;
			int controlTime = int.Parse(tr.FindChild("txtTime").GetComponent<UIInput>().value);
			
			gParams = ("1," + raiting + ";2," + numGames + ";3,"
			           + typeOfControlTime + ";4," + controlTime); 
		} else if (tr.name == dominoGame.name) {
			tr = dominoGame.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			UIPopupList select = tr.FindChild("listMatches").GetComponent<UIPopupList>();
			int typeGame = select.items.IndexOf(select.value) + 1;
			select = tr.FindChild("listNumGames").GetComponent<UIPopupList>();
			int numGames = select.items.IndexOf(select.value) + 1;
			select = tr.FindChild("listTimes").GetComponent<UIPopupList>();
			int controlTime = select.items.IndexOf(select.value) + 1;
			int time = int.Parse(tr.FindChild("txtTime").GetComponent<UIInput>().value);
			select = tr.FindChild("listLenthOfMatch").GetComponent<UIPopupList>();
			int listLenthOfMatch = select.items.IndexOf(select.value) + 1;
			int bonus6x6 = tr.FindChild("btnBonus").GetComponent<UIToggle>().value ? 1 : 0;
			int fish = tr.FindChild("btnFish").GetComponent<UIToggle>().value ? 1 : 0;
			int rule13 = tr.FindChild("btnRule13").GetComponent<UIToggle>().value ? 1 : 0;
			int firstInDouble = tr.FindChild("btnFirstInDouble").GetComponent<UIToggle>().value ? 1 : 0;
			int iDouble = tr.FindChild("btnDouble").GetComponent<UIToggle>().value ? 1 : 0;
			
			gParams = ("1," + raiting + ";2," + typeGame + ";3," + numGames
			           + ";4," + controlTime + ";5," + time + ";6," + listLenthOfMatch
			           + ";7," + bonus6x6 + ";8," + fish + ";9,"
			           + rule13 + ";10," + firstInDouble + ";11," + iDouble); 
		} else if (tr.name == mahjongGame.name) {
			tr = mahjongGame.FindChild("btnConventions").FindChild("back");
			int raiting = tr.FindChild("btnRating").GetComponent<UIToggle>().value ? 1 : 0;
			UIPopupList select = tr.FindChild("listMatches").GetComponent<UIPopupList>();
			int typeGame = select.items.IndexOf(select.value) + 1;
			select = tr.FindChild("listRules").GetComponent<UIPopupList>();
			int typeRules = select.items.IndexOf(select.value) + 1;
			int time = int.Parse(tr.FindChild("txtTime").GetComponent<UIInput>().value);
			int timeR = int.Parse(tr.FindChild("txtTimeR").GetComponent<UIInput>().value);
			int timeGrap = int.Parse(tr.FindChild("txtTimeGrap").GetComponent<UIInput>().value);
			int timeHouse = int.Parse(tr.FindChild("txtTimeHouse").GetComponent<UIInput>().value);
			int iDouble = tr.FindChild("btnDouble").GetComponent<UIToggle>().value ? 1 : 0;
			int mizer = tr.FindChild("btnMizer").GetComponent<UIToggle>().value ? 1 : 0;
			
			gParams = ("1," + raiting + ";2," + typeGame + ";3," + typeRules
			           + ";4," + time + ";5," + timeR + ";6," + timeGrap + ";7,"
			           + timeHouse + ";8," + iDouble + ";9," + mizer); 
		}
		// "tid" comes from the gameType argument, while the panel above was chosen from
		// GlobalData.game_ss_type; both callers pass that same value.
		WWWForm form = new WWWForm();
		form.AddField("api", "stols");
		form.AddField("func", "create");
		form.AddField("hash", _mManager.GetHash());
		
		form.AddField("tid", gameType);
		form.AddField("cp", _numPlRandom);
		form.AddField("chips", _betTxt.text);
		form.AddField("params", gParams);
		
		WWW wwwRequest = new WWW(GlobalData.URL, form);
		yield return wwwRequest;
		
		if (wwwRequest.error != null) {
			Debug.Log("create:(" + gameType + ") :" + wwwRequest.error);
		} else {
			if (wwwRequest.text.Length > 0) {
				// Expected reply is "ok,<tableId>".
				string[] str = wwwRequest.text.Split(new char[] { ',' });
				
				if (str [0] == "ok") {
					// Clears the highlighted row so that a later JointToGame does not act on an
					// old selection.
					if (_selTable != null) {
						_selTable.transform.FindChild ("selection").gameObject.SetActive (false);
						_selTable = null;
					}
					
					_idMyTable = int.Parse (str [1]);
					tab02.transform.FindChild ("btnCancel").gameObject.SetActive (true);
					tab02.transform.FindChild ("btnNewTable").gameObject.SetActive (false);

					_tableScroll.UpdatePosition();
					
					bCheckGame = true;
					_mManager.requestGameID = gameType;
					StartCoroutine (IsStartGame (gameType, 1));
				} else if (wwwRequest.text == "energy_low") {
					Debug.Log("create:" + wwwRequest.text);
					CanselRandomGame();
					CheckFishka();
				}
			}
		}
		
		wwwRequest.Dispose ();
	}

	/// <summary>
	/// Called from a join action: returns false when nothing is selected or the list is empty,
	/// otherwise true whenever JointToTable is called, whatever it then does.
	/// </summary>
	public bool JointToGame() {
		if (_selTable == null || _items.Count == 0) {
			return false;
		}

		JointToTable(_selTable.name);

		return true;
	}
	
	/// <summary>
	/// Chooses the join path from state: leave the search and then join, join directly, or leave
	/// the held table and join the other one.
	/// </summary>
	private void JointToTable (string nameTable)
	{
		string[] name = nameTable.Split (new char[] { ',' });
		
		if (bRunRandomGame) {
			// name[1] is the table id taken from field 0 of the list entry.
			int tableId = int.Parse (name [1]);
			StartCoroutine (ExitRandomGameJoinToTable (tableId));
		} else if (_idMyTable == -1) {
			int tableId = int.Parse (name [1]);
			StartCoroutine (JoinToTable (tableId));
		} else if (_idMyTableWillbe == -1) //только если не сидит за столом (по нажатию на другой стол)
		{
			int tableIdNew = int.Parse (name [1]);
			// Clicking the table already held does nothing.
			if (tableIdNew == _idMyTable) { //клик по месту за столом - ничего делать не нужно
				return;
			}
			StartCoroutine (ExitTableToNew (_idMyTable, tableIdNew));
		}
	}
	
	/// <summary>
	/// Posts stols/add for idTable. On "ok" the seat is recorded and IsStartGame polls once a
	/// second; a low-energy reply opens the free-chips dialog, and any other reply changes nothing.
	/// </summary>
	private IEnumerator JoinToTable (int idTable)
	{
		if (_mManager == null) {
			yield break;
		}
		
		// Captured before the request, so the type polled matches the one joined even if the
		// global changes during the wait.
		int gameType = GlobalData.game_ss_type;
		
		WWWForm form = new WWWForm ();
		form.AddField ("api", "stols");
		form.AddField ("func", "add");
		form.AddField ("hash", _mManager.GetHash ());
		form.AddField ("sid", idTable);
		
		WWW www = new WWW (GlobalData.URL, form);
		yield return www;
		
		if (www.error != null) {
			Debug.Log ("add=" + www.error);
		} else {
			if (www.text == "ok") {
				_idMyTable = idTable;
				bCheckGame = true;
				_mManager.requestGameID = gameType;
				StartCoroutine (IsStartGame (gameType, 1));

				tab02.transform.FindChild ("btnCancel").gameObject.SetActive (true);
				tab02.transform.FindChild ("btnNewTable").gameObject.SetActive (false);
				_bet.SetActive(false);

				_tableScroll.UpdatePosition();
			} else if (www.text == "energy_low") {
				Debug.Log("add:" + www.text);
				CheckFishka();
			}
		}
		
		www.Dispose ();
	}
	
	/// <summary>
	/// Leaves the held table; does nothing when no seat is held.
	/// </summary>
	public void ExitFromMyTable() {
		if (_idMyTable == -1) {
			return;
		}

		StartCoroutine (ExitTable (_idMyTable));
	}
	
	/// <summary>
	/// Posts stols/exit. The leave button is hidden before the reply; only an "ok" clears the seat,
	/// stops polling through bCheckGame and brings back new-table and the bet.
	/// </summary>
	private IEnumerator ExitTable (int idTable)
	{
		if (_mManager == null) {
			yield break;
		}

		_tableScroll.gameObject.SetActive (true);
		
		tab02.transform.FindChild ("btnCancel").gameObject.SetActive (false);
		
		WWWForm form = new WWWForm ();
		form.AddField ("api", "stols");
		form.AddField ("func", "exit");
		form.AddField ("hash", _mManager.GetHash ());
		form.AddField ("sid", idTable);
		
		WWW www = new WWW (GlobalData.URL, form);
		yield return www;
		
		if (www.error != null) {
			Debug.Log ("exit=" + www.error);
		} else {
			if (www.text == "ok") {
				_idMyTable = -1;
				_mManager.requestGameID = -1;
				
				bCheckGame = false;
				
				tab02.transform.FindChild ("btnNewTable").gameObject.SetActive (true);
				_bet.SetActive(true);

				_tableScroll.UpdatePosition();
			}
		}
		
		www.Dispose ();
	}

	/// <summary>
	/// Same exit request as ExitTable; only after an "ok" does it start the random search with the
	/// arguments captured when the run button was pressed.
	/// </summary>
	private IEnumerator ExitTableRunRandom (int idTable, int tid, int numPls, string chips)
	{
		_tableScroll.gameObject.SetActive (true);
		
		tab02.transform.FindChild ("btnCancel").gameObject.SetActive (false);
		
		WWWForm form = new WWWForm ();
		form.AddField ("api", "stols");
		form.AddField ("func", "exit");
		form.AddField ("hash", _mManager.GetHash ());
		form.AddField ("sid", idTable);
		
		WWW www = new WWW (GlobalData.URL, form);
		yield return www;
		
		if (www.error != null) {
			Debug.Log ("exit=" + www.error);
		} else {
			if (www.text == "ok") {
				_idMyTable = -1;
				_mManager.requestGameID = -1;
				
				bCheckGame = false;
				
				tab02.transform.FindChild ("btnNewTable").gameObject.SetActive (true);
				_bet.SetActive(true);

				_tableScroll.UpdatePosition();

				StartCoroutine (PlayRandomGame (tid, numPls, chips));
			}
		}
		
		www.Dispose ();
	}

	/// <summary>
	/// Leaves idTable and then, in the same coroutine, posts stols/add for idNewTable. Polling
	/// restarts, at 0.5 s intervals, only if the second reply is "ok".
	/// </summary>
	private IEnumerator ExitTableToNew (int idTable, int idNewTable)
	{
		if (_mManager == null) {
			yield break;
		}

		int gameType = GlobalData.game_ss_type;

		WWWForm form = new WWWForm ();
		form.AddField ("api", "stols");
		form.AddField ("func", "exit");
		form.AddField ("hash", _mManager.GetHash ());
		form.AddField ("sid", idTable);
		
		WWW www = new WWW (GlobalData.URL, form);
		yield return www;
		
		if (www.error != null) {
			Debug.Log ("ExitTableToNew: exit=" + www.error);
		} else {
			if (www.text == "ok") {
				bCheckGame = false;
				// The old table is left even if the new one refuses the player.
				_idMyTable = -1;
				_mManager.requestGameID = -1;
				tab02.transform.FindChild ("btnCancel").gameObject.SetActive (false);
				tab02.transform.FindChild ("btnNewTable").gameObject.SetActive (true);
				_bet.SetActive(true);
				WWWForm formNew = new WWWForm ();
				formNew.AddField ("api", "stols");
				formNew.AddField ("func", "add");
				formNew.AddField ("hash", _mManager.GetHash ());
				formNew.AddField ("sid", idNewTable);
				
				WWW wwwNew = new WWW (GlobalData.URL, formNew);
				yield return wwwNew;
				
				if (wwwNew.error != null) {
					Debug.Log ("ExitTableToNew add=" + wwwNew.error);
				} else {
					if (wwwNew.text == "ok") {
						_idMyTableWillbe = -1;
						_idMyTable = idNewTable;
						bCheckGame = true;
						_mManager.requestGameID = gameType;
						StartCoroutine (IsStartGame (gameType, .5f));
						
						tab02.transform.FindChild ("btnCancel").gameObject.SetActive (true);
						tab02.transform.FindChild ("btnNewTable").gameObject.SetActive (false);
						_bet.SetActive(false);

						_tableScroll.UpdatePosition();
					}
				}
				wwwNew.Dispose ();
			}
		}
		
		www.Dispose ();
	}

	/// <summary>
	/// Leaves the random search, then joins idTable through JoinToTable. Unlike ExitFromRandomGame,
	/// any reply without a network error clears both flags.
	/// </summary>
	private IEnumerator ExitRandomGameJoinToTable (int idTable)
	{
		if (_mManager == null) {
			yield break;
		}
		
		WWWForm form = new WWWForm ();
		form.AddField ("api", "games");
		form.AddField ("api_2", "main");
		form.AddField ("func", "games_exit");
		
		form.AddField ("tid", _mManager.requestGameID);
		form.AddField ("hash", _mManager.GetHash ());
		
		WWW wwwExit = new WWW (GlobalData.URL, form);
		yield return wwwExit;
		
		if (wwwExit.error != null) {
			Debug.Log ("games_exit=" + wwwExit.error);
		} else {

			bRunRandomGame = false;
			bCheckGame = false;

			_mManager.requestGameID = -1;
			
			tabNewGame.FindChild ("btnRun").gameObject.SetActive (true);
			
			tab02.transform.FindChild ("btnNewTable").gameObject.SetActive (true);
			_bet.SetActive(true);

			//выходим и входим в таблицу
			StartCoroutine (JoinToTable (idTable));
		}
		
		wwwExit.Dispose ();
	}
	
	/// <summary>
	/// Guest viewing is open to admins and pro accounts only; others get the purchase panel and
	/// false. With a row selected and no seat held, element 2 of the row name is the game id; 0
	/// means no game is running at that table, so nothing starts but true is still returned.
	/// </summary>
	public bool OnTableLookGame ()
	{
		bool res = false;
		
		if (_mManager.IsAdmin() || _mManager._proAcc) {
			if (_idMyTable == -1 && _selTable != null) {
				string[] name = _selTable.name.Split (new char[]{','});
				int idGame = int.Parse (name [2]);
				if (idGame != 0) {
					StartCoroutine (InitGuest (idGame));
				} else {
					Debug.Log ("idGame=0");
				}
				res = true;
			}
		} else {
			PanelProAccBuy.SetActive (true);
		}
		
		return res;
	}
	
	/// <summary>
	/// Requests guest data with "api_2" set to the game type number rather than "main". A non-empty
	/// reply is handed to RunGame as guest data, with the game id stored in
	/// GlobalData.game_ss_idnt.
	/// </summary>
	private IEnumerator InitGuest (int idGame)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("api", "games");
		form.AddField ("api_2", GlobalData.game_ss_type);
		form.AddField ("func", "init_guest");
		form.AddField ("hash", _mManager.GetHash ());
		form.AddField ("gid", idGame);
		
		WWW wwwRequest = new WWW (GlobalData.URL, form);
		yield return wwwRequest;
		
		if (wwwRequest.error != null) {
			Debug.Log ("init_guest:(" + idGame + ") :" + wwwRequest.error);
		} else {
			if (wwwRequest.text.Length > 0) {
				_mManager.requestGameID = GlobalData.game_ss_type;
				GlobalData.game_ss_idnt = idGame;
				RunGame (_mManager.requestGameID, wwwRequest.text, BaseGame.ENTER_STATUS.Guest);
				Debug.Log ("init_guest=" + wwwRequest.text);
			} else {
				Debug.Log ("init_guest=" + wwwRequest.text);
			}
		}
		wwwRequest.Dispose ();
	}
	
	/// <summary>
	/// Highlights the row whose name equals nameTable and unhighlights the previous one. If several
	/// rows share the name the last one ends up selected; a name that matches none keeps the old
	/// selection.
	/// </summary>
	public void SelectTable (string nameTable)
	{
		foreach (GameObject item in _items.Where(item => item.name == nameTable)) {
            if (_selTable != null) {
                _selTable.transform.FindChild ("selection").gameObject.SetActive (false);
            }
			_selTable = item;
			_selTable.transform.FindChild ("selection").gameObject.SetActive (true);
		}
	}
	
	/// <summary>
	/// Destroys every grid child with a 0.1 s delay and empties _items at once; returns early when
	/// the grid reference is null.
	/// </summary>
	private void ClearTableList ()
	{
		if (_tableGride == null) {
			return;
		}
		
		foreach (Transform tr in _tableGride.transform) {
			Destroy (tr.gameObject, .1f);
		}
		_items.Clear ();
		_tableGride.Reposition ();
		_tableScroll.ResetPosition ();
	}

	/// <summary>
	/// Starts random matchmaking of gameType with numPls seats and the chips bet. A search
	/// cancelled before the "ok" reply is left at once instead of polled.
	/// </summary>
	private IEnumerator PlayRandomGame (int gameType, int numPls, string chips)
	{
		if (_mManager == null) {
			yield break;
		}
		
		WWWForm form = new WWWForm ();
		form.AddField ("api", "games");
		form.AddField ("api_2", "main");
		form.AddField ("func", "games_go");
		
		form.AddField ("hash", _mManager.GetHash ());
		form.AddField ("tid", gameType);
		form.AddField ("cp", numPls);
		form.AddField ("chips", chips);
		
		WWW wwwRequest = new WWW (GlobalData.URL, form);
		yield return wwwRequest;
		
		if (wwwRequest.error != null) {
			Debug.Log ("gameType:(" + gameType + ") :" + wwwRequest.error);
			// A network error ends the search state but leaves the buttons as RunRandomGame set
			// them.
			_mManager.requestGameID = -1;
			bRunRandomGame = false;
		} else if (wwwRequest.text == "ok") {
			_mManager.requestGameID = gameType;
			if (bRunRandomGame) {
				bCheckGame = true;
				StartCoroutine (IsStartGame (GlobalData.game_ss_type, 1));
			} else {
				StartCoroutine (ExitFromRandomGame ());
			}
		} else {
			// Any reply other than "ok", low energy included, closes the search through
			// CanselRandomGame.
			if (wwwRequest.text == "energy_low") {
				CheckFishka();				
			}
			CanselRandomGame ();
		}
		
		wwwRequest.Dispose ();
	}
	
	/// <summary>
	/// Checks every waitTime seconds whether the game of type id has started, so the first check
	/// comes only after one wait. "ok" starts the game, a network error stops polling, and any
	/// other reply keeps the loop going until bCheckGame is cleared elsewhere.
	/// </summary>
	private IEnumerator IsStartGame (int id, float waitTime)
	{
		if (_mManager == null) {
			yield break;
		}
		
		while (bCheckGame) {
			yield return new WaitForSeconds (waitTime);
			Debug.Log ("IsStartGame");

			WWWForm form = new WWWForm ();
			form.AddField ("api", "games");
			form.AddField ("api_2", "main");
			form.AddField ("func", "games_check");
			
			form.AddField ("hash", _mManager.GetHash ());
			form.AddField ("tid", id);
			
			WWW wwwWait = new WWW (GlobalData.URL, form);
			yield return wwwWait;
			
			if (wwwWait.error != null) { 
				Debug.Log ("games_check Error: " + wwwWait.error);
				bCheckGame = false;
			} else {
				if (wwwWait.text == "ok") {
					RunGame(id, string.Empty, BaseGame.ENTER_STATUS.Player);
					bCheckGame = false;
				}
			}
			wwwWait.Dispose ();
		}
	}

	/// <summary>
	/// The preloader is closed and the page reset first; then StopAllCoroutines ends every
	/// coroutine on this component, including table polling, avatar loads and the chip countdown,
	/// before MainManager starts the game.
	/// </summary>
	private void RunGame (int idType, string strGuestData, BaseGame.ENTER_STATUS entrStatus)
	{
		PreLoadGame.Instance.ClosePreLoad ();
		ClearInfo ();
		StopAllCoroutines ();
		
		// Maps the server type numbers to GAME_TYPE; a number not listed starts no game, although
		// the page has already been reset.
		if (idType == 1) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Chess, 0.0f, strGuestData, entrStatus);
		} else if (idType == 2) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.ChessGiveaway, 0.0f, strGuestData, entrStatus);
		} else if (idType == 3) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Checkers, 0.0f, strGuestData, entrStatus);
		} else if (idType == 4) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.CheckersGiveaway, 0.0f, strGuestData, entrStatus);
		} else if (idType == 5) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.CheckersTwoSteps, 0.0f, strGuestData, entrStatus);
		} else if (idType == 17) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Reversi, 0.0f, strGuestData, entrStatus);
		} else if (idType == 6) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Corners, 0.0f, strGuestData, entrStatus);
		} else if (idType == 7) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.BackgammonShort, 0.0f, strGuestData, entrStatus);
		} else if (idType == 8) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Backgammon, 0.0f, strGuestData, entrStatus);
		} else if (idType == 9) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.FoolClassic, 0.0f, strGuestData, entrStatus);
		} else if (idType == 10) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.FoolTransfer, 0.0f, strGuestData, entrStatus);
		} else if (idType == 18) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Domino, 0.0f, strGuestData, entrStatus);
		} else if (idType == 11) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Deberch, 0.0f, strGuestData, entrStatus);
		} else if (idType == 12) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Belot, 0.0f, strGuestData, entrStatus);
		} else if (idType == 16) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Mahjong, 0.0f, strGuestData, entrStatus);
		} else if (idType == 14) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Thousand, 0.0f, strGuestData, entrStatus);
		} else if (idType == 20) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Pineapple, 0.0f, strGuestData, entrStatus);
		} else if (idType == 19) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Preference, 0.0f, strGuestData, entrStatus);
		} else if (idType == 15) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.King, 0.0f, strGuestData, entrStatus);
		} else if (idType == 13) {
			_mManager.PlayGame (GlobalData.GAME_TYPE.Bridge, 0.0f, strGuestData, entrStatus);
		}
	}
	
	/// <summary>
	/// Asks for the free-chips status (request kind 1) and opens the no-energy panel with blank
	/// text until FishkaFreeTimer fills it.
	/// </summary>
	private void CheckFishka ()
	{
		NetworkManager.Instance.FishkaGetFree (FishkaFreeTimer, 1);
		_txtFishkaFree.text = string.Empty;
		trNoEnergy.gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Reply is "kind;value" and replies with fewer than two parts are ignored. Kind 1 is a status:
	/// -1 unavailable, 0 ready, any other number of seconds starts the countdown. Kind 2 is a claim
	/// result: "ok", "-1", or seconds remaining.
	/// </summary>
	private void FishkaFreeTimer (object sender, AnswerWebParams sendparams)
	{
		if (string.IsNullOrEmpty (sendparams.text)) {
			return;
		}
		
		string[] answer = sendparams.text.Split (new char[] { ';' });
		if (answer.Length < 2) {
			return;
		}
		
		if (answer [0] == "1") {
			int timeLeft = int.Parse (answer [1]);
			if (timeLeft == -1) {
				_txtFishkaFree.text = "Недоступны";
				_isTimersFishkaFree = false;
			} else if (timeLeft == 0) {
				_isTimersFishkaFree = false;
				_txtFishkaFree.text = "Готово. Заберите фишки в магазине!";
			} else {
				_timeStarting = timeLeft;
				_txtFishkaFree.text = string.Empty;
				// If a countdown is already running, the new coroutine ends at once and the
				// running one continues with the updated _timeStarting.
				StartCoroutine (FishkaFreeTimerShow ());
			}
		} else if (answer [0] == "2") {
			if (answer [1] == "ok") {
				_txtFishkaFree.text = "Взяты!";
			} else if (answer [1] == "-1") {
				_txtFishkaFree.text = "Недоступны";
				_isTimersFishkaFree = false;
			} else {
				_timeStarting = int.Parse (answer [1]);
				_txtFishkaFree.text = string.Empty;
				StartCoroutine (FishkaFreeTimerShow ());
			}
		}
	}
	
	/// <summary>
	/// Counts down once a second and shows hours, minutes and seconds; e.g. 3725 becomes 3724 after
	/// the first tick and reads "01:02:04". Below 0 it shows the ready text and ends.
	/// </summary>
	private IEnumerator FishkaFreeTimerShow ()
	{
		if (_isTimersFishkaFree) {
			yield break;
		}
		
		_isTimersFishkaFree = true;
		
		while (_isTimersFishkaFree) {
			yield return new WaitForSeconds (1f);
			Debug.Log ("FishkaFreeTimerShow()");
			_timeStarting--;
			if (_timeStarting < 0) {
				_isTimersFishkaFree = false;
				_txtFishkaFree.text = "Готово. Заберите фишки в магазине!";
				yield break;
			}
			System.TimeSpan span = System.TimeSpan.FromSeconds (_timeStarting);
			_txtFishkaFree.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);
		}
	}

	/// <summary>
	/// Callback for UserGetInfo; trTable is the row passed when the request was made. A one-part
	/// reply carries no data, and a row destroyed in the meantime is skipped.
	/// </summary>
	private void ReadUserInfo (object sender, AnswerWebParams wwwGet, Transform trTable)
	{
		//0-#место; 1-id;2-логин;3-путь ава	
		string[] answer = wwwGet.text.Split (new char[]{';'});
		
		if (answer.Length == 1) {
			return;
		}

		if (trTable == null) {
			return;
		}
		
		int idUser = int.Parse (answer [1]);
		string login = answer [2];
		string strAva = answer [3];		
		string[] logParse = login.Split (' ');
		
		// answer[0] is the seat number, which is also the name of the seat child.
		trTable.FindChild (answer [0]).FindChild ("login").GetComponent<UILabel> ().text = logParse [0];
		
		UITexture txtAva = trTable.FindChild (answer [0]).GetComponentInChildren<UITexture> ();
		if (txtAva != null) {
			txtAva.transform.name = idUser.ToString ();
			
			StartCoroutine (LoadAva (strAva, idUser, login, txtAva.transform));
		}
	}
	
	/// <summary>
	/// Loads the avatar from URL2 + path into the given UITexture and caches it in MainManager. A
	/// row destroyed meanwhile gets nothing, and nothing is cached.
	/// </summary>
	private IEnumerator LoadAva (string path, int idUser, string login, Transform item)
	{
		if (string.IsNullOrEmpty (path)) {
			yield break;
		}
		
		string url = GlobalData.URL2 + path;
		WWW www = new WWW (url);
		yield return www;
		
		if (www.error != null) {
			Debug.Log ("ava: " + www.error + " url=" + url);
		} else {
			// The 100x100 size is only a starting value; LoadImageIntoTexture replaces it with the
			// image's own size.
			Texture2D text2D = new Texture2D (100, 100);
			www.LoadImageIntoTexture (text2D);
			
			if (item == null) {
				Destroy (text2D);
				www.Dispose ();
				yield break;
			}
			
			UITexture txtAva = item.GetComponent<UITexture> ();
			if (txtAva == null) {
				Debug.Log ("loadAva: txtAva == nul");
			} else {
				txtAva.mainTexture = text2D;
			}
			
			// Cached so the next TablesInfo refresh finds it through GetAva instead of downloading
			// it again.
			_mManager.AddAvaItem (idUser, path, login, text2D);
		}
		
		www.Dispose ();
	}
}
