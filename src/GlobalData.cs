/// <summary>
/// Values shared by every lobby screen, the network client and the games: server addresses,
/// online flag, the current game type and game id, and the game type table.
/// </summary>
public static class GlobalData
{
    public enum PAGES
    {
        MainMenu,
        WebPlaying
    }

    /// <summary>
    /// The games by their server type id (the ids TablesPage.RunGame and MainMenuPage.OpenRules
    /// use). None (0) is no game.
    /// </summary>
    public enum GAME_TYPE
    {
        None = 0,
        Chess = 1,
        ChessGiveaway = 2,
        Checkers = 3,
        CheckersGiveaway = 4,
        CheckersTwoSteps = 5,
        Corners = 6,
        BackgammonShort = 7,
        Backgammon = 8,
        FoolClassic = 9,
        FoolTransfer = 10,
        Deberch = 11,
        Belot = 12,
        Bridge = 13,
        Thousand = 14,
        King = 15,
        Mahjong = 16,
        Reversi = 17,
        Domino = 18,
        Preference = 19,
        Pineapple = 20
    }

    /// <summary>
    /// Server entry point. set_hash of either lobby replaces both addresses ("hash;url"); these
    /// defaults are used when the host sends the hash alone.
    /// </summary>
    public static string URL = "http://127.0.0.1/api.php";
    /// <summary>
    /// Base of the avatar and gift pictures: URL without "/api.php".
    /// </summary>
    public static string URL2 = "http://127.0.0.1";

    public static bool isOnLine = false;
    public static bool IsRelease = true;
    public static bool IsMobile = false;

    /// <summary>
    /// Server type id of the chosen or running game (0 = none).
    /// </summary>
    public static int game_ss_type = 0;
    /// <summary>
    /// Server id of the running game (0 = none).
    /// </summary>
    public static int game_ss_idnt = 0;
    public static int game_numPls = 0;

    /// <summary>
    /// Player chosen elsewhere as the recipient of a gift; -1 = none.
    /// </summary>
    public static int plId = -1;
    public static string plLogin = string.Empty;

    public static string user_login = string.Empty;
    public static string pathAva = string.Empty;

    /// <summary>
    /// Server type id of a game, e.g. Chess gives 1 and Pineapple 20; None gives 0.
    /// </summary>
    public static int GetGameType(GAME_TYPE gameType)
    {
        return (int)gameType;
    }

    /// <summary>
    /// The game of a server type id; an id outside 1..20 gives None.
    /// </summary>
    public static GAME_TYPE GetGameTypeById(int id)
    {
        if (System.Enum.IsDefined(typeof(GAME_TYPE), id))
            return (GAME_TYPE)id;
        return GAME_TYPE.None;
    }

    /// <summary>
    /// True when the text is a whole number that Int32.Parse accepts.
    /// </summary>
    public static bool IsNumber(string str)
    {
        int value;
        return !string.IsNullOrEmpty(str) && int.TryParse(str, out value);
    }
}
