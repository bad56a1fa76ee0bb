using System.Collections;
using UnityEngine;

/// <summary>
/// Page lobby: the profile page. It shows the player's own profile; its avatar widget is where
/// TablesPage takes the player's own picture from, so the page loads that picture once the
/// player's id is known. GiftsPage sends to the player whose profile is open.
/// </summary>
public class ProfilePage : MonoBehaviour
{
    public static ProfilePage Instance { get; private set; }

    /// <summary>
    /// The page's panel; the profile counts as open while it is shown.
    /// </summary>
    public GameObject panelProfile;
    public UITexture _uiAva;

    private MainManager _mManager;
    private int _openId = -1;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        GameObject goMainManager = GameObject.FindGameObjectWithTag("MainManager");
        if (goMainManager != null)
            _mManager = goMainManager.GetComponent<MainManager>();

        if (_mManager != null)
            StartCoroutine(ShowMyProfile());
    }

    /// <summary>
    /// Waits for the user-info poll to tell the player's id, then shows that profile's avatar:
    /// from the cache, or loaded through the server's user_info (which also caches it).
    /// </summary>
    private IEnumerator ShowMyProfile()
    {
        while (_mManager._myId < 1)
            yield return new WaitForSeconds(1f);

        _openId = _mManager._myId;

        Texture2D ava = _mManager.GetAva(_openId);
        if (ava != null)
            _uiAva.mainTexture = ava;
        else
            NetworkManager.Instance.LoadingAvaTable(_openId, _uiAva);
    }

    public bool IsOpen()
    {
        return panelProfile.activeSelf;
    }

    /// <summary>
    /// Id of the player whose profile the page shows; -1 until it is known.
    /// </summary>
    public int GetOpenId()
    {
        return _openId;
    }
}
