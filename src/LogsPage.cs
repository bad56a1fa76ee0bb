/*
 * In-game log viewer. It registers with MainManager, numbers each added line into a text list and
 * a one-line text, and shows its toggle only to admins.
 */
using UnityEngine;

public class LogsPage : MonoBehaviour {
    public Transform trBtnOnOffLogs;
    public Transform trLog;
    public UITextList _textList;
    public GUIText _simpleLogText;    

    public bool _LogOn = true;

    private int numStrings = 1;

    MainManager _mManager;

    /// <summary>
    /// Both controls start hidden, and Start shows them only for an admin.
    /// </summary>
    void Awake () {
        trBtnOnOffLogs.gameObject.SetActive (false);
        _simpleLogText.gameObject.SetActive (false);
    }

    /// <summary>
    /// Sets GlobalData.IsRelease to false for admins and to true otherwise. Without MainManager, it
    /// returns before setting that flag, showing the list or registering.
    /// </summary>
    void Start () {
        GameObject goMainManager = GameObject.FindGameObjectWithTag ("MainManager");
        if (goMainManager != null) {
            _mManager = goMainManager.GetComponent<MainManager> ();
        }        

        if (_mManager == null) {
            trBtnOnOffLogs.gameObject.SetActive (false);
            _simpleLogText.gameObject.SetActive (false);
            return;
        }

        if (_mManager.IsAdmin ()) {
            trBtnOnOffLogs.gameObject.SetActive (true);
            _simpleLogText.gameObject.SetActive (true);
            GlobalData.IsRelease = false;
        }
        else {
            GlobalData.IsRelease = true;
        }
        _textList.transform.parent.gameObject.SetActive (true);
        _mManager.SetLogs (this);
    }

    public void OnShowLogs () {
        trLog.gameObject.SetActive (!trLog.gameObject.activeSelf);
    }

    /// <summary>
    /// Lines are numbered from 1; for example, the third call gives "3)text".
    /// </summary>
    public void AddLogs (string str) {
        string strLog = numStrings + ")" + str;
        _textList.Add (strLog);
        _simpleLogText.text = strLog;
        numStrings++;
    }
}
