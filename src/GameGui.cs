using UnityEngine;

/// <summary>
/// The game GUI of the game prefabs (the "GameGUI" child of the object tagged "GUI"). The lobby
/// needs one thing of it: leaving the game. Everything else of GameGuiBase belongs to the games.
/// </summary>
public class GameGui : GameGuiBase
{
    /// <summary>
    /// Tells the server the player leaves the game; once it has answered, the game goes and the
    /// lobby's main page comes back.
    /// </summary>
    public override void GameExit()
    {
        NetworkManager.Instance.GameExit(GameExited);
    }

    private void GameExited(object sender, AnswerWebParams answer)
    {
        Debug.Log("game exit=" + answer.text);

        MainManager mManager = null;
        GameObject goMainManager = GameObject.FindGameObjectWithTag("MainManager");
        if (goMainManager != null)
            mManager = goMainManager.GetComponent<MainManager>();

        BaseGame game = (mManager != null && mManager._baseGame != null) ? mManager._baseGame : _currGame;
        if (mManager != null)
        {
            mManager._baseGame = null;
            mManager._page = GlobalData.PAGES.MainMenu;
            mManager.requestGameID = -1;
        }

        // The game's objects go: the game's root, and this GUI's root when it is a separate one.
        Transform guiRoot = transform.root;
        if (game != null)
            Destroy(game.transform.root.gameObject);
        if (game == null || game.transform.root != guiRoot)
            Destroy(guiRoot.gameObject);

        if (UIScreenManager.runtime != null)
            UIScreenManager.runtime.ShowMainPage();
    }
}
