/*
 * Drives a slide-in leaderboard page. Start builds a selectable list with one entry per game type,
 * copying icons and titles from the main menu, then picks one at random. SelectGame sets the
 * caption and preview picture and, when the numeric game type changes, asks NetworkManager for a
 * ranking. TopInfo fills the top 100 grid or the personal grid from the reply. The two tab methods
 * fetch the other list once per game type. OpenPage, Close and TweenPosFinish slide the panel in
 * and out, and a gift icon wobbles for a while unless it has been opened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TopPage : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so Instance returns whichever TopPage woke last and is null before any Awake.
	/// </summary>
	private static TopPage _instance;
	public GameObject Panel;
	private MainManager _mManager;
	private TweenPosition _tweenPos;
	/// <summary>
	/// True only while a Close slide is running, so that TweenPosFinish knows to deactivate the
	/// panel.
	/// </summary>
	private bool _bOpenClose = false;

	public GameObject PrefabItemTopGameSel;
	public UIScrollView gamesListScroll;
	public UIGrid gamesListGrid;
	public UILabel lbl_selectedGameName;
	public UISprite ImgGameType;
	
	public GameObject _btnTop100;
	public GameObject _backTop100;
	public GameObject _btnTopMy;
	public GameObject _backTopMy;
	public GameObject Middle;
	public GameObject GamesListPanel;
	private TweenAlpha tweenGamesList;	
	
	public GameObject PrefabItemStatisticTop;
	
	public UIScrollView scrollTop100;
	public UIGrid gridTop100;
	
	public UIScrollView scrollTopMy;
	public UIGrid gridTopMy;
	
	public UILabel _MyPlace;
	
	/// <summary>
	/// Whether the second tab's list has already been requested for the current game type;
	/// SelectGame clears it when the type changes.
	/// </summary>
	private bool _topBoth = false;
	
	// Gifts
	public GameObject Gift;
	/// <summary>
	/// Once OpenGifts sets this, nothing in this class sets it back to false, so the wobble and the
	/// random reselection in ShowTop stop for the rest of the session.
	/// </summary>
	private bool _GiftOpenning = false;
	public GameObject panelSuperBonus;
	
	//General
	private bool _isGamesListVisible = true;
	private List<StatisticGameItem> gamesListItems = new List<StatisticGameItem>();
	
	/// <summary>
	/// Numeric type from GlobalData.GetGameType for the loaded ranking; -1 makes the first
	/// SelectGame always send a request.
	/// </summary>
	private int _typeGame = -1;

	public static TopPage Instance
	{
		get { return _instance; }
	}
	
	void OnEnable()
	{
		UnityEngine.Analytics.Analytics.CustomEvent("TOPs page", null);		
		// A new coroutine starts on every enable, so a page enabled twice within the delays can
		// wobble twice.
		if(!_GiftOpenning)
			StartCoroutine( StopGiftMoving() );
	}
	
	/// <summary>
	/// The gift starts wobbling after 10 seconds, unless it was opened meanwhile, and stops 12
	/// seconds later.
	/// </summary>
	IEnumerator StopGiftMoving()
	{
		yield return new WaitForSeconds(10);
		if(_GiftOpenning)
			yield break;
		Gift.GetComponent<TweenRotation>().enabled = true;
		Gift.GetComponent<TweenRotation>().PlayForward();
		yield return new WaitForSeconds(12);
		Gift.GetComponent<TweenRotation>().enabled = false;
	}
	
	public void OpenGifts()
	{
		// Setting the flag before disabling the tween makes a pending StopGiftMoving coroutine
		// exit at its 10-second check instead of restarting the wobble.
		_GiftOpenning = true;
		Gift.GetComponent<TweenRotation>().enabled = false;
		panelSuperBonus.SetActive(true);	
		SoundManager.Instance.GameWin();
	}
	
	public void ShowTop()
	{
		panelSuperBonus.SetActive(false);
		// The random pick is skipped once the gift has been opened, so the last chosen game stays
		// selected.
		OpenPage ();	
		if(!_GiftOpenning)
			SelectRandomGame();
	}

	// Use this for initialization
	void Awake () {
		_instance = this;
	}
	
	void Start(){
		if (_mManager == null){
			GameObject go = GameObject.FindGameObjectWithTag("MainManager");
			if (go!=null) _mManager = go.GetComponent<MainManager>();
		}
		
		// Both tweens are cached here, so OpenPage, Close and BtnGameActionsClicked must not run
		// before Start.
		_tweenPos = Panel.GetComponent<TweenPosition>();
		
		tweenGamesList = GamesListPanel.GetComponent<TweenAlpha>();
		
		// Builds one list item for each enum value except None, in enum order.
		// MainMenuPage.Instance and its _gameBoard and _gameCards arrays must already exist. Types
		// with no branch below keep the prefab's own icon and label.
		foreach (GlobalData.GAME_TYPE gameType in System.Enum.GetValues(typeof(GlobalData.GAME_TYPE)))
		{
			if(gameType == GlobalData.GAME_TYPE.None)
				continue;
			GameObject item = NGUITools.AddChild(gamesListGrid.gameObject, PrefabItemTopGameSel);			
			StatisticGameItem sItem = item.GetComponent<StatisticGameItem>();
			sItem._gameType = gameType;
			gamesListItems.Add(sItem);
			if(gameType == GlobalData.GAME_TYPE.Chess)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameBoard[0].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameBoard[0].transform.FindChild("txt").GetComponent<UILabel>().text;
			}
			else if(gameType == GlobalData.GAME_TYPE.ChessGiveaway)
			{
				// For several games the title is copied with line breaks replaced by spaces so
				// that it fits on one line in the list.
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameBoard[10].GetComponent<UISprite>().spriteName;	
				string _name = MainMenuPage.Instance._gameBoard[10].transform.FindChild("txt").GetComponent<UILabel>().text;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = _name.Replace('\n',' ');	
			}
			else if(gameType == GlobalData.GAME_TYPE.Checkers)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameBoard[9].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameBoard[9].transform.FindChild("txt").GetComponent<UILabel>().text;
			}
			else if(gameType == GlobalData.GAME_TYPE.CheckersGiveaway)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameBoard[3].GetComponent<UISprite>().spriteName;
				string _name = MainMenuPage.Instance._gameBoard[3].transform.FindChild("txt").GetComponent<UILabel>().text;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = _name.Replace('\n',' ');
			}
			else if(gameType == GlobalData.GAME_TYPE.CheckersTwoSteps)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameBoard[1].GetComponent<UISprite>().spriteName;
				string _name = MainMenuPage.Instance._gameBoard[1].transform.FindChild("txt").GetComponent<UILabel>().text;				
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = _name.Replace('\n',' ');
			}
			else if(gameType == GlobalData.GAME_TYPE.Corners)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameBoard[2].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameBoard[2].transform.FindChild("txt").GetComponent<UILabel>().text;
			}
			else if(gameType == GlobalData.GAME_TYPE.Domino)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameBoard[4].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameBoard[4].transform.FindChild("txt").GetComponent<UILabel>().text;
			}
			else if(gameType == GlobalData.GAME_TYPE.Backgammon)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameBoard[6].GetComponent<UISprite>().spriteName;
				string _name = MainMenuPage.Instance._gameBoard[6].transform.FindChild("txt").GetComponent<UILabel>().text;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = _name.Replace('\n',' ');
			}
			else if(gameType == GlobalData.GAME_TYPE.BackgammonShort)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameBoard[7].GetComponent<UISprite>().spriteName;
				string _name = MainMenuPage.Instance._gameBoard[7].transform.FindChild("txt").GetComponent<UILabel>().text;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = _name.Replace('\n',' ');
			}
			else if(gameType == GlobalData.GAME_TYPE.Reversi)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameBoard[5].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameBoard[5].transform.FindChild("txt").GetComponent<UILabel>().text;
			}
			else if(gameType == GlobalData.GAME_TYPE.Mahjong)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameBoard[8].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameBoard[8].transform.FindChild("txt").GetComponent<UILabel>().text;
			}			
			else if(gameType == GlobalData.GAME_TYPE.Deberch)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameCards[5].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameCards[5].transform.FindChild("txt").GetComponent<UILabel>().text;
			}
			else if(gameType == GlobalData.GAME_TYPE.Belot)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameCards[6].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameCards[6].transform.FindChild("txt").GetComponent<UILabel>().text;
			}
			else if(gameType == GlobalData.GAME_TYPE.Thousand)
			{				
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameCards[4].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameCards[4].transform.FindChild("txt").GetComponent<UILabel>().text;
			}
			else if(gameType == GlobalData.GAME_TYPE.King)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameCards[1].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameCards[1].transform.FindChild("txt").GetComponent<UILabel>().text;
			}
			else if(gameType == GlobalData.GAME_TYPE.FoolClassic)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameCards[7].GetComponent<UISprite>().spriteName;
				string _name = MainMenuPage.Instance._gameCards[7].transform.FindChild("txt").GetComponent<UILabel>().text;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = _name.Replace('\n',' ');
			}
			else if(gameType == GlobalData.GAME_TYPE.FoolTransfer)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameCards[8].GetComponent<UISprite>().spriteName;
				string _name = MainMenuPage.Instance._gameCards[8].transform.FindChild("txt").GetComponent<UILabel>().text;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text =_name.Replace('\n',' ');
			}
			else if(gameType == GlobalData.GAME_TYPE.Bridge)
			{
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameCards[0].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameCards[0].transform.FindChild("txt").GetComponent<UILabel>().text;
			}
			else if(gameType == GlobalData.GAME_TYPE.Preference)
			{				
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameCards[2].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameCards[2].transform.FindChild("txt").GetComponent<UILabel>().text;
			}
			else if(gameType == GlobalData.GAME_TYPE.Pineapple)
			{		
				item.transform.FindChild("ico").GetComponent<UISprite>().spriteName = MainMenuPage.Instance._gameCards[3].GetComponent<UISprite>().spriteName;
				item.transform.FindChild("lbl").GetComponent<UILabel>().text = MainMenuPage.Instance._gameCards[3].transform.FindChild("txt").GetComponent<UILabel>().text;
			}
		}
		gamesListScroll.ResetPosition();
		gamesListGrid.Reposition();
		// The initial pick passes togglePanels false, so the games list is not animated on
		// startup.
		SelectRandomGame();
	}
	
	private void SelectRandomGame()
	{
		// Random.Range with int arguments excludes the upper bound, so the index is valid whenever
		// at least one item was built.
		int _random = Random.Range(0, gamesListItems.Count);
		SelectGame(gamesListItems[_random].lbl_name.text, gamesListItems[_random]._gameType, false);	
	}
	
	/// <summary>
	/// The menu items call this with togglePanels true, which also flips the games list via
	/// BtnGameActionsClicked. The preview sprite is chosen by family: all nine card games share one
	/// picture, and the checkers variants share another with Corners. Types outside these branches
	/// leave the previous sprite in place.
	/// </summary>
	public void SelectGame(string gameName, GlobalData.GAME_TYPE gType, bool togglePanels = true)
	{
		
		if(togglePanels)
		{		
			BtnGameActionsClicked();
		}
				
		lbl_selectedGameName.text = gameName;
		
		bool _durakPics = (gType == GlobalData.GAME_TYPE.Belot || gType == GlobalData.GAME_TYPE.Bridge || gType == GlobalData.GAME_TYPE.Deberch || gType == GlobalData.GAME_TYPE.FoolClassic || gType == GlobalData.GAME_TYPE.FoolTransfer || gType == GlobalData.GAME_TYPE.King || gType == GlobalData.GAME_TYPE.Pineapple || gType == GlobalData.GAME_TYPE.Preference || gType == GlobalData.GAME_TYPE.Thousand);
		
		if(_durakPics)
		{			
			ImgGameType.spriteName = "preDurak";
		}
		else if(gType == GlobalData.GAME_TYPE.Backgammon || gType == GlobalData.GAME_TYPE.BackgammonShort)
		{			
			ImgGameType.spriteName = "preNards";
		}
		else if(gType == GlobalData.GAME_TYPE.Reversi)
		{			
			ImgGameType.spriteName = "preReversi";
		}
		else if(gType == GlobalData.GAME_TYPE.Domino)
		{			
			ImgGameType.spriteName = "preDomino";
		}
		else if(gType == GlobalData.GAME_TYPE.Chess || gType == GlobalData.GAME_TYPE.ChessGiveaway)
		{			
			ImgGameType.spriteName = "preChess";
		}
		else if(gType == GlobalData.GAME_TYPE.Checkers || gType == GlobalData.GAME_TYPE.CheckersGiveaway || gType == GlobalData.GAME_TYPE.CheckersTwoSteps || gType == GlobalData.GAME_TYPE.Corners)
		{		
			ImgGameType.spriteName = "preChekers";
		}
		else if(gType == GlobalData.GAME_TYPE.Mahjong)
		{
			ImgGameType.spriteName = "preMajonk";
		}
		
				
		// A new request is sent only when the numeric type differs. Choosing a game that maps to
		// the same number changes only the caption and picture and keeps the loaded lists.
		int _type = GlobalData.GetGameType(gType);
		if(_type != _typeGame)
		{
			_typeGame = _type;
			_topBoth = false;
			// The place in the old game's list does not hold for the new one.
			_MyPlace.text = string.Empty;
			// _btnTop100 is visible while the personal tab is shown, so this requests list 2 in
			// that case and the top 100 list otherwise. The visible tab is refreshed first, and
			// the other tab fetches lazily.
			int _targTab = _btnTop100.activeSelf ?  2 :  1;
			NetworkManager.Instance.GetTop( new NetworkManager.NewRequestEventHandler(TopInfo), _type, _targTab );
		}		
	}	
	
	/// <summary>
	/// Handles the ranking reply. Each row holds seven ';' fields: place, numeric id, name, avatar
	/// source passed to LoadAva, level, progress and progress goal. A malformed id or number makes
	/// int.Parse or float.Parse throw partway through the loop.
	/// </summary>
	private void TopInfo(object sender, AnswerWebParams wwwGet)
	{
		string[] split = wwwGet.text.Split('|');
		
		// A reply whose first row lacks the seven row fields is treated as an error and nothing is
		// redrawn.
		if(split[0].Split(';').Length < 7)
		{
			Debug.Log("error: TopInfo");
			return;
		}
		
		// The limit of 2 splits only at the first comma, so commas later in the reply stay inside
		// the row text.
		string[] str = wwwGet.text.Split(new char[] { ',' }, 2);
		
		// The reply is "targ,row|row|...": the text before the first comma picks the tab (1 fills
		// the top 100 grid, anything else the personal grid) and the rest, commas in names
		// included, is split into rows by '|'.
		int targ = int.Parse( str[0] );	
		str = str[1].Split('|');	
		
		UIGrid grid = targ == 1 ? gridTop100 : gridTopMy;
		UIScrollView sView = targ == 1 ? scrollTop100 : scrollTopMy;
		// Snapshot of the grid's children taken before any rows are added. New rows land past its
		// end, and only the old surplus is destroyed afterwards.
		List<Transform> gridRows = grid.GetAllChildList();
		
		int it = 0;

		foreach (string s in str)
		{
			// Existing rows are reused in child order and new ones are only added when the reply
			// has more rows than the grid; extra old rows from a longer earlier reply are removed
			// below.
			Transform _item = it >= gridRows.Count ?  AddItemToTops(grid, sView).transform :  gridRows[it];
			
			string[] sItems = s.Split(';');
			_item.FindChild("txtNumber").GetComponent<UILabel>().text = sItems[0];
			_item.name =  sItems[1];
			it++;
			
			_item.FindChild("info").FindChild("lbl_name").GetComponent<UILabel>().text = sItems[2];					
							
			// The id is parsed only after it has already been used as the row's GameObject name.
			int _toID = int.Parse( sItems[1] );
									
			if( _toID == _mManager._myId)
			{	
				
				_item.FindChild("bgSelect").gameObject.SetActive(true);						
				// Only rows carrying our own id set this label.
				_MyPlace.text = "Вы на " + sItems[0];
			}
			else
			{				
				_item.FindChild("bgSelect").gameObject.SetActive(false);
			}
					
			
			// A cached avatar is used directly. Otherwise the default picture is shown now and the
			// UITexture is handed to LoadAva to be filled later.
			Texture2D _ava = _mManager.GetAva(_toID);	
			if(_ava != null)
			{
				_item.FindChild("info").FindChild("avatar").FindChild("Texture").GetComponent<UITexture>().mainTexture = _ava;
			}
			else
			{
				UITexture _avaDefault = _item.FindChild("info").FindChild("avatar").FindChild("Texture").GetComponent<UITexture>();
				_avaDefault.mainTexture = MainMenuPage.Instance._avaDefault;
				_mManager.LoadAva(sItems[3], _toID, sItems[2], false, _avaDefault);
			}		
			_item.FindChild("Level").FindChild("txtNum").GetComponent<UILabel>().text = sItems[4];				
			
			_item.FindChild("ProgressBar").FindChild("txtPercent").GetComponent<UILabel>().text = sItems[5] + "/" + sItems[6];
			// Example: fields "30" and "120" show "30/120" and fill a quarter of the bar. A goal
			// of "0" gives a division by zero in float math rather than an exception.
			_item.FindChild("ProgressBar").FindChild("fg").GetComponent<UISprite>().fillAmount = float.Parse(sItems[5]) / float.Parse(sItems[6]);
		}			
		// Removes rows left over from a longer earlier reply. For example, a grid of 100 rows
		// receiving 40 keeps the first 40 and destroys the other 60.
		for(; it < gridRows.Count; it++)
			Destroy(gridRows[it].gameObject);
		grid.Reposition();
		sView.ResetPosition();
	}
	
	/// <summary>
	/// Instantiates one ranking row from PrefabItemStatisticTop as a child of the given grid.
	/// Positioning is left to the Reposition call at the end of TopInfo.
	/// </summary>
	private GameObject AddItemToTops(UIGrid gride, UIScrollView scrollView)
	{
		return NGUITools.AddChild(gride.gameObject, PrefabItemStatisticTop);
	}
	
	public void Top100()
	{
		// The first tab click after a type change sends one request and sets the flag, and later
		// clicks only switch the visible scroll view. This covers the tab that SelectGame did not
		// fetch.
		if(!_topBoth)
		{
			_topBoth = true;
			NetworkManager.Instance.GetTop( new NetworkManager.NewRequestEventHandler(TopInfo), _typeGame, 1 );	//Top 100	
		}					
		scrollTopMy.gameObject.SetActive(false);
		scrollTop100.gameObject.SetActive(true);
		_btnTop100.SetActive(false);
		_backTop100.SetActive(true);
		_btnTopMy.SetActive(true);
		_backTopMy.SetActive(false);		
		
		SoundManager.Instance.ClickOn();
	}

	public void TopMy()
	{
		if(!_topBoth)
		{
			_topBoth = true;
			NetworkManager.Instance.GetTop( new NetworkManager.NewRequestEventHandler(TopInfo), _typeGame, 2 );
		}		
		scrollTopMy.gameObject.SetActive(true);
		scrollTop100.gameObject.SetActive(false);
		_btnTop100.SetActive(true);
		_backTop100.SetActive(false);
		_btnTopMy.SetActive(false);
		_backTopMy.SetActive(true);
		
		SoundManager.Instance.ClickOn();
	}
	
	/// <summary>
	/// The flag picks the direction. When true, the list fades from alpha 0 to 1 and Middle is
	/// hidden. When false, the list fades out and Middle is shown. The flag flips at the end, so
	/// successive clicks alternate.
	/// </summary>
	public void BtnGameActionsClicked()
	{
		if(_isGamesListVisible)
		{
			tweenGamesList.from = 0.0f;
			tweenGamesList.to = 1.0f;	
			Middle.SetActive(false);
		}
		else
		{
			tweenGamesList.from = 1.0f;
			tweenGamesList.to = 0.0f;
			Middle.SetActive(true);
		}
		// The reset is needed because PlayForward on a finished tween would otherwise not replay
		// from the new from value.
		tweenGamesList.ResetToBeginning();
		tweenGamesList.PlayForward();
		gamesListGrid.Reposition();
		gamesListScroll.ResetPosition();
		_isGamesListVisible = !_isGamesListVisible;
		
		SoundManager.Instance.OpenList();
	}

	public void OpenPage()
	{
		// Clearing the flag keeps TweenPosFinish from hiding the panel when the slide-in ends,
		// even if a Close was interrupted.
		_bOpenClose = false;
		// The panel starts one screen height up and slides down to the origin.
		Panel.transform.position = new Vector3(0, Screen.height, 0);
		_tweenPos.from = new Vector3(0, Screen.height, 0);
		_tweenPos.to = Vector3.zero;
		_tweenPos.PlayForward();
		Panel.SetActive(true);
		
		SoundManager.Instance.OpenWindow();
	}

	public void Close()
	{
		// The slide back up starts from this component's own position. Deactivating the panel is
		// left to TweenPosFinish, which checks this flag.
		_bOpenClose = true;
		_tweenPos.ResetToBeginning();
		_tweenPos.from = transform.position; 		
		_tweenPos.to = new Vector3(0, Screen.height, 0);
		_tweenPos.PlayForward();
		
		SoundManager.Instance.OpenWindow();
	}
	
	/// <summary>
	/// When this runs at the end of a position tween, it stops the tween. After a Close it also
	/// rewinds the tween and hides the panel, while after OpenPage the panel stays visible.
	/// </summary>
	public void TweenPosFinish()
	{
		_tweenPos.enabled = false;	
		if (_bOpenClose)
		{
			_bOpenClose = false;
			_tweenPos.ResetToBeginning();	
			Panel.SetActive(false);
		}
	}
}
