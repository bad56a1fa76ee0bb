using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Session keeper shared by both lobbies and the games: it lives on the object tagged
/// "MainManager" and is kept across level loads. It holds the session hash and the player's
/// numbers, answers whether the player is an admin, keeps the avatar and gift caches, passes log
/// lines to the LogsPage and starts the games.
/// </summary>
public class MainManager : MonoBehaviour
{
    public int _myId;
    public string _myLogin = string.Empty;
    public int _myFishkas;
    public bool _proAcc;
    public GlobalData.PAGES _page = GlobalData.PAGES.MainMenu;
    public BaseGame _baseGame;
    /// <summary>
    /// Game type of a tournament the player came for; -1 = none, and the menu then clears the
    /// chosen game type on start.
    /// </summary>
    public int _tournGameType = -1;
    /// <summary>
    /// The menu tab shown last: true = card games, false = table games.
    /// </summary>
    public bool _tabCardsOrTable;
    /// <summary>
    /// Game type of the search, table or game the player is in; -1 = none.
    /// </summary>
    public int requestGameID = -1;

    private string _hash = string.Empty;
    private bool _isAdmin;
    private LogsPage _logsPage;

    private readonly Dictionary<int, UserData> _users = new Dictionary<int, UserData>();
    private readonly Dictionary<int, Texture2D> _avas = new Dictionary<int, Texture2D>();
    private readonly Dictionary<int, GiftData> _gifts = new Dictionary<int, GiftData>();

    // Entry for the next game to come to life (see GameLoaded).
    private GlobalData.GAME_TYPE _enterType = GlobalData.GAME_TYPE.None;
    private string _enterData = string.Empty;
    private BaseGame.ENTER_STATUS _enterStatus = BaseGame.ENTER_STATUS.Player;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public string GetHash()
    {
        return _hash;
    }

    /// <summary>
    /// Keeps the session hash. The page lobby has no login step of its own, so there holding a
    /// hash is what puts the player online (its polls wait for isOnLine). The mobile lobby sets
    /// isOnLine from the auth reply instead, so a wrong hash keeps the player offline there.
    /// </summary>
    public void SetHash(string hash)
    {
        _hash = hash ?? string.Empty;
        if (!GlobalData.IsMobile)
            GlobalData.isOnLine = _hash.Length > 0;
    }

    // ---------------------------------------------------------------- admin

    /// <summary>
    /// Asks the server whether the player is an admin; IsAdmin answers from the latest reply
    /// ("1" = admin) and is false until one arrives.
    /// </summary>
    public void AdminChecking()
    {
        NetworkManager.Instance.IsUserAdmin(AdminAnswer);
    }

    private void AdminAnswer(object sender, AnswerWebParams answer)
    {
        _isAdmin = answer.text.Trim() == "1";
    }

    public bool IsAdmin()
    {
        return _isAdmin;
    }

    // ---------------------------------------------------------------- logs

    public void SetLogs(LogsPage logsPage)
    {
        _logsPage = logsPage;
    }

    /// <summary>
    /// A line goes to the registered LogsPage; without one it goes to the debug log.
    /// </summary>
    public void AddLogs(string text)
    {
        if (_logsPage != null)
            _logsPage.AddLogs(text);
        else
            Debug.Log(text);
    }

    // ---------------------------------------------------------------- avatar cache

    /// <summary>
    /// Remembers a player with the avatar loaded from path; a later call for the same id replaces
    /// the entry.
    /// </summary>
    public void AddAvaItem(int id, string path, string login, Texture2D ava)
    {
        _users[id] = new UserData { id = id, login = login ?? string.Empty, strAvaPath = path ?? string.Empty };
        _avas[id] = ava;
    }

    /// <summary>
    /// The cached avatar of a player, or null when none is loaded.
    /// </summary>
    public Texture2D GetAva(int id)
    {
        Texture2D ava;
        return _avas.TryGetValue(id, out ava) ? ava : null;
    }

    /// <summary>
    /// The cached player, or an entry with id -1 when the player is unknown.
    /// </summary>
    public UserData GetUser(int id)
    {
        UserData user;
        return _users.TryGetValue(id, out user) ? user : new UserData();
    }

    /// <summary>
    /// Id of the cached player with that login, -1 when unknown.
    /// </summary>
    public int GetIdByLogin(string login)
    {
        if (string.IsNullOrEmpty(login))
            return -1;
        foreach (UserData user in _users.Values)
        {
            if (user.login == login)
                return user.id;
        }
        return -1;
    }

