/*
 * Polls the server for private letters and for the unread-notification count, updating the
 * messages screen and the notification icon. Two coroutines run side by side, both governed by
 * _bReadMsg. Letters update or create MessagesTableItem rows keyed by sender id. The count drives
 * the icon, its label and a sound. Avatars come from MainManager's cache or are downloaded and
 * added to it.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class Messager : MonoBehaviour {
    public GameObject _icoNotif;
    public UILabel _numNotif;

    private bool _bReadMsg = true;
    void Start () {
        // Both loops poll every 10 seconds once they are running. They are started by name, so
        // that CheckMsgs can stop them by name.
        StartCoroutine ("ReadMsgs", 10f);
        StartCoroutine ("ReadMsgsNot", 10f);
    }    

    /// <summary>
    /// Clearing the flag stops both loops. Setting it replaces the running loops with a fresh
    /// pair.
    /// </summary>
    public void CheckMsgs (bool state) {
        _bReadMsg = state;
        if (!_bReadMsg) {
            StopCoroutine ("ReadMsgs");
            StopCoroutine ("ReadMsgsNot");
        }
        else {
            StopCoroutine ("ReadMsgs");
            StopCoroutine ("ReadMsgsNot");
            StartCoroutine ("ReadMsgs", 10f);
            StartCoroutine ("ReadMsgsNot", 10f);
        }
    }

    /// <summary>
    /// After a 3-second pause, it waits in one-second steps until the user id is at least 1. Each
    /// round after that fetches all letters, unless the private chat or messages screen is open.
    /// </summary>
    IEnumerator ReadMsgs (float delayTime) {
        yield return new WaitForSeconds (3);
        while (UIScreenManager.runtime._mManager._myId < 1) {
            yield return new WaitForSeconds (1);
        }

        while (_bReadMsg) {            
            if (!UIScreenPrivateChat.runtime.IsOpen () && !UIScreenMessages.runtime.IsOpen ()) {
                NetworkManager.Instance.MessagesReadAll (RecieveNewLetters);
            }
            
            yield return new WaitForSeconds (delayTime);
            Debug.Log ("ReadMsgs");
        }
    }

    /// <summary>
    /// After 3 seconds it asks for notifications whenever the user id is non-zero, without waiting
    /// for a positive id. While the chat or messages screen is open, it repeats every second
    /// instead of every delayTime.
    /// </summary>
    IEnumerator ReadMsgsNot (float delayTime) {
        yield return new WaitForSeconds (3);

        while (_bReadMsg) {
            if (UIScreenManager.runtime._mManager._myId != 0) {
                NetworkManager.Instance.MessagesNotifications (RecieveNewNotification);
            }

            if (UIScreenPrivateChat.runtime.IsOpen () || UIScreenMessages.runtime.IsOpen ()) {
                yield return new WaitForSeconds (1);
            }
            else {
                yield return new WaitForSeconds (delayTime);
            }

            Debug.Log ("ReadMsgsNot");
        }  
    }    

    /// <summary>
    /// Replies of two characters or fewer carry no letters. For a known sender, a higher message id
    /// replaces the row's text, time and count, and a lower or equal id is ignored. An unknown
    /// sender gets a new row named by sender id, with an avatar. A record whose first field is not
    /// a number stops the rest of the reply.
    /// </summary>
    private void RecieveNewLetters (object sender, AnswerWebParams sendparams) {
        if (sendparams.text.Length <= 2) {
            return;
        }
        string[] msgs = sendparams.text.Split (';');
        //0pk,1idFrom,2login,3path,4cdate,5text[,6read,7len]
        foreach (string msg in msgs) {
            string[] arrMsg = msg.Split (new string[] { "<!>" }, System.StringSplitOptions.None);
            int idMess = 0;
            if (!int.TryParse (arrMsg[0], out idMess)) {
                Debug.Log ("msgError:" + arrMsg);
                break; 
            }

            int idFrom = int.Parse (arrMsg[1]);
            MessagesTableItem tableMsg = GetMsgFrom (idFrom);

            if (tableMsg != null && idMess > tableMsg._idMess) {
                tableMsg._idMess = idMess;
                tableMsg.message = arrMsg[5];
                tableMsg.time = arrMsg[4];

                if (arrMsg.Length > 6) {
                    // Field 6 equal to "0" shows the msgCount badge, and field 7 is stored as the
                    // count.
                    bool activeMsgCount = arrMsg[6] == "0";
                    tableMsg.msgCount = int.Parse (arrMsg[7]);
                    tableMsg.transform.FindChild ("msgCount").gameObject.SetActive (activeMsgCount);
                }
                else {
                    tableMsg.msgCount = 0;
                }

            }
            else if (tableMsg == null) {
                MessagesTableItem newMsg = UIScreenMessages.runtime.AddMessageItem ();
                newMsg._idMess = idMess;
                newMsg._idFrom = idFrom;
                newMsg.message = arrMsg[5];
                newMsg.userName = arrMsg[2];
                newMsg.time = arrMsg[4];
                if (arrMsg.Length > 6) {
                    bool activeMsgCount = arrMsg[6] == "0";
                    newMsg.msgCount = int.Parse (arrMsg[7]);
                    newMsg.transform.FindChild ("msgCount").gameObject.SetActive (activeMsgCount);
                }
                else {
                    newMsg.msgCount = 0;
                }
                newMsg.ico_online.gameObject.SetActive (false);
                newMsg.canBeRemoved = false;
                newMsg.type = Messages_SliderItem.Type.Messages;
                newMsg.name = idFrom.ToString ();

                Texture2D ava2d = UIScreenManager.runtime._mManager.GetAva (idFrom);

                if (ava2d != null) {
                    UITexture avaTexture = newMsg.transform.FindChild ("avatar").FindChild ("Texture").GetComponent<UITexture> ();
                    avaTexture.mainTexture = ava2d;
                }
                else {
                    StartCoroutine (LoadAva (arrMsg[3], idFrom, arrMsg[2], newMsg.transform.FindChild ("avatar").FindChild ("Texture").GetComponent<UITexture> ()));
                }
            }
        }
    }

    /// <summary>
    /// Acts only when the count text changes, so a repeated count neither replays the sound nor
    /// refreshes the screen. A count of "0" hides the icon.
    /// </summary>
    private void RecieveNewNotification (object sender, AnswerWebParams sendparams) {
        if (_numNotif.text != sendparams.text) {
            _numNotif.text = sendparams.text;
            _icoNotif.gameObject.SetActive (sendparams.text != "0");
            if (sendparams.text != "0") {
                SoundManager.Instance.NewMessage ();
            }
            UIScreenMessages.runtime.UpdateMessagesCount ();
        }        
    }

    /// <summary>
    /// First row whose sender id matches, or null when none does.
    /// </summary>
    MessagesTableItem GetMsgFrom (int idFrom) {
        return UIScreenMessages.runtime.messagesItems.FirstOrDefault (item => item._idFrom == idFrom);
    }

    /// <summary>
    /// Downloads the avatar onto the given widget and caches it in MainManager; an empty path skips
    /// the download.
    /// </summary>
    IEnumerator LoadAva (string path, int idUser, string login, UITexture ava) {
        if (string.IsNullOrEmpty (path)) {
            yield break;
        }

        string url = GlobalData.URL2 + path;
        WWW www = new WWW (url);
        yield return www;
        if (www.error != null) {
            Debug.Log ("ava: " + www.error);
        }
        else {
            Texture2D text2D = new Texture2D (100, 100);
            www.LoadImageIntoTexture (text2D);
            ava.mainTexture = text2D;
            UIScreenManager.runtime._mManager.AddAvaItem (idUser, path, login, text2D);
        }
        www.Dispose ();  
    }
}
