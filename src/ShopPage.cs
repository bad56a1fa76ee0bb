using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Page lobby: the shop's goods grid. A chosen good carries its "border" mark; once a gift has
/// been sent (GiftsPage) the choice is dropped.
/// </summary>
public class ShopPage : MonoBehaviour
{
    public static ShopPage Instance { get; private set; }

    public UIGrid _goodsGrid;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Clears the chosen good: every good in the grid loses its "border" mark.
    /// </summary>
    public void CanselSelGood()
    {
        List<Transform> goods = _goodsGrid.GetChildList();
        foreach (Transform good in goods)
        {
            Transform border = good.FindChild("border");
            if (border != null)
                border.gameObject.SetActive(false);
        }
    }
}
