using UnityEngine;

/// <summary>
/// One entry of TopPage's games list (built from its prefab in TopPage.Start): the game type and
/// the label with the game's name. A click selects that game's tops and toggles the list away.
/// </summary>
public class StatisticGameItem : MonoBehaviour
{
    public GlobalData.GAME_TYPE _gameType;
    public UILabel lbl_name;

    void OnClick()
    {
        TopPage.Instance.SelectGame(lbl_name.text, _gameType, true);
    }
}
