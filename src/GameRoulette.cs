using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The games of the main screen. items is filled in the scene; each item gets a row from
/// itemPrefab under grid (children "name" and "players" labels, optional "ico" sprite). Only the
/// rows of the chosen category are active.
/// </summary>
public class GameRoulette : MonoBehaviour
{
    public List<GameRouletteItemInfo> items = new List<GameRouletteItemInfo>();

    public GameObject itemPrefab;
    public UIGrid grid;

    private List<GameObject> _rows = null;

    void Awake()
    {
        CreateRows();
    }

    /// <summary>
    /// Rows are made once, in the order of items; a row is named after its game type.
    /// </summary>
    void CreateRows()
    {
        if (_rows != null)
            return;

        _rows = new List<GameObject>();
        foreach (GameRouletteItemInfo item in items)
        {
            GameObject row = NGUITools.AddChild(grid.gameObject, itemPrefab);
            row.name = item.gType.ToString();
            row.transform.FindChild("name").GetComponent<UILabel>().text = item.name;

            Transform ico = row.transform.FindChild("ico");
            if (ico != null)
                ico.GetComponent<UISprite>().spriteName = item.icoName;

            _rows.Add(row);
            ShowPlayersCount(_rows.Count - 1);
        }
    }

    void ShowPlayersCount(int index)
    {
        _rows[index].transform.FindChild("players").GetComponent<UILabel>().text = items[index].playersCount.ToString();
    }

    /// <summary>
    /// Activates the rows of that category's games and deactivates the others.
    /// </summary>
    public void ShowCategory(GameRow_TypeButton.GameType category)
    {
        CreateRows();
        for (int i = 0; i < items.Count; i++)
        {
            _rows[i].SetActive(items[i].gameType == category);
        }
        grid.Reposition();
    }

    /// <summary>
    /// A game the roulette does not hold is ignored: the server counts every game type.
    /// </summary>
    public void UpdateItemInfo(GlobalData.GAME_TYPE gType, int count)
    {
        CreateRows();
        int index = items.FindIndex(a => a.gType == gType);
        if (index < 0)
            return;

        items[index].playersCount = count;
        ShowPlayersCount(index);
    }
}
