/*
 * Sends the game client's requests to a single web endpoint, GlobalData.URL, as HTTP POST forms
 * and hands the reply text back through callbacks. Each public method starts a coroutine on this
 * persistent instance. The coroutine builds a WWWForm whose "api" and "func" fields pick the
 * server action, and most coroutines also attach the session hash from MainManager. It then yields
 * until the WWW finishes. On success it calls the given delegate with an AnswerWebParams whose
 * text is the raw reply or the reply joined with local values; on a transport error it only logs.
 * The matchmaking methods share _typeRandomGame, _typeTableGame, _timerRandomGame and _checkGame:
 * a random queue is left before a table is created or joined, and the GameChecking loop resets all
 * four when it sees a final answer.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Works as a scene-independent singleton. Awake publishes the newest instance through Instance and
/// keeps its GameObject across scene loads, so the coroutines started here keep running, and the
/// matchmaking fields keep their values, when the scene changes.
/// </summary>
public class NetworkManager : MonoBehaviour 
{
    /// <summary>
    /// Callback shape used by almost every request. sender is always this manager, and
    /// sendParams.text carries the server reply, sometimes with local values such as a seat, an id
    /// or a type joined to it. Each method notes its own format below.
    /// </summary>
    public delegate void NewRequestEventHandler(object sender, AnswerWebParams sendParams);
    /// <summary>
    /// Used only by the UserGetInfo path. The handler also receives the Transform the caller passed
    /// in, so it can tell which scene object a given reply belongs to when several lookups run at
    /// once.
    /// </summary>
    public delegate void NewRequestObjectHandler(object sender, AnswerWebParams sendParams, Transform trObject);

    /// <summary>
    /// Filled by Start through a tag lookup, not in the inspector. Many coroutines end at once or
    /// wait in one-second steps while it is still null, because a request can be issued before
    /// Start has run or when no tagged object exists.
    /// </summary>
    private MainManager _mManager;

    /// <summary>
    /// Reset to 0 whenever a queue is joined, left or resolved. Each games_check poll that neither
    /// gets a final answer nor sees a running _baseGame increases it by 1, and callers read it
    /// through GetTimerOfRandomGame. Example: three polls that answer something other than "ok" or
    /// "-1" while _baseGame is null leave it at 3.
    /// </summary>
    private float _timerRandomGame;
    /// <summary>
    /// True while a GameChecking loop should keep polling. Setting it to false ends that loop at
    /// its next check, and the exit and cancel paths use this to stop polling for a queue or table
    /// that was just left.
    /// </summary>
    private bool _checkGame;
    /// <summary>
    /// Holds the game type of the random queue the player is in, or -1 for none. PlayingRandomGame
    /// and CancelOneRandomGameAndRunAnother record a type only on an exact "ok" reply.
    /// CancelTableGameAndRunRandom sets it from its argument before sending games_go.
    /// </summary>
    private int _typeRandomGame = -1;
    /// <summary>
    /// Holds the game type of the table the player created or joined, or -1 for none. While it is
    /// set, TableAddNew sends nothing, and PlayRandomGame starts nothing unless a random queue is
    /// also recorded.
    /// </summary>
    private int _typeTableGame = -1;

    /// <summary>
    /// Chat cursor sent as "lid" with each get_chat request. After a reply with content, it is
    /// replaced by the first ';' field of the reply's second '|' part, so each read sends the value
    /// returned by the previous one. ChatLidReset sets it back to 0.
    /// </summary>
    private int _lid;

    /// <summary>
    /// Set in Awake. If a second instance ever wakes, it replaces the first one here, and callers
    /// reaching the manager through this property get the newer instance.
    /// </summary>
    public static NetworkManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;

        // Keeps this GameObject through scene loads, so requests in flight and the shared
        // matchmaking state are not lost when another scene opens.
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        // Runs the tag lookup only when the field is not already set. If no object tagged
        // "MainManager" exists, the field stays null: many coroutines then end without a request,
        // and others wait for it in one-second steps.
        if (_mManager == null)
        {
            var objManager = GameObject.FindGameObjectWithTag("MainManager");
            if (objManager != null)
                _mManager = objManager.GetComponent<MainManager>();
        }
    }

    public void Authorization(NewRequestEventHandler funcAction)
    {
        StartCoroutine(AuthGet(funcAction));
    }

    /// <summary>
    /// Posts func "auth" with the current hash and passes the raw reply on. Unlike UserAdmin and
    /// UserInfo, it neither waits for MainManager nor checks the hash, so MainManager must already
    /// have been found when this runs.
    /// </summary>
    private IEnumerator AuthGet(NewRequestEventHandler funcAction)
    {
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "auth");
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        // On a transport error, only a log line is written and the WWW is disposed. funcAction is
        // not called, so a caller waiting for this reply gets nothing. Most requests below split
        // into these two branches in the same way.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("auth=" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void IsUserAdmin(NetworkManager.NewRequestEventHandler funcAction)
    {
        StartCoroutine(UserAdmin(funcAction));
    }

    /// <summary>
    /// Polls once a second, in this order, until MainManager is found, GlobalData.isOnLine is true
    /// and the hash is non-empty. This lets the check be requested early during startup; it is sent
    /// as soon as all three hold. If one never holds, the coroutine keeps waiting indefinitely and
    /// no request goes out.
    /// </summary>
    private IEnumerator UserAdmin(NewRequestEventHandler funcAction)
    {
        while (_mManager == null)
            yield return new WaitForSeconds(1f);
        while (!GlobalData.isOnLine)
            yield return new WaitForSeconds(1f);
        while (string.IsNullOrEmpty(_mManager.GetHash()))
            yield return new WaitForSeconds(1f);
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "is_admin");
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("is_admin=" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void GetUserInfo(NetworkManager.NewRequestEventHandler funcAction)
    {
        StartCoroutine(UserInfo(funcAction));
    }

    /// <summary>
    /// Waits like UserAdmin but without the online check: it needs only MainManager and a non-empty
    /// hash before posting func "info" and passing the raw reply on.
    /// </summary>
    private IEnumerator UserInfo(NewRequestEventHandler funcAction)
    {
        while (_mManager == null)
            yield return new WaitForSeconds(1f);
        while (string.IsNullOrEmpty(_mManager.GetHash()))
            yield return new WaitForSeconds(1f);

        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "info");
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("info_profile=" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void UserGetInfo(NetworkManager.NewRequestObjectHandler funcAction, int id, Transform tr, int posPl)
    {
        // An id of 0 is dropped before any coroutine starts, so for that id no request is sent and
        // the handler is never called.
        if (id == 0) return;
        StartCoroutine(UserInfo(funcAction, id, tr, posPl));
    }

    /// <summary>
    /// This overload waits only for MainManager and does not wait for a non-empty hash. The target
    /// user is sent in the "guid" field alongside the player's own hash.
    /// </summary>
    private IEnumerator UserInfo(NewRequestObjectHandler funcAction, int id, Transform tr, int posPl)
    {
        while (_mManager == null)
            yield return new WaitForSeconds(1f);

        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "user_info");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("guid", id);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("info_profile=" + www.error);
            www.Dispose();
        }
        else
        {
            // The reply is prefixed with the seat and the requested id, separated by ';'. Example:
            // posPl 2, id 57 and reply "x" give "2;57;x". The Transform tr is handed back
            // unchanged with it.
            string result = "" + posPl + ";" + id + ";" + www.text;
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = result }, tr);
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void GetNumUsersOnLine(NetworkManager.NewRequestEventHandler funcAction)
    {
        StartCoroutine(GetNumPlayers(funcAction));
    }

	/// <summary>
	/// Ends without a request or callback when GlobalData.isOnLine is false. It has no null check
	/// on _mManager, so MainManager must already be found when this is called.
	/// </summary>
	private IEnumerator GetNumPlayers(NewRequestEventHandler funcAction)
	{
	    if (!GlobalData.isOnLine)
	        yield break;
        
		WWWForm form = new WWWForm();
		form.AddField("api", "user");
		form.AddField("func", "online");
        form.AddField("hash", _mManager.GetHash());
		WWW www = new WWW(GlobalData.URL, form);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("online Error: " + www.error);
			www.Dispose();
		}
		else
		{
			if (null != funcAction)
			{
				funcAction(this, new AnswerWebParams { text = www.text });
			}
			else
			{
				Debug.Log("funcAction is null");
			}
			www.Dispose();
		}
	}

    public void GameInfo(NetworkManager.NewRequestEventHandler funcAction, int tid)
    {
        StartCoroutine(RunningGameInfo(funcAction, tid));
    }

    /// <summary>
    /// Sends the given tid to games_info. It ends at once, without a callback, if MainManager has
    /// not been found.
    /// </summary>
    private IEnumerator RunningGameInfo(NewRequestEventHandler funcAction, int tid)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "games");
        form.AddField("api_2", "main");
        form.AddField("func", "games_info");
        form.AddField("tid", tid);
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("games_info=" + www.error);
            www.Dispose();
        }
        else
        {
            // An empty reply body counts as no data. The callback is skipped, but the WWW is still
            // disposed below.
            if (www.text.Length > 0)
            {
                if (null != funcAction)
                {
                    funcAction(this, new AnswerWebParams { text = www.text });
                }
                else
                {
                    Debug.Log("funcAction is null");
                }
            }
            www.Dispose();
        }
    }

    public void NumPlayersInGames(NetworkManager.NewRequestEventHandler funcAction)
    {
        StartCoroutine(PlayersInGames(funcAction));
    }

    /// <summary>
    /// Ends without a request when MainManager is missing. It also sends nothing, and never calls
    /// funcAction, while GlobalData.isOnLine is false.
    /// </summary>
    private IEnumerator PlayersInGames(NewRequestEventHandler funcAction)
    {
        if (_mManager == null)
            yield break;
        
        if (GlobalData.isOnLine)
        {
            WWWForm form = new WWWForm();
            form.AddField("api", "games");
            form.AddField("api_2", "main");
            form.AddField("func", "games_players");
            form.AddField("hash", _mManager.GetHash());
            WWW www = new WWW(GlobalData.URL, form);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("games_players=" + www.error);
                www.Dispose();
            }
            else
            {
                // As in RunningGameInfo, an empty body does not reach the callback.
                if (www.text.Length > 0)
                {
                    if (null != funcAction)
                    {
                        funcAction(this, new AnswerWebParams { text = www.text });
                    }
                    else
                    {
                        Debug.Log("funcAction is null");
                    }
                }
                www.Dispose();
            }
        }
    }

    public void CheckBonus(NewRequestEventHandler funcAction)
    {
        StartCoroutine(CheckingBonus(funcAction));
    }

    /// <summary>
    /// Ends early only if MainManager is missing; otherwise it waits in one-second steps for a
    /// non-empty hash. Transport errors go to MainManager.AddLogs instead of the Unity console.
    /// </summary>
    private IEnumerator CheckingBonus(NewRequestEventHandler funcAction)
    {
        if (_mManager == null)
            yield break;
        
        while (string.IsNullOrEmpty(_mManager.GetHash()))
            yield return new WaitForSeconds(1f);

        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "bonus");
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            _mManager.AddLogs("bonus=" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    /// <summary>
    /// Chooses a path from the matchmaking state. With no random queue and no table, it joins
    /// directly, and the coroutine reads GlobalData.game_ss_type later. If a random queue is
    /// recorded, it leaves that queue and joins the type read now. If only a table is recorded,
    /// nothing starts and funcAction is never called. PayRandomGameCanselTable is the path that
    /// leaves a table first.
    /// </summary>
    public void PlayRandomGame(NewRequestEventHandler funcAction, string bet, int numPl = 2)
    {
        if (_typeRandomGame == -1 && _typeTableGame == -1)
            StartCoroutine(PlayingRandomGame(funcAction, numPl, bet));
        else if (_typeRandomGame != -1)
            StartCoroutine(CancelOneRandomGameAndRunAnother(funcAction, GlobalData.game_ss_type, numPl, bet));
    }

    /// <summary>
    /// Always starts the table-leaving path, with GlobalData.game_ss_type read at call time. If no
    /// table is recorded, that coroutine hands the request back to PlayRandomGame.
    /// </summary>
    public void PayRandomGameCanselTable(NetworkManager.NewRequestEventHandler funcAction, int idTable, string bet, int numPl = 2)
    {
        StartCoroutine(CancelTableGameAndRunRandom(funcAction, idTable, GlobalData.game_ss_type, numPl, bet));
    }

    private IEnumerator PlayingRandomGame(NewRequestEventHandler funcAction, int numPl, string bet)
    {
        if (_mManager == null)
            yield break;
        
        // The timer is zeroed before anything is sent, so a caller polling GetTimerOfRandomGame
        // sees 0 while the join is in progress.
        _timerRandomGame = 0;

        // Leaving the old random queue has to finish before joining a new one. If that exit
        // request fails, nothing is sent.
        if (_typeRandomGame != -1)
        {
            yield return StartCoroutine(CancelGameRandom(null));
            if (_typeRandomGame != -1)
                yield break;
        }

        // The game type is read when the form is built, not when PlayRandomGame was called. The
        // same local value is recorded on success, so the recorded queue always matches the tid
        // that was sent.
        int type = GlobalData.game_ss_type;
        WWWForm form = new WWWForm();
        form.AddField("api", "games");
        form.AddField("api_2", "main");
        form.AddField("func", "games_go");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("tid", type);
        form.AddField("cp", numPl);
        form.AddField("chips", bet);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("info_profile=" + www.error);
            www.Dispose();
        }
        else
        {
            // Only an exact "ok" marks the player as queued. Any other body still reaches the
            // callback but leaves _typeRandomGame unchanged.
            if (www.text == "ok")
            {
                _typeRandomGame = type;
            }

            // Zeroed again after the reply, because the request itself takes time. Polls counted
            // later by GameChecking then start from 0 after the join.
            _timerRandomGame = 0;
            
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void CancelRandomGame(NewRequestEventHandler funcAction)
    {
        StartCoroutine(CancelGameRandom(funcAction));
    }

    /// <summary>
    /// When no queue is recorded, it logs and ends without a request and without calling
    /// funcAction. The callers that wait on it, PlayingRandomGame, TableAdding and TableJoining,
    /// then read -1 and carry on.
    /// </summary>
    private IEnumerator CancelGameRandom(NewRequestEventHandler funcAction)
    {
        if (_mManager == null)
            yield break;
        
        if (_typeRandomGame == -1)
        {
            Debug.Log("CancelGameRandom: _typeRandomGame = -1");
            yield break;
        }
        
        WWWForm form = new WWWForm();
        form.AddField("api", "games");
        form.AddField("api_2", "main");
        form.AddField("func", "games_exit");
        // The recorded queue type is sent as tid, so games_exit names the same queue that games_go
        // joined.
        form.AddField("tid", _typeRandomGame);
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("games_exit=" + www.error);
            www.Dispose();
        }
        else
        {
            // State is cleared only after a reply without a transport error. On an error,
            // _typeRandomGame keeps its value, and that is how the waiting callers detect a failed
            // exit and stop.
            _timerRandomGame = 0;
            _typeRandomGame = -1;

            // Clearing the flag makes a running GameChecking loop end at its next check, so it
            // does not report a result for the queue that was just left.
            _checkGame = false;
            StopCoroutine("GameCheckStart");
            Debug.Log("stop GameCheckStart");
            // The callback is delayed to the end of the current frame, after the state above has
            // been cleared.
            yield return new WaitForEndOfFrame();

            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("CancelGameRandom: funcAction is null");
            }
            www.Dispose();
        }
    }

    /// <summary>
    /// Started only by PlayRandomGame, and only when a random queue is recorded. It sends
    /// games_exit for the old type and, only if that succeeds, games_go for gameType with the same
    /// player count and bet. If the exit fails, the old queue stays recorded and funcAction is
    /// never called.
    /// </summary>
    private IEnumerator CancelOneRandomGameAndRunAnother(NewRequestEventHandler funcAction, int gameType, int numPl, string bet)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "games");
        form.AddField("api_2", "main");
        form.AddField("func", "games_exit");
        form.AddField("tid", _typeRandomGame);
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("CancelOneRandomGameAndRunAnother: " + www.error);
            www.Dispose();
        }
        else
        {
            // Polling for the old queue is ended before the new join, as in CancelGameRandom.
            _checkGame = false;
            StopCoroutine("GameCheckStart");
            Debug.Log("stop GameCheckStart");
            yield return new WaitForEndOfFrame();

            _timerRandomGame = 0;
            // The first WWW is disposed before the same variable is reused for the games_go
            // request.
            www.Dispose();

            // The old queue is left. As in PlayingRandomGame, the new type is recorded only on an
            // exact "ok" reply to games_go.
            _typeRandomGame = -1;
            form = new WWWForm();
            form.AddField("api", "games");
            form.AddField("api_2", "main");
            form.AddField("func", "games_go");
            form.AddField("hash", _mManager.GetHash());
            form.AddField("tid", gameType);
            form.AddField("cp", numPl);
            form.AddField("chips", bet);
            www = new WWW(GlobalData.URL, form);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                // If the second request fails, the queue field stays at -1 and funcAction is not
                // called. The player is then out of both the old and the new queue as far as this
                // class knows.
                Debug.Log("info_profile=" + www.error);
                www.Dispose();
            }
            else
            {
                if (www.text == "ok")
                    _typeRandomGame = gameType;
                _timerRandomGame = 0;
                
                if (null != funcAction)
                {
                    funcAction(this, new AnswerWebParams { text = www.text });
                }
                else
                {
                    Debug.Log("funcAction is null");
                }
                www.Dispose();
            }
        }
    }

    /// <summary>
    /// Leaves the table idTable through "stols" "exit", then joins the random queue willRandomGame
    /// with numPl and bet. If no table is recorded, it hands off to PlayRandomGame, which chooses
    /// between a direct join and switching queues; the types then come from the manager's state
    /// rather than from willRandomGame.
    /// </summary>
    private IEnumerator CancelTableGameAndRunRandom(NewRequestEventHandler funcAction, int idTable, int willRandomGame, 
        int numPl, string bet)
    {
        if (_mManager == null)
            yield break;

        if (_typeTableGame == -1)
        {
            Debug.Log("_typeTableGame = -1");
            PlayRandomGame(funcAction, bet, numPl);
            yield break;
        }
        
        WWWForm form = new WWWForm();
        form.AddField("api", "stols");
        form.AddField("func", "exit");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("sid", idTable);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        // A failed table exit ends the coroutine: the table stays recorded, no games_go is sent
        // and funcAction is not called.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("stols exit: " + www.error);
            www.Dispose();
            yield break;
        }

        // Any table polling is ended before the player moves to the random queue.
        _checkGame = false;
        StopCoroutine("GameCheckStart");
        Debug.Log("stop GameCheckStart");
        yield return new WaitForEndOfFrame();

        // Unlike the other join paths, the queue type is recorded before games_go is sent, and
        // that field becomes the tid of the request.
        _typeTableGame = -1;
        _typeRandomGame = willRandomGame;
        www.Dispose();

        form = new WWWForm();
        form.AddField("api", "games");
        form.AddField("api_2", "main");
        form.AddField("func", "games_go");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("tid", _typeRandomGame);
        form.AddField("cp", numPl);
        form.AddField("chips", bet);
        www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("games_go=" + www.error);
        }
        else
        {
            // On success the timer is zeroed and the raw reply is passed on; the "ok" text is not
            // checked here.
            _timerRandomGame = 0;
            
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
        }
        // The second WWW is disposed once, after either branch.
        www.Dispose();
    }

    /// <summary>
    /// Returns the recorded queue type, not a bool: -1 means no random queue.
    /// </summary>
    public int IsRunRandomGame()
    {
        return _typeRandomGame;
    }

    /// <summary>
    /// Returns the recorded table type, or -1 when no table is held.
    /// </summary>
    public int IsTableGameType()
    {
        return _typeTableGame;
    }

    /// <summary>
    /// The value counts polls, not seconds. It grows by 1 per unresolved games_check and is reset
    /// on join, leave and resolution.
    /// </summary>
    public float GetTimerOfRandomGame()
    {
        return _timerRandomGame;
    }

    /// <summary>
    /// Records a table type without any server request. While it is not -1, TableAddNew sends
    /// nothing.
    /// </summary>
    public void SaveTableType(int type)
    {
        _typeTableGame = type;
    }

    /// <summary>
    /// Each call starts its own polling loop. All loops share _checkGame, so clearing it stops
    /// every one of them. A second call while a loop is running adds a second loop that polls the
    /// same way.
    /// </summary>
    public void GameCheck(NetworkManager.NewRequestEventHandler funcAction, int tid, float waitTime)
    {
        StartCoroutine(GameChecking(funcAction, tid, waitTime));
    }

    /// <summary>
    /// Reports the shared flag, so it stays true as long as any loop has not been told to stop.
    /// </summary>
    public bool IsGameChecking()
    {
        return _checkGame;
    }

    /// <summary>
    /// Sets the flag first, so IsGameChecking reports true at once. The loop runs until _checkGame
    /// becomes false: after a transport error, after a final answer, when MainManager has a running
    /// _baseGame, or when an exit or cancel path clears it.
    /// </summary>
    private IEnumerator GameChecking(NewRequestEventHandler funcAction, int tid, float waitTime)
    {
        _checkGame = true;
        Debug.Log("run GameCheckStart");

        while (_checkGame)
        {
            // The wait comes before each request, so the first games_check is sent only after one
            // waitTime interval.
            yield return new WaitForSeconds(waitTime);

            // Checked again after the wait, so a cancel made during the wait sends no further
            // request and the callback is not called.
            if (!_checkGame)
                yield break;

            WWWForm form = new WWWForm();
            form.AddField("api", "games");
            form.AddField("api_2", "main");
            form.AddField("func", "games_check");
            form.AddField("hash", _mManager.GetHash());
            form.AddField("tid", tid);
            WWW www = new WWW(GlobalData.URL, form);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                // A transport error ends polling and resets the timer. It does not call funcAction
                // and leaves the queue and table types as they were.
                _checkGame = false;
                _timerRandomGame = 0;
                Debug.Log("games_check=" + www.error + " tid=" + tid);
            }
            else
            {
                // Both "ok" and "-1" are final answers. The callback gets the reply with the
                // polled tid appended, such as "ok;3" for tid 3. All matchmaking state is then
                // reset, so the player counts as in neither a queue nor a table.
                if (www.text == "ok" || www.text == "-1")
                {
                    string result = www.text + ";" + tid;
                    
                    if (null != funcAction)
                    {
                        funcAction(this, new AnswerWebParams { text = result });
                    }
                    else
                    {
                        Debug.Log("funcAction is null");
                    }

                    _checkGame = false;
                    _timerRandomGame = 0;
                    _typeRandomGame = -1;
                    _typeTableGame = -1;
                }
                else if (_mManager._baseGame != null)
                {
                    // Any other reply while MainManager already holds a _baseGame also ends
                    // polling and resets the state, but without calling funcAction.
                    _checkGame = false;
                    _timerRandomGame = 0;
                    _typeRandomGame = -1;
                    _typeTableGame = -1;
                }
                else
                {
                    // Otherwise the reply counts as one more unresolved poll, and the loop waits
                    // again.
                    _timerRandomGame += 1;
                }
            }
            // The WWW is disposed at the end of every pass, including the error pass.
            www.Dispose();
        }
    }

    public void ReadTablesList(NetworkManager.NewRequestEventHandler funcAction, int typeGame)
    {
        StartCoroutine(ReadingTablesList(funcAction, typeGame));
    }

    /// <summary>
    /// Passes typeGame as tid to "stols" "list" and forwards the raw reply. The typeGame value also
    /// appears in the error log so failures can be told apart per type.
    /// </summary>
    private IEnumerator ReadingTablesList(NewRequestEventHandler funcAction, int typeGame)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "stols");
        form.AddField("func", "list");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("tid", typeGame);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("stols list:(" + typeGame + ") :" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void TableAddNew(NetworkManager.NewRequestEventHandler funcAction, int typeGame, int playersAmount, string bet)
    {
        // While a table is recorded, this does nothing: no create request is sent and funcAction
        // is never called.
        if (_typeTableGame == -1)
            StartCoroutine(TableAdding(funcAction, typeGame, playersAmount, bet));
    }

    private IEnumerator TableAdding(NewRequestEventHandler funcAction, int typeGame, int playersAmount, string bet)
    {
        if (_mManager == null)
            yield break;
        
        // Any random queue is left first, and this waits for it to finish, because a player is in
        // only one matchmaking slot at a time. If the exit fails, no table is created.
        if (_typeRandomGame != -1)
        {
            yield return StartCoroutine(CancelGameRandom(null));
            if (_typeRandomGame != -1)
                yield break;
        }

        WWWForm form = new WWWForm();
        form.AddField("api", "stols");
        form.AddField("func", "create");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("tid", typeGame);
        form.AddField("cp", playersAmount);
        form.AddField("chips", bet);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("stols create:(" + typeGame + ") :" + www.error);
            www.Dispose();
        }
        else
        {
            // Only the first comma-separated field is tested. A reply such as "ok,15" counts as
            // success, and the caller receives the whole text to read the rest.
            string[] messages = www.text.Split(',');
            if (messages[0] == "ok")
            {
                // The table type is recorded only after the server confirms the create. A refused
                // create leaves the player free to try again.
                _typeTableGame = typeGame;
            }
           
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void TableJoin(NetworkManager.NewRequestEventHandler funcAction, int typeGame, int idTable)
    {
        StartCoroutine(TableJoining(funcAction, typeGame, idTable));
    }

    /// <summary>
    /// Like TableAdding, it leaves any random queue first and stops if that exit fails. It is not
    /// guarded by _typeTableGame the way TableAddNew is.
    /// </summary>
    private IEnumerator TableJoining(NewRequestEventHandler funcAction, int typeGame, int idTable)
    {
        if (_mManager == null)
            yield break;
        
        if (_typeRandomGame != -1)
        {
            yield return StartCoroutine(CancelGameRandom(null));
            if (_typeRandomGame != -1)
                yield break;
        }

        WWWForm form = new WWWForm();
        form.AddField("api", "stols");
        form.AddField("func", "add");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("sid", idTable);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("add=" + www.error);
            www.Dispose();
        }
        else
        {
            // Only an exact "ok" records typeGame as the table type. The text is still passed on
            // in every case, with idTable appended after a comma, such as "ok,15" for table 15.
            if (www.text == "ok")
            {
                _typeTableGame = typeGame;
            }
            // ставим в строку ответа id стола
            string answer = www.text + "," + idTable;

            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = answer });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void TableExit(NetworkManager.NewRequestEventHandler funcAction, int idTable)
    {
        StartCoroutine(TableExiting(funcAction, idTable));
    }

    /// <summary>
    /// On success, the table type is cleared and any polling is stopped. The random queue field is
    /// not touched.
    /// </summary>
    private IEnumerator TableExiting(NewRequestEventHandler funcAction, int idTable)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "stols");
        form.AddField("func", "exit");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("sid", idTable);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("stols exit: " + www.error);
            www.Dispose();
        }
        else
        {
            // Cleared only after a reply without a transport error. A failed exit keeps the table
            // recorded.
            _typeTableGame = -1;

            _checkGame = false;
            StopCoroutine("GameCheckStart");
            Debug.Log("stop GameCheckStart");
            yield return new WaitForEndOfFrame();

            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void RunGuest(NetworkManager.NewRequestEventHandler funcAction, int typeGame, int idGame)
    {
        StartCoroutine(RunningAsGuest(funcAction, typeGame, idGame));
    }

    /// <summary>
    /// api_2 carries the game type as text, such as "3", and _mManager is read without a null
    /// check. The reply gets "&lt;" and idGame appended, so game 42 and reply "data" give
    /// "data&lt;42".
    /// </summary>
    private IEnumerator RunningAsGuest(NewRequestEventHandler funcAction, int typeGame, int idGame)
    {
        WWWForm form = new WWWForm();
        form.AddField("api", "games");
        form.AddField("api_2", "" + typeGame);
        form.AddField("func", "init_guest");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("gid", idGame);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("init_guest:(" + idGame + ") :" + www.error);
            www.Dispose();
        }
        else
        {
            string answer = www.text + "<" + idGame;

            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = answer });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void TryReturnToGame(NetworkManager.NewRequestEventHandler funcAction)
    {
        StartCoroutine(TryingReturnToGame(funcAction));
    }

    private IEnumerator TryingReturnToGame(NewRequestEventHandler funcAction)
    {
        if (_mManager == null)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "auth_info");
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("auth_info=" + www.error);
            www.Dispose();
        }
        else
        {
            // Only a non-empty reply is parsed or passed on.
            if (www.text.Length > 0)
            {
                // The second and third comma fields are parsed into GlobalData as the game type
                // and game id, which TryRunGameHistory, PlayerInfo, GameExit, the profile requests
                // and the game chat then read. Example: "x,3,120" sets type 3 and id 120. A reply
                // with fewer than three fields or non-numeric fields throws here, which ends the
                // coroutine before the callback.
                string[] data = www.text.Split(',');
                GlobalData.game_ss_type = int.Parse(data[1]);
                GlobalData.game_ss_idnt = int.Parse(data[2]);

                if (null != funcAction)
                {
                    funcAction(this, new AnswerWebParams { text = www.text });
                }
                else
                {
                    Debug.Log("funcAction is null");
                }
            }
            www.Dispose();
        }
    }

    public void TryRunGameHistory(NetworkManager.NewRequestEventHandler funcAction)
    {
        StartCoroutine(TryingRunGameHistory(funcAction));
    }

    /// <summary>
    /// Sends the game type and id stored in GlobalData, so they must have been set first, for
    /// example by TryReturnToGame.
    /// </summary>
    private IEnumerator TryingRunGameHistory(NewRequestEventHandler funcAction)
    {
        if (_mManager == null)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("api", "games");
        form.AddField("api_2", GlobalData.game_ss_type);
        form.AddField("func", "init_history");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("gid", GlobalData.game_ss_idnt);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("init_history:(" + GlobalData.game_ss_idnt + ") :" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void GetPlayerInfo(NetworkManager.NewRequestEventHandler funcAction, int posPl)
    {
        StartCoroutine(PlayerInfo(funcAction, posPl));
    }

    private IEnumerator PlayerInfo(NewRequestEventHandler funcAction, int posPl)
    {
        if (_mManager == null)
            yield break;

        // Waits in half-second steps while the game id is 0, so the request can be made before the
        // game id is known. It waits indefinitely if the id is never set.
        while (GlobalData.game_ss_idnt == 0)
            yield return new WaitForSeconds(0.5f);

        WWWForm form = new WWWForm();
        form.AddField("api", "games");
        form.AddField("api_2", "dop");
        form.AddField("func", "info");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("tid", GlobalData.game_ss_type);
        form.AddField("gid", GlobalData.game_ss_idnt);
        form.AddField("u", posPl);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("games_exit=" + www.error);
        }
        else
        {
            if (null != funcAction)
            {
                // The seat is prepended with a comma, unlike the ';' used by the profile requests.
                // posPl 1 gives "1," followed by the reply.
                string strText = "" + posPl + "," + www.text;
                funcAction(this, new AnswerWebParams { text = strText });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
        }
        // Disposed after either branch; the error branch only logs.
        www.Dispose();
    }

    public void GameExit(NetworkManager.NewRequestEventHandler funcAction)
    {
        StartCoroutine(GameExiting(funcAction));
    }

    /// <summary>
    /// Leaves the running game named by GlobalData.game_ss_type and game_ss_idnt. The matchmaking
    /// fields are not changed here.
    /// </summary>
    private IEnumerator GameExiting(NewRequestEventHandler funcAction)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "games");
        form.AddField("api_2", GlobalData.game_ss_type);
        form.AddField("func", "exit");
        form.AddField("gid", GlobalData.game_ss_idnt);
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("game_exit_query Error: " + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void LoadProfileInfo(NetworkManager.NewRequestEventHandler funcAction, int guid, int posPl)
    {
        Debug.Log("NetworkManager: run LoadProfileInfo");
        StartCoroutine(LoadingProfileInfo(funcAction, guid, posPl));
    }

    /// <summary>
    /// This overload ends silently when offline and does not check _mManager. It sends the current
    /// game id as gid and prefixes the reply with the seat and user id, such as "2;57;..." for seat
    /// 2 and user 57.
    /// </summary>
    private IEnumerator LoadingProfileInfo(NewRequestEventHandler funcAction, int id, int posPl)
    {
        if (!GlobalData.isOnLine)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "info_profile");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("guid", id);
        form.AddField("gid", GlobalData.game_ss_idnt);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("info_profile=" + www.error);
            www.Dispose();
        }
        else
        {
            string text = "" + posPl + ";" + id + ";" + www.text;
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
        Debug.Log("NetworkManager: end LoadProfileInfo");
    }

    public void LoadProfileInfo(NetworkManager.NewRequestEventHandler funcAction, int id)
    {
        StartCoroutine(LoadingProfileInfo(funcAction, id));
    }

    /// <summary>
    /// In this overload, -1 means no user, and nothing is sent for it. There is no seat here, so
    /// the prefix is only the id, as in "57;...". _mManager is read without a null check.
    /// </summary>
    private IEnumerator LoadingProfileInfo(NewRequestEventHandler funcAction, int id)
    {
        if (id == -1)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "info_profile");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("guid", id);
        form.AddField("gid", GlobalData.game_ss_idnt);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("info_profile=" + www.error);
            www.Dispose();
        }
        else
        {
            string text = "" + id + ";" + www.text;
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void LoadingAvaTable(int idUser, UITexture ava)
    {
        StartCoroutine(LoadingInfo(idUser, ava));
    }

    /// <summary>
    /// Uses the same user_info request as the object-callback UserInfo, but sends the result to
    /// MainManager.LoadAva with the given UITexture instead of calling back.
    /// </summary>
    private IEnumerator LoadingInfo(int id, UITexture ava)
    {
        if (_mManager == null)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "user_info");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("guid", id);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("info_profile=" + www.error);
        }
        else
        {
            // The reply is split on ';'. With at least two fields, the second and first fields,
            // the id and the texture are passed to LoadAva. With fewer fields nothing happens, and
            // no error is logged.
            string[] data = www.text.Split(';');
            if (data.Length > 1)
            {
                _mManager.LoadAva(data[1], id, data[0], false, ava);
            }
        }
        www.Dispose();
    }

    public void ReadStatistic(NetworkManager.NewRequestEventHandler funcAction, int idUser, int idGame)
    {
        StartCoroutine(ReadingStatistic(funcAction, idUser, idGame));
    }

    /// <summary>
    /// -1 is the no-user value and sends nothing. There is no _mManager check, so MainManager must
    /// already be found.
    /// </summary>
    private IEnumerator ReadingStatistic(NewRequestEventHandler funcAction, int idUser, int idGame)
    {
        if (idUser == -1)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "info_profile_stat");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("guid", idUser);
        form.AddField("tid", idGame);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("info_profile_stat=" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void ReadAchievements(NetworkManager.NewRequestEventHandler funcAction, int idUser, int idGame)
    {
        StartCoroutine(ReadingAchievements(funcAction, idUser, idGame));
    }

    /// <summary>
    /// Same guard and form as ReadingStatistic; only func differs, and the raw reply is passed on.
    /// </summary>
    private IEnumerator ReadingAchievements(NewRequestEventHandler funcAction, int idUser, int idGame)
    {
        if (idUser == -1)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "info_profile_achievements");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("guid", idUser);
        form.AddField("tid", idGame);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("info_profile_achievements=" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void ReadGameHistory(NetworkManager.NewRequestEventHandler funcAction, int idUser, int idGame)
    {
        StartCoroutine(ReadingHistory(funcAction, idUser, idGame));
    }

    /// <summary>
    /// Unlike the two requests above, this one checks MainManager rather than the user id, so -1 is
    /// sent to the server as it is.
    /// </summary>
    private IEnumerator ReadingHistory(NewRequestEventHandler funcAction, int idUser, int idGame)
    {
        if (_mManager == null)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "users_games_list");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("guid", idUser);
        form.AddField("tid", idGame);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("users_games_list=" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void ChatRead(NetworkManager.NewRequestEventHandler funcAction, bool bMainChat, int chatType)
    {
        StartCoroutine(ChatReading(funcAction, bMainChat, chatType));
    }

    private IEnumerator ChatReading(NewRequestEventHandler funcAction, bool bMainChat, int chatType)
    {
        // Sends nothing when MainManager is missing or when offline. In both cases _lid is left as
        // it is.
        if (_mManager == null)
            yield break;

        if (!GlobalData.isOnLine)
            yield break;

        // For the main chat, gid is 0 and chatType is kept. For a game chat, gid becomes the
        // current game id and chatType the current game type.
        int gid = (bMainChat) ? 0 : GlobalData.game_ss_idnt;
        chatType = (bMainChat) ? chatType : GlobalData.game_ss_type; // при главном чата будет не игорвой
        WWWForm form = new WWWForm();
        form.AddField("api", "chat");
        form.AddField("func", "get_chat");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("lid", _lid);
        // gt and gid are swapped between the two modes. Main chat with chatType 5 posts gt 0 and
        // gid 5; a game chat in type 3, game 120, posts gt 3 and gid 120.
        form.AddField("gt", (bMainChat) ? gid : chatType);
        form.AddField("gid", (bMainChat) ? chatType : gid);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("get_chat=" + www.error);
            www.Dispose();
        }
        else
        {
            // A "not" or empty reply means nothing new: no callback, and _lid keeps its value.
            if ((www.text != "not") && (www.text != string.Empty))
            {
                string[] data = www.text.Split('|');
                // A reply without a '|' separator is logged and dropped before _lid is touched.
                if (data.Length < 2)
                {
                    Debug.Log("get_chat error: " + www.text);
                    www.Dispose();
                    yield break;
                }
                string[] messClear = data[1].Split(';');
                // TryParse writes 0 into _lid when the field is not a number, so the cursor then
                // goes back to the start, as after ChatLidReset.
                int.TryParse(messClear[0], out _lid);
                if (null != funcAction)
                {
                    funcAction(this, new AnswerWebParams { text = www.text });
                }
                else
                {
                    Debug.Log("funcAction is null");
                }
            }
            www.Dispose();
        }
    }

    /// <summary>
    /// Only resets the cursor; the next ChatRead sends lid 0. No request is made here.
    /// </summary>
    public void ChatLidReset()
    {
        _lid = 0;
    }

    public void ChatPeopleGet(NetworkManager.NewRequestEventHandler funcAction, int indexShow = 1)
    {
        StartCoroutine(ChatPeopleGetting(funcAction, indexShow));
    }

    /// <summary>
    /// Sends indexShow as "list" and, like ChatReading, drops "not" and empty replies without a
    /// callback.
    /// </summary>
    private IEnumerator ChatPeopleGetting(NewRequestEventHandler funcAction, int indexShow)
    {
        if (_mManager == null)
            yield break;

        if (!GlobalData.isOnLine)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("api", "chat");
        form.AddField("func", "get_chat_list");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("list", indexShow);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("get=" + www.error);
            www.Dispose();
        }
        else
        {
            if ((www.text != "not") && (www.text != string.Empty))
            {
                if (null != funcAction)
                {
                    funcAction(this, new AnswerWebParams { text = www.text });
                }
                else
                {
                    Debug.Log("funcAction is null");
                }
            }
            www.Dispose();
        }
    }

    public void ChatSendMsg(string txt, bool bMainChat, int chatType)
    {
        StartCoroutine(SendingMsg(txt, bMainChat, chatType));
    }

    /// <summary>
    /// Uses the same gt and gid mapping as ChatReading, but has no online check and no callback,
    /// and does not change _lid. A transport error is only logged.
    /// </summary>
    private IEnumerator SendingMsg(string txt, bool bMainChat, int chatType)
    {
        if (_mManager == null)
            yield break;

        int gid = (bMainChat) ? 0 : GlobalData.game_ss_idnt;
        chatType = (bMainChat) ? chatType : GlobalData.game_ss_type; // при главном чата будет не игорвой
        WWWForm form = new WWWForm();
        form.AddField("api", "chat");
        form.AddField("func", "add_chat");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("text", txt);
        form.AddField("gt", (bMainChat) ? gid : chatType);
        form.AddField("gid", (bMainChat) ? chatType : gid);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("add_chat=" + www.error);
        }
        www.Dispose();
    }

    public void FishkaGetFree(NetworkManager.NewRequestEventHandler funcAction, int typeReguest)
    {
        Debug.Log("FishkaGetFree");
        StartCoroutine(FishkaCheckingFree(funcAction, typeReguest));
    }

    /// <summary>
    /// Sends typeReguest as "type" to "shop" "bonus", a separate endpoint from CheckBonus's "user"
    /// "bonus".
    /// </summary>
    private IEnumerator FishkaCheckingFree(NewRequestEventHandler funcAction, int typeReguest)
    {
        if (_mManager == null)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("api", "shop");
        form.AddField("func", "bonus");
        form.AddField("type", typeReguest);
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("bonus:(" + typeReguest + ") :" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                // The request type is prepended with ';', which lets one handler tell several
                // bonus types apart; type 2 gives "2;" followed by the reply.
                funcAction(this, new AnswerWebParams { text = typeReguest + ";" + www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
        Debug.Log("NetworkManager: FishkaGetFree is end");
    }

    public void BuyEnergy(NetworkManager.NewRequestEventHandler funcAction, string price)
    {
        StartCoroutine(BuyingEnergy(funcAction, price));
    }

    private IEnumerator BuyingEnergy(NewRequestEventHandler funcAction, string price)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "shop");
        form.AddField("func", "shop_energy");
        form.AddField("price", price);
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("shop_energy_query=" + www.error);
            www.Dispose();
        }
        else
        {
            // The caller gets only a fixed message, never the raw reply. An exact "nm" selects the
            // failure text, and any other body selects the success text.
            string result = (www.text == "nm") ? "Покупка НЕ прошла!" : "Покупка прошла успешно!";
            
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = result });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void BuyPro(NetworkManager.NewRequestEventHandler funcAction, string pro)
    {
        StartCoroutine(BuyingPro(funcAction, pro));
    }

    /// <summary>
    /// The caller receives the raw reply followed by ';' and the result message.
    /// </summary>
    private IEnumerator BuyingPro(NewRequestEventHandler funcAction, string pro)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "shop");
        form.AddField("func", "shop_pro");
        form.AddField("price", pro);
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("shop_pro_query=" + www.error);
        }
        else
        {
            // Same "nm" test as BuyingEnergy, but the raw reply is kept in front. The reply "nm"
            // gives "nm;" followed by the failure text.
            string result = (www.text == "nm") ? "Покупка НЕ прошла!" : "Покупка прошла успешно!";
            
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text + ";" + result });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
        }
        // Disposed after either branch; the error branch only logs.
        www.Dispose();
    }

    public void GiftsReadAll(NetworkManager.NewRequestEventHandler funcAction, int cat, float startDelay)
    {
        StartCoroutine(GiftsReadingAll(funcAction, cat, startDelay));
    }

    private IEnumerator GiftsReadingAll(NewRequestEventHandler funcAction, int cat, float startDelay)
    {
        // Waits for MainManager and then for a non-empty hash, each in one-second steps.
        // startDelay is added only after both are ready, so the total wait can be longer than
        // startDelay.
        while (_mManager == null)
            yield return new WaitForSeconds(1f);
        while (string.IsNullOrEmpty(_mManager.GetHash()))
            yield return new WaitForSeconds(1f);

        yield return new WaitForSeconds(startDelay);
        
        WWWForm form = new WWWForm();
        form.AddField("api", "gifts");
        form.AddField("func", "get_items_list");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("cat", cat);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("get_items_list=" + www.error);
            www.Dispose();
        }
        else
        {
            // An empty body is treated as no data, and the callback is skipped.
            if (www.text.Length > 0)
            {
                if (null != funcAction)
                {
                    funcAction(this, new AnswerWebParams { text = www.text });
                }
                else
                {
                    Debug.Log("funcAction is null");
                }
            }
            www.Dispose();
        }
    }

    public void GiftSend(NetworkManager.NewRequestEventHandler funcAction, int idGift, int idUserTo, string text)
    {
        StartCoroutine(GiftSending(funcAction, idGift, idUserTo, text));
    }

    /// <summary>
    /// Sends the gift, the receiving user and the text, then passes the raw reply on. Only a
    /// missing MainManager stops it early.
    /// </summary>
    private IEnumerator GiftSending(NewRequestEventHandler funcAction, int idGift, int idUserTo, string text)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "gifts");
        form.AddField("func", "add_item");
        form.AddField("gid", idGift);
        form.AddField("uid", idUserTo);
        form.AddField("text", text);
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("add_item=" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void GiftUserRead(NetworkManager.NewRequestEventHandler funcAction, int idUser)
    {
        StartCoroutine(GiftUserReading(funcAction, idUser));
    }

    private IEnumerator GiftUserReading(NewRequestEventHandler funcAction, int idUser)
    {
        // Ids below 1, including 0 and -1, are dropped together with the no-manager case, and no
        // callback is made.
        if (_mManager == null || idUser < 1)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "gifts");
        form.AddField("func", "get_items");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("uid", idUser);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("get_items=" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void FriendsRead(NetworkManager.NewRequestEventHandler funcAction)
    {
        StartCoroutine(FriendReading(funcAction));
    }

    /// <summary>
    /// Sends fixed values: list 2, gid 0 and online 0. Unlike ChatPeopleGetting, it passes any
    /// reply, empty included, to the callback.
    /// </summary>
    private IEnumerator FriendReading(NewRequestEventHandler funcAction)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "chat");
        form.AddField("func", "get_footer_list");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("list", 2);
        form.AddField("gid", 0);
        form.AddField("online", 0);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("get_footer_list=" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void FriendRemove(NetworkManager.NewRequestEventHandler funcAction, int idUser)
    {
        StartCoroutine(FriendRemoving(funcAction, idUser));
    }

    private IEnumerator FriendRemoving(NewRequestEventHandler funcAction, int idUser)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "friends_del");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("guid", idUser);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("friends_del=" + www.error);
            www.Dispose();
        }
        else
        {
            // The user id is prepended with ';' so the handler knows which user the reply
            // concerns; user 57 gives "57;" followed by the reply.
            string strAnswer = "" + idUser + ";" + www.text;

            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = strAnswer });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void FriendAdd(NetworkManager.NewRequestEventHandler funcAction, int idUser)
    {
        StartCoroutine(FriendAdding(funcAction, idUser));
    }

    private IEnumerator FriendAdding(NewRequestEventHandler funcAction, int idUser)
    {
        // A request naming the player's own id (_mManager._myId) is dropped without a request or
        // callback.
        if (_mManager == null || idUser == _mManager._myId)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "friends_add");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("guid", idUser);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("friends_add=" + www.error);
            www.Dispose();
        }
        else
        {
            // Same "id;" prefix as FriendRemoving, so both results can go through one handler.
            string strAnswer = "" + idUser + ";" + www.text;

            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = strAnswer });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void FriendIs(NetworkManager.NewRequestEventHandler funcAction, int idUser)
    {
        StartCoroutine(FriendIsCheking(funcAction, idUser));
    }

    private IEnumerator FriendIsCheking(NewRequestEventHandler funcAction, int id)
    {
        // Uses the same self-check as FriendAdding, but the raw reply is passed on without the id
        // prefix.
        if (_mManager == null || id == _mManager._myId)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "friends_isset");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("guid", id);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("friends_isset=" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void MessagesReadAll(NetworkManager.NewRequestEventHandler funcAction)
    {
        StartCoroutine(MessagesReading(funcAction));
    }

    private IEnumerator MessagesReading(NewRequestEventHandler funcAction)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "message");
        form.AddField("func", "get_list");
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("get_list: " + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void MessagesReadFromPl(NetworkManager.NewRequestEventHandler funcAction, int idPlayer)
    {
        StartCoroutine(MessagesReadingFromPl(funcAction, idPlayer));
    }

    /// <summary>
    /// Unlike the other requests, no log line is written when funcAction is null; the reply is
    /// silently dropped.
    /// </summary>
    private IEnumerator MessagesReadingFromPl(NewRequestEventHandler funcAction, int idPlayer)
    {
        if (_mManager == null)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("api", "message");
        form.AddField("func", "get_user_list");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("uid", idPlayer);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("get_list: " + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            www.Dispose();
        }
    }

    public void MessagesSendMsg(NetworkManager.NewRequestEventHandler funcAction, int idPlayer, string strText)
    {
        StartCoroutine(MessagesSending(funcAction, idPlayer, strText));
    }

    private IEnumerator MessagesSending(NewRequestEventHandler funcAction, int idPlayer, string strText)
    {
        // Null or empty text is dropped at once. Otherwise the coroutine waits in 1.5-second steps
        // until GlobalData.isOnLine is true, so a message written while offline is sent once the
        // flag returns.
        if (_mManager == null || string.IsNullOrEmpty(strText))
            yield break;
        
        while (!GlobalData.isOnLine)
            yield return new WaitForSeconds(1.5f);

        WWWForm form = new WWWForm();
        form.AddField("api", "message");
        form.AddField("func", "add_item");
        form.AddField("hash", _mManager.GetHash());
        form.AddField("uid", idPlayer);
        form.AddField("text", strText);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("add_item=" + www.error);
            www.Dispose();
        }
        else
        {
            if (null != funcAction)
            {
                funcAction(this, new AnswerWebParams { text = www.text });
            }
            else
            {
                Debug.Log("funcAction is null");
            }
            www.Dispose();
        }
    }

    public void MessagesNotifications(NetworkManager.NewRequestEventHandler funcAction)
    {
        StartCoroutine(MessagesNotificationsCheking(funcAction));
    }

    private IEnumerator MessagesNotificationsCheking(NewRequestEventHandler funcAction)
    {
        // Sends nothing when offline or without MainManager, and an empty reply does not reach the
        // callback.
        if (!GlobalData.isOnLine || _mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "message_count");
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("get_message_count Error: " + www.error);
            www.Dispose();
        }
        else
        {
            if (www.text.Length > 0)
            {
                if (null != funcAction)
                {
                    funcAction(this, new AnswerWebParams { text = www.text });
                }
                else
                {
                    Debug.Log("funcAction is null");
                }
            }
            www.Dispose();
        }
    }

    public void RegistrNewUser(NetworkManager.NewRequestEventHandler funcAction, string nick, string email, string pass)
    {
        StartCoroutine(RegistrationNewUser(funcAction, nick, email, pass));
    }

    /// <summary>
    /// Sends login, mail and password without a hash. MainManager is checked only as a guard, and
    /// only a non-empty reply reaches the callback.
    /// </summary>
    private IEnumerator RegistrationNewUser(NewRequestEventHandler funcAction, string nick, string email, string pass)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "glid_reg");
        form.AddField("login", nick);
        form.AddField("mail", email);
        form.AddField("password", pass);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("games_players=" + www.error);
            www.Dispose();
        }
        else
        {
            if (www.text.Length > 0)
            {
                if (null != funcAction)
                {
                    funcAction(this, new AnswerWebParams { text = www.text });
                }
                else
                {
                    Debug.Log("funcAction is null");
                }
            }
            www.Dispose();
        }
    }

    public void EnterUser(NetworkManager.NewRequestEventHandler funcAction, string email, string pass)
    {
        StartCoroutine(EntringUser(funcAction, email, pass));
    }

    /// <summary>
    /// Same shape as registration but with func "glid_auth", mail and password only. An empty reply
    /// is dropped.
    /// </summary>
    private IEnumerator EntringUser(NewRequestEventHandler funcAction, string email, string pass)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "glid_auth");
        form.AddField("mail", email);
        form.AddField("password", pass);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("games_players=" + www.error);
            www.Dispose();
        }
        else
        {
            if (www.text.Length > 0)
            {
                if (null != funcAction)
                {
                    funcAction(this, new AnswerWebParams { text = www.text });
                }
                else
                {
                    Debug.Log("funcAction is null");
                }
            }
            www.Dispose();
        }
    }

    public void EnterVk(NetworkManager.NewRequestEventHandler funcAction, string code)
    {
        StartCoroutine(EntringVk(funcAction, code));
    }

    /// <summary>
    /// Posts only the given code, without a hash. An exact "error" reply gets that code appended
    /// after a comma, such as "error,abc", so the handler sees which code failed; other replies
    /// pass unchanged.
    /// </summary>
    private IEnumerator EntringVk(NewRequestEventHandler funcAction, string code)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "vk_auth");
        form.AddField("code", code);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("games_players=" + www.error);
            www.Dispose();
        }
        else
        {
            if (www.text.Length > 0)
            {
                string result = www.text;
                
                if (result == "error")
                {
                    result = www.text + "," + code;
                }
                
                if (null != funcAction)
                {
                    funcAction(this, new AnswerWebParams { text = result });
                }
                else
                {
                    Debug.Log("funcAction is null");
                }
            }
            www.Dispose();
        }
    }

    public void EnterGmail(NetworkManager.NewRequestEventHandler funcAction, string code)
    {
        StartCoroutine(EnteringGmail(funcAction, code));
    }

    /// <summary>
    /// Same flow as EntringVk under func "gp_auth", including the "error,code" form of a failed
    /// reply.
    /// </summary>
    private IEnumerator EnteringGmail(NewRequestEventHandler funcAction, string code)
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "gp_auth");
        form.AddField("code", code);
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("games_players=" + www.error);
            www.Dispose();
        }
        else
        {
            if (www.text.Length > 0)
            {
                string result = www.text;

                if (result == "error")
                {
                    result = www.text + "," + code;
                }

                if (null != funcAction)
                {
                    funcAction(this, new AnswerWebParams { text = result });
                }
                else
                {
                    Debug.Log("funcAction is null");
                }
            }
            www.Dispose();
        }
    }

    public void AccountExit()
    {
        StartCoroutine(AccountExiting());
    }

    /// <summary>
    /// Sends "glid_exit" with the current hash and reports to no one: no callback, and a transport
    /// error is only logged. Local state, including the hash, is not changed here.
    /// </summary>
    private IEnumerator AccountExiting()
    {
        if (_mManager == null)
            yield break;
        
        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "glid_exit");
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("games_players=" + www.error);
        }
        www.Dispose();
    }

    public void GetTop(NetworkManager.NewRequestEventHandler funcAction, int typeGame, int typeTop)
    {
        StartCoroutine(GettingTop(funcAction, typeGame, typeTop));
    }

    private IEnumerator GettingTop(NewRequestEventHandler funcAction, int typeGame, int typeTop)
    {
        if (_mManager == null)
            yield break;

        // Waits in one-second steps for a non-empty hash after the manager check, so an early call
        // is held until login has produced a hash.
        while (string.IsNullOrEmpty(_mManager.GetHash()))
            yield return new WaitForSeconds(1f);

        WWWForm form = new WWWForm();
        form.AddField("api", "user");
        form.AddField("func", "user_top");
        form.AddField("tid", typeGame);
        form.AddField("list", typeTop);
        form.AddField("hash", _mManager.GetHash());
        WWW www = new WWW(GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("GetTop=" + www.error);
            www.Dispose();
        }
        else
        {
            if (www.text.Length > 0)
            {
                // typeTop is prepended with a comma so the handler knows which list arrived.
                // typeTop 1 gives "1," followed by the reply, and an empty reply is dropped.
                string result = "" + typeTop + "," + www.text;

                if (null != funcAction)
                {
                    funcAction(this, new AnswerWebParams { text = result });
                }
                else
                {
                    Debug.Log("funcAction is null");
                }
            }
            www.Dispose();
        }
    }
}