    /// <summary>
    /// Shows a player's avatar (URL2 + path) in the widget. An avatar already cached for that id
    /// and path is used as it is unless reload is set; otherwise it is downloaded, shown and
    /// cached. A player id below 1 (not known yet) is shown but not cached.
    /// </summary>
    public void LoadAva(string path, int id, string login, bool reload, UITexture uiAva)
    {
        if (!reload && GetUser(id).strAvaPath == path)
        {
            Texture2D ava = GetAva(id);
            if (ava != null)
            {
                if (uiAva != null)
                    uiAva.mainTexture = ava;
                return;
            }
        }
        StartCoroutine(LoadingAva(path, id, login, uiAva));
    }

    private IEnumerator LoadingAva(string path, int id, string login, UITexture uiAva)
    {
        if (string.IsNullOrEmpty(path))
            yield break;

        string url = GlobalData.URL2 + path;
        WWW www = new WWW(url);
        yield return www;

        if (www.error != null)
        {
            Debug.Log("ava: " + www.error + " url=" + url);
        }
        else
        {
            Texture2D text2D = new Texture2D(100, 100);
            www.LoadImageIntoTexture(text2D);
            // The widget may have gone while the picture was loading; the cache still takes it.
            if (uiAva != null)
                uiAva.mainTexture = text2D;
            if (id > 0)
                AddAvaItem(id, path, login, text2D);
        }
        www.Dispose();
    }

    // ---------------------------------------------------------------- gift cache

    public void AddGift(int id, string name, Texture2D texture)
    {
        GiftData gift;
        gift.id = id;
        gift.name = name;
        gift.texture = texture;
        _gifts[id] = gift;
    }

    /// <summary>
    /// The cached picture of a gift, or null when it is not loaded yet.
    /// </summary>
    public Texture2D GetGift(int id)
    {
        GiftData gift;
        return _gifts.TryGetValue(id, out gift) ? gift.texture : null;
    }

    // ---------------------------------------------------------------- games

    /// <summary>
    /// Page lobby: after the delay the game's level is loaded; the game in it gets the type, data
    /// and status through GameLoaded.
    /// </summary>
    public void PlayGame(GlobalData.GAME_TYPE gameType, float delay, string data, BaseGame.ENTER_STATUS status)
    {
        StartCoroutine(PlayingGame(gameType, delay, data, status));
    }

    private IEnumerator PlayingGame(GlobalData.GAME_TYPE gameType, float delay, string data, BaseGame.ENTER_STATUS status)
    {
        // Waiting at least to the next frame lets the caller finish before the lobby level goes.
        yield return new WaitForSeconds(delay);

        GlobalData.game_ss_type = GlobalData.GetGameType(gameType);
        SetEnter(gameType, data, status);
        _page = GlobalData.PAGES.WebPlaying;
        Application.LoadLevel("WebPlaying");
    }

    /// <summary>
    /// Mobile lobby: starts the game of that server type id from UIScreenManager's game prefabs
    /// (entry id - 1) and hands it the data and status. An id without a prefab starts nothing.
    /// </summary>
    public void RunGame(int id, string data, BaseGame.ENTER_STATUS status)
    {
        UIScreenManager screenManager = UIScreenManager.runtime;
        if (screenManager == null || screenManager.PrebabGames == null
            || id < 1 || id > screenManager.PrebabGames.Count || screenManager.PrebabGames[id - 1] == null)
        {
            Debug.LogError("RunGame: no game prefab for type " + id);
            return;
        }

        GlobalData.GAME_TYPE gameType = GlobalData.GetGameTypeById(id);
        GlobalData.game_ss_type = id;
        SetEnter(gameType, data, status);
        _page = GlobalData.PAGES.WebPlaying;

        GameObject game = Instantiate(screenManager.PrebabGames[id - 1]) as GameObject;
        BaseGame baseGame = game.GetComponentInChildren<BaseGame>();
        if (baseGame == null)
        {
            Debug.LogError("RunGame: the prefab of type " + id + " has no BaseGame");
            return;
        }
        // A prefab whose root starts inactive wakes later; the game is handed its entry here.
        if (_baseGame != baseGame)
            GameLoaded(baseGame);
    }

    /// <summary>
    /// A game came to life: it becomes the running game and gets the pending entry, which is then
    /// used up.
    /// </summary>
    public void GameLoaded(BaseGame game)
    {
        _baseGame = game;
        if (_enterType != GlobalData.GAME_TYPE.None)
        {
            game.Enter(_enterType, _enterData, _enterStatus);
            SetEnter(GlobalData.GAME_TYPE.None, string.Empty, BaseGame.ENTER_STATUS.Player);
        }
    }

    private void SetEnter(GlobalData.GAME_TYPE gameType, string data, BaseGame.ENTER_STATUS status)
    {
        _enterType = gameType;
        _enterData = data ?? string.Empty;
        _enterStatus = status;
    }

    public void GoToEmptyScene()
    {
        Application.LoadLevel("Empty");
    }
}
