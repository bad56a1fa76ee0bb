using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screen about one game. While it is shown it rotates its ad banners: every adsInterval
/// seconds one of ads, picked at random, is the only one active.
/// </summary>
public class UIScreenGameInfo : UIScreen
{
    public static UIScreenGameInfo runtime = null;

    public List<GameObject> ads = new List<GameObject>();
    public float adsInterval = 5f;

    private bool _showingAds = false;
    private float _nextAdTime = 0f;

    void Awake()
    {
        runtime = this;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        _showingAds = ads.Count > 0;
        _nextAdTime = Time.time;
    }

    public override void BeforeHide()
    {
        StopRandomAds();
        base.BeforeHide();
    }

    void Update()
    {
        if (!_showingAds || Time.time < _nextAdTime)
            return;

        int pick = Random.Range(0, ads.Count);
        for (int i = 0; i < ads.Count; i++)
        {
            ads[i].SetActive(i == pick);
        }
        _nextAdTime = Time.time + adsInterval;
    }

    /// <summary>
    /// The rotation stops and every banner is hidden.
    /// </summary>
    public void StopRandomAds()
    {
        _showingAds = false;
        ads.ForEach(a => a.SetActive(false));
    }
}
