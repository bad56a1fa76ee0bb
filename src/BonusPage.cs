using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The daily bonus screen. days holds the day cells in order (day 1 first); each cell has a child
/// "mark" shown once that day's bonus is taken. superBonusPanel is the super bonus offer.
/// </summary>
public class BonusPage : UIScreen
{
    public GameObject daysPanel;
    public List<GameObject> days = new List<GameObject>();
    public GameObject superBonusPanel;

    /// <summary>
    /// No day marked and no super bonus: the page as a new account finds it.
    /// </summary>
    public void ClearDays()
    {
        days.ForEach(a => a.transform.FindChild("mark").gameObject.SetActive(false));
        superBonusPanel.SetActive(false);
    }

    /// <summary>
    /// The daily bonus of that day: the cells of days 1..day are marked (a day past the last cell
    /// marks them all).
    /// </summary>
    public void CreateContent(int day)
    {
        ClearDays();
        daysPanel.SetActive(true);
        for (int i = 0; i < days.Count && i < day; i++)
        {
            days[i].transform.FindChild("mark").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Nothing calls Show for the super bonus, so the page shows itself with that panel instead of
    /// the days.
    /// </summary>
    public void ShowSuperBonus()
    {
        ClearDays();
        daysPanel.SetActive(false);
        superBonusPanel.SetActive(true);
        Show(false);
    }
}
