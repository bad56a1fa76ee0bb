// Stand-in for the web view plug-in's demo page: records the alert it would show.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UniWebDemo : MonoBehaviour
{
    /// <summary>Each alert the page would show, e.g. "Hit after 1.5 s (first hit)".</summary>
    public readonly List<string> Alerts = new List<string>();

    public void ShowAlertInWebview(float time, bool first)
    {
        Alerts.Add("Hit after " + time.ToString("0.###", CultureInfo.InvariantCulture) + " s" + (first ? " (first hit)" : ""));
    }
}
