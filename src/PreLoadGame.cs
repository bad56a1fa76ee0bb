using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Page lobby: the panel of the chosen game, opened from a menu tile (MainMenuPage.OnClickGame).
/// It replaces the games list, shows the game's picture, name and player count in imgGameType, and
/// keeps TablesPage's table list polled while it is open. TablesPage copies imgGameType and
/// trLevels into its own header.
/// </summary>
public class PreLoadGame : MonoBehaviour
{
    public static PreLoadGame Instance { get; private set; }

    /// <summary>
    /// The panel shown while a game is chosen (MainMenuPage's panelPreload).
    /// </summary>
    public GameObject panelPreload;
    /// <summary>
    /// Game header: UISprite with the game's picture, children "txtType" (name) and "playersTXT"
    /// (players in that game).
    /// </summary>
    public Transform imgGameType;
    /// <summary>
    /// Player level block: "backLvl/txt", "imgLevel/txtLevel", "imgLevel/level".
    /// </summary>
    public Transform trLevels;

    // Menu tile of each game type (index = server type id): true = MainMenuPage._gameCards,
    // false = _gameBoard, and the index in that list (the tiles TopPage copies for its list too).
    private static readonly bool[] tileIsCard = {
        false,
        false, false, false, false, false, false, false, false, // 1-8: chess .. backgammon
        true, true, true, true, true, true, true,               // 9-15: fool .. king
        false, false, false,                                    // 16-18: mahjong, reversi, domino
        true, true                                              // 19-20: preference, pineapple
    };
    private static readonly int[] tileIndex = {
        -1,
        0, 10, 9, 3, 1, 2, 7, 6,
        7, 8, 5, 6, 0, 4, 1,
        8, 5, 4,
        2, 3
    };

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Opens the panel for GlobalData.game_ss_type: the games list hides, the header shows that
    /// game's tile picture, title and player count, and the table list of that game is polled.
    /// </summary>
    public void OpenPreLoad()
    {
        int type = GlobalData.game_ss_type;
        MainMenuPage menu = MainMenuPage.Instance;

        if (menu != null)
        {
            menu._listGames.SetActive(false);
            SetGameHeader(menu, type);
        }
        panelPreload.SetActive(true);

        TablesPage.Instance.ReadTablesList(type);
    }

    private void SetGameHeader(MainMenuPage menu, int type)
    {
        if (type < 1 || type >= tileIndex.Length)
            return;

        List<GameObject> tiles = tileIsCard[type] ? menu._gameCards : menu._gameBoard;
        int index = tileIndex[type];
        if (index < tiles.Count && tiles[index] != null)
        {
            GameObject tile = tiles[index];
            imgGameType.GetComponent<UISprite>().spriteName = tile.GetComponent<UISprite>().spriteName;
            // A tile title may wrap on two lines; the header shows it on one.
            imgGameType.FindChild("txtType").GetComponent<UILabel>().text = tile.transform.FindChild("txt").GetComponent<UILabel>().text.Replace('\n', ' ');
        }
        // The menu's player-count labels are in type id order.
        if (type - 1 < menu._txtNumPlayers.Count)
            imgGameType.FindChild("playersTXT").GetComponent<UILabel>().text = menu._txtNumPlayers[type - 1].text;
    }

    /// <summary>
    /// Hides the panel and shows the games list again; TablesPage's list poll ends at its next pass.
    /// </summary>
    public void ClosePreLoad()
    {
        panelPreload.SetActive(false);
        if (MainMenuPage.Instance != null)
            MainMenuPage.Instance._listGames.SetActive(true);
    }

    public bool IsOpen()
    {
        return panelPreload.activeSelf;
    }
}
