using UnityEngine;

/// <summary>
/// Page lobby: the tournament blocks of the tables panel, the children of this object. TablesPage
/// shows the weekly block on its "every week" tab and hides every block on the other tabs and when
/// a game starts.
/// </summary>
public class TournamentPage : MonoBehaviour
{
    public static TournamentPage Instance { get; private set; }

    /// <summary>
    /// The weekly tournaments block (a child of this object).
    /// </summary>
    public GameObject panelEveryWeek;

    void Awake()
    {
        Instance = this;
    }

    public void HideAll()
    {
        foreach (Transform block in transform)
            block.gameObject.SetActive(false);
    }

    public void ShowEveryWeek()
    {
        HideAll();
        panelEveryWeek.SetActive(true);
    }
}
