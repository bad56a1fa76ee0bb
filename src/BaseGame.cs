using UnityEngine;

/// <summary>
/// Component of a running game (on the root of each game prefab, or of the game level). It holds
/// what the lobby hands the game when it starts: the game type, the server's start data (guest or
/// restore data, empty for a new game) and how the player enters. The games themselves build on
/// this and are not part of the lobby.
/// </summary>
public class BaseGame : MonoBehaviour
{
    public enum ENTER_STATUS
    {
        Player,
        Guest,
        Restore
    }

    public GlobalData.GAME_TYPE _gameType = GlobalData.GAME_TYPE.None;
    public string _enterData = string.Empty;
    public ENTER_STATUS _enterStatus = ENTER_STATUS.Player;

    /// <summary>
    /// A game that comes to life reports to the MainManager, which becomes aware of it and hands it
    /// the entry prepared by PlayGame or RunGame.
    /// </summary>
    void Awake()
    {
        GameObject goMainManager = GameObject.FindGameObjectWithTag("MainManager");
        if (goMainManager != null)
        {
            MainManager mManager = goMainManager.GetComponent<MainManager>();
            if (mManager != null)
                mManager.GameLoaded(this);
        }
    }

    public void Enter(GlobalData.GAME_TYPE gameType, string data, ENTER_STATUS status)
    {
        _gameType = gameType;
        _enterData = data ?? string.Empty;
        _enterStatus = status;
        Debug.Log("game " + gameType + " enter " + status + " data=" + _enterData);
    }
}
