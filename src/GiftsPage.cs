/*
 * Runs the gift screen: it fills a catalogue grid from the server in three categories, lets the
 * player pick a gift and a recipient in a tweened send panel, and posts the gift. Catalogue items
 * are named "id,name". OnClickOnGift and SendGift(Transform) parse that name back into _idSendGift
 * and _txtGiftName. _selId holds the recipient. It is set by the login lookup, by the profile page
 * or from GlobalData, and SendGift reads it. Gift images and avatars come from MainManager's
 * caches first and are downloaded and added on a miss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftsPage : MonoBehaviour {
    public GameObject _modalGift;
    public GameObject _itemGiftPrefab;
    public UIGrid _tableGiftGride;
    public UIScrollBar _tableGiftScrollBar;
    public UIScrollView _tableGiftScroll;
    public string _txtGiftName;
    public UIInput _inputText;
    public UIInput _userNameFull;
    public GameObject panelGiftSend;
    TweenScale _tweenScale;
    TweenPosition _tweenPos;
    public UIGrid _sendGride;
    public UIScrollView _sendView;
    public UIScrollBar _sendScrollBar;
    public GameObject _modalGifRecieve;
    public UILabel _txtGiftRName;
    public UILabel _txtUserRName;
    public UILabel _txtRecieveText;

    /// <summary>
    /// Recipient user id, where -1 means none. It is cleared after a successful send, by
    /// CancelPlayer and when the panel finishes closing.
    /// </summary>
    int _selId = -1;
    /// <summary>
    /// Gift chosen for sending; OnClickSendGift does nothing while this is -1.
    /// </summary>
    int _idSendGift = -1;

    MainManager _mManager;
    /// <summary>
    /// Direction of the last panel tween: true after CloseGiftSend, false after OpenGiftSend.
    /// FinishGiftSendTween reads it.
    /// </summary>
    bool _toggleTween = false;

    /// <summary>
    /// MainManager is found by tag and may stay null, in which case every server coroutine ends at
    /// once. Submitting the name input runs the login lookup.
    /// </summary>
    void Start () {
        GameObject goMainManager = GameObject.FindGameObjectWithTag ("MainManager");
        if (goMainManager != null) {
            _mManager = goMainManager.GetComponent<MainManager> ();
        }
        _tweenScale = panelGiftSend.GetComponent<TweenScale> ();
        _tweenPos = panelGiftSend.GetComponent<TweenPosition> ();

        EventDelegate.Set (_userNameFull.onSubmit, CheckLogin);
    }

    /// <summary>
    /// Requests categories 1, 2 and 3 after 0, 0.3 and 0.6 seconds, so the three requests are
    /// staggered. All three fill the same grid.
    /// </summary>
    public void OnShowPanel () {
        if (_modalGift == null) {
            Debug.Log ("_modalGift = null");
            return;
        }
        StartCoroutine (ReadAllGifts (1, 0.0f));
        StartCoroutine (ReadAllGifts (2, 0.3f));
        StartCoroutine (ReadAllGifts (3, 0.6f));
    }

    /// <summary>
    /// The panel stays active while the tweens run backwards; it is hidden only when
    /// FinishGiftSendTween sees the flag set here.
    /// </summary>
    public void CloseGiftSend () {
        _toggleTween = true;
        panelGiftSend.transform.FindChild ("backDack").gameObject.SetActive (false);
        _tweenScale.PlayReverse ();
        _tweenPos.PlayReverse ();
    }

    /// <summary>
    /// The panel must be active before the tweens play forward. backDack stays hidden until
    /// FinishGiftSendTween shows it.
    /// </summary>
    public void OpenGiftSend () {
        panelGiftSend.SetActive (true);
        panelGiftSend.transform.FindChild ("backDack").gameObject.SetActive (false);
        _toggleTween = false;
        _tweenScale.PlayForward ();
        _tweenPos.PlayForward ();
    }

    /// <summary>
    /// After a close, it hides the panel and drops the recipient. After an open, it shows the
    /// backDack overlay. The flag is reset either way.
    /// </summary>
    public void FinishGiftSendTween () {
        if (_toggleTween) {
            panelGiftSend.SetActive (false);
            _selId = -1;
        }
        else {
            panelGiftSend.transform.FindChild ("backDack").gameObject.SetActive (true);
        }
        _toggleTween = false;
    }

    /// <summary>
    /// strId is "id,name"; for example, "7,Rose" gives gift 7 named Rose. The panel opens only if
    /// MainManager already caches that gift's image, otherwise the click has no visible effect. A
    /// player id in GlobalData preselects that player, in the white colour TryFindLogin uses for a
    /// match.
    /// </summary>
    public void OnClickOnGift (string strId) {
        Debug.Log ("OnClickOnGift=" + strId);

        Transform panelGiftSend = this._modalGift.transform.FindChild ("panelGiftSend");

        string[] ss = strId.Split (',');
        int id = int.Parse (ss[0]);
        this._txtGiftName = ss[1];

        Texture2D text2D = _mManager.GetGift (id);
        if (text2D != null) {
            Transform panelGift = panelGiftSend.FindChild ("panelGift");
            UITexture gift2d = panelGift.FindChild ("texture2d").GetComponent<UITexture> ();
            gift2d.mainTexture = text2D;
            gift2d.MarkAsChanged ();

            _idSendGift = id;

            if (GlobalData.plId != -1) {
                _selId = GlobalData.plId;
                _userNameFull.value = GlobalData.plLogin;
                _userNameFull.activeTextColor = Color.white;
            }

            OpenGiftSend ();
        }
    }

    public void OnClickSendGift () {
        if (_idSendGift == -1) {
            return;
        }
        StartCoroutine (SendGift ());
    }

    /// <summary>
    /// Posts the gift, recipient and message text. The reply "ok" clears both ids, closes the panel
    /// and cancels the shop selection. "not_money" and any other reply are only logged, so the
    /// panel stays open with its choices.
    /// </summary>
    private IEnumerator SendGift () {
        if (_mManager == null) {
            yield break;
        }

        WWWForm form = new WWWForm ();
        form.AddField ("api", "gifts");
        form.AddField ("func", "add_item");
        form.AddField ("gid", _idSendGift);
        form.AddField ("uid", _selId);
        form.AddField ("text", _inputText.value);
        form.AddField ("hash", _mManager.GetHash ());

        WWW www = new WWW (GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty (www.error)) {
            Debug.Log ("add_item=" + www.error);
        }
        else {
            if (www.text == "ok") {
                Debug.Log ("add_item send success");
                _idSendGift = _selId = -1;
                CloseGiftSend ();
                ShopPage.Instance.CanselSelGood ();
            }
            else if (www.text == "not_money") {
                Debug.Log ("not_money");
            }
            else {
                Debug.Log ("error: " + www.text);
            } 
        }
        www.Dispose ();
    }

    /// <summary>
    /// The reply is ';'-separated records of "id,price-prefixed" fields in the order id, name,
    /// price, image path. A record whose id already names a grid child is skipped, so overlapping
    /// categories and repeated openings add no duplicates. A new item gets the name "id,name", the
    /// price label, and either the cached image or a LoadGift download. The grid is laid out again
    /// after each item.
    /// </summary>
    private IEnumerator ReadAllGifts (int cat, float startDelay) {
        if (_mManager == null) {
            yield break;
        }
        yield return new WaitForSeconds (startDelay);
        WWWForm form = new WWWForm ();
        form.AddField ("api", "gifts");
        form.AddField ("func", "get_items_list");
        form.AddField ("hash", _mManager.GetHash ());
        form.AddField ("cat", cat);

        WWW www = new WWW (GlobalData.URL, form);
        yield return www;

        if (!string.IsNullOrEmpty (www.error)) {
            Debug.Log ("get_items_list=" + www.error);
        }
        else {
            // An empty reply is only logged, and the grid keeps its items.
            if (www.text.Length > 0) {
                string[] strGifts = www.text.Split (';');
                foreach (string str in strGifts) {
                    string[] part = str.Split (',');
                    bool bIn = false;
                    // The child list is fetched again for each record, so items added earlier in
                    // this same reply are checked too.
                    List<Transform> list = _tableGiftGride.GetChildList ();
                    foreach (Transform tr in list) {
                        string[] arr = tr.name.Split (',');
                        if (arr[0] == part[0]) { 
                            bIn = true;
                            break;
                        }
                    }
                    if (!bIn) {
                        // Only the id of this struct is set and read.
                        GiftData newGift;
                        newGift.id = int.Parse (part[0]);

                        GameObject item = NGUITools.AddChild (_tableGiftGride.gameObject, _itemGiftPrefab);
                        item.name = part[0] + "," + part[1];
                        UILabel txtPrice = item.transform.FindChild ("txtPrice").GetComponent<UILabel> ();
                        txtPrice.text = part[2];

                        Texture2D text2D = _mManager.GetGift (newGift.id);

                        if (text2D != null) {
                            UITexture txtAva = item.transform.FindChild ("texture2d").GetComponent<UITexture> ();
                            txtAva.mainTexture = text2D;
                        }
                        else {
                            StartCoroutine (LoadGift (part[3], newGift.id, item, part[1]));
                        }
                        _tableGiftGride.Reposition ();

                        _tableGiftScroll.ResetPosition ();
                    }
                }
            }
            else {
                Debug.Log ("get_items_list=" + www.text);
            }
        }        
        www.Dispose ();
    }

    /// <summary>
    /// Shows the chosen catalogue item as the only entry in the send grid and records its id and
    /// name. Destroy is deferred to the end of the frame, so the old entries leave the grid first
    /// and Reposition lays out the new one alone.
    /// </summary>
    public void SendGift (Transform trItem) {
        List<Transform> arrChild = _sendGride.GetChildList ();
        for (int i = 0; i < arrChild.Count; i++) {
            arrChild[i].parent = null;
            Destroy (arrChild[i].gameObject);
        }
        arrChild.Clear ();

        string[] ss = trItem.name.Split (',');
        _txtGiftName = ss[1];
        _idSendGift = int.Parse (ss[0]);

        GameObject item = NGUITools.AddChild (_sendGride.gameObject, _itemGiftPrefab);
        item.name = trItem.name;
        // The copy is shown as selected but inert: border on, check background off, button
        // disabled and sprite fill at zero.
        item.transform.FindChild ("border").gameObject.SetActive (true);
        item.transform.FindChild ("txtPrice").GetComponent<UILabel> ().text = trItem.FindChild ("txtPrice").GetComponent<UILabel> ().text;
        item.transform.FindChild ("texture2d").GetComponent<UITexture> ().mainTexture = trItem.FindChild ("texture2d").GetComponent<UITexture> ().mainTexture;
        item.transform.FindChild ("backCheck").gameObject.SetActive (false);
        item.GetComponent<UIButton> ().enabled = false;
        item.GetComponent<UISprite> ().fillAmount = 0;

        _sendGride.Reposition ();
        _sendView.ResetPosition ();

        panelGiftSend.transform.FindChild ("btnSend").FindChild ("txtPrize").GetComponent<UILabel> ().text = trItem.FindChild ("txtPrice").GetComponent<UILabel> ().text;

        // An open profile page supplies the recipient through SetUser(int). With no profile and no
        // recipient, the user area resets to just the plus button. An existing recipient leaves
        // the area as it is.
        if (ProfilePage.Instance.IsOpen ()) {
            SetUser (ProfilePage.Instance.GetOpenId ());
        }
        else if (_selId == -1) {
            Transform backUsers = panelGiftSend.transform.FindChild ("backUsers");
            backUsers.FindChild ("btnPlus").gameObject.SetActive (true);
            backUsers.FindChild ("btnEnterUser").gameObject.SetActive (false);
            backUsers.FindChild ("InputName").gameObject.SetActive (false);
            backUsers.FindChild ("backAva").gameObject.SetActive (false);
            backUsers.FindChild ("ava").gameObject.SetActive (false);
            backUsers.FindChild ("backText").gameObject.SetActive (false);
            backUsers.FindChild ("txt").gameObject.SetActive (false);
            backUsers.FindChild ("btnDelPlayer").gameObject.SetActive (false);
        }
        OpenGiftSend ();
    }

    /// <summary>
    /// Entry mode: the shown user's avatar, texts and delete button are hidden, and the plus button
    /// gives way to the name input and its confirm button.
    /// </summary>
    public void PlusUserBtn () {
        Transform backUsers = panelGiftSend.transform.FindChild ("backUsers");
        backUsers.FindChild ("backAva").gameObject.SetActive (false);
        backUsers.FindChild ("ava").gameObject.SetActive (false);
        backUsers.FindChild ("backText").gameObject.SetActive (false);
        backUsers.FindChild ("txt").gameObject.SetActive (false);
        backUsers.FindChild ("btnDelPlayer").gameObject.SetActive (false);

        backUsers.FindChild ("btnPlus").gameObject.SetActive (false);
        backUsers.FindChild ("InputName").gameObject.SetActive (true);
        backUsers.FindChild ("btnEnterUser").gameObject.SetActive (true);
    }

    public void CancelPlayer () {
        _selId = -1;
        _userNameFull.value = string.Empty;
        PlusUserBtn ();
    }

    /// <summary>
    /// With no recipient yet, it first resolves one from the typed login; if that fails, nothing
    /// changes. On success it switches the area to showing a user at once. The login label and
    /// avatar appear later, from LoadUserInfo.
    /// </summary>
    public void SetUser () {
        if (_selId == -1) {
            CheckLogin ();
        }

        if (_selId == -1) {
            Debug.Log ("can't find user by nick:" + _userNameFull.value);
            return ;
        }

        StartCoroutine (LoadUserInfo (_selId));
            
        Transform backUsers = panelGiftSend.transform.FindChild ("backUsers");
        backUsers.FindChild ("btnPlus").gameObject.SetActive (false);
        backUsers.FindChild ("btnEnterUser").gameObject.SetActive (false);
        backUsers.FindChild ("InputName").gameObject.SetActive (false);

        backUsers.FindChild ("backAva").gameObject.SetActive (true);
        backUsers.FindChild ("backText").gameObject.SetActive (true);
        backUsers.FindChild ("btnDelPlayer").gameObject.SetActive (true);
    }

    /// <summary>
    /// Setting the id first makes SetUser skip the login lookup.
    /// </summary>
    public void SetUser (int id) {
        _selId = id;
        SetUser ();
    }

    /// <summary>
    /// The reply splits on ';', with the login first and the avatar path second. The avatar widget
    /// is shown right away, either with the cached image or before LoadAva finishes.
    /// </summary>
    private IEnumerator LoadUserInfo (int id) {
        if (_mManager == null || id == -1) {
            if (id == -1) {
                Debug.Log ("id == -1");
            }
            yield break;
        }
        WWWForm form = new WWWForm ();
        form.AddField ("api", "user");
        form.AddField ("func", "info_profile");
        form.AddField ("hash", _mManager.GetHash ());
        form.AddField ("guid", id);
        form.AddField ("gid", GlobalData.game_ss_idnt);

        WWW www = new WWW (GlobalData.URL, form);
        yield return www;
        if (www.error != null) {
            Debug.Log ("info_profile=" + www.error);
        }
        else {
            string[] ss = www.text.Split (';');
            Transform backUsers = panelGiftSend.transform.FindChild ("backUsers");
            UILabel txtLogin = backUsers.FindChild ("txt").GetComponent<UILabel> ();
            txtLogin.text = ss[0];
            txtLogin.gameObject.SetActive (true);

            Texture2D ava2d = _mManager.GetAva (id);
            if (ava2d != null) {
                UITexture txtAva = backUsers.FindChild ("ava").GetComponent<UITexture> ();
                txtAva.mainTexture = ava2d;
            }
            else {
                StartCoroutine (LoadAva (ss[1], id, ss[0], backUsers));
            }
            backUsers.FindChild ("ava").gameObject.SetActive (true);
        }
        www.Dispose ();
    }

    /// <summary>
    /// Return confirms only while the panel is open, a recipient id is already resolved, and the
    /// name input is visible.
    /// </summary>
    void Update () {
        if (panelGiftSend.activeSelf && _selId != -1) {
            if (Input.GetKeyDown (KeyCode.Return)) {
                Transform backUsers = panelGiftSend.transform.FindChild ("backUsers");
                if (backUsers.FindChild ("InputName").gameObject.activeSelf) {
                    SetUser ();
                }
            }
        }
    }

    private void CheckLogin () {
        TryFindLogin (_userNameFull.value);
    }

    /// <summary>
    /// A match stores the id, shows the text white and takes focus off the input. No match, or no
    /// MainManager, clears the recipient and greys the text.
    /// </summary>
    public void TryFindLogin (string str) {
        if (_mManager == null) {
            _selId = -1;
            _userNameFull.activeTextColor = Color.gray;
            return;
        }

        int id = _mManager.GetIdByLogin (str);
        Color color;
        if (id == -1) {
            color = Color.gray; 
            _selId = -1;
        }
        else {
            _selId = id;
            color = Color.white;
        }
        _userNameFull.activeTextColor = color;
        if (_selId != -1) {
            _userNameFull.RemoveFocus ();
        }            
    }

    /// <summary>
    /// Fetches URL2 plus the relative path, puts the image on the item and caches it in MainManager
    /// under the gift id, which arrives as idUser, and the gift name. An empty path skips the
    /// download. LoadImageIntoTexture replaces the 100x100 placeholder size with the image's own
    /// size.
    /// </summary>
    private IEnumerator LoadGift (string path, int idUser, GameObject item, string nameGift) {
        if (string.IsNullOrEmpty (path)) {
            yield break;
        }
        string url = GlobalData.URL2 + path;
        WWW www = new WWW (url);
        yield return www;
        if (www.error != null) {
            Debug.Log ("ava: " + www.error + " url=" + url);
        }
        else {
            Texture2D text2D = new Texture2D (100, 100);
            www.LoadImageIntoTexture (text2D);
            UITexture txtAva = item.transform.FindChild ("texture2d").GetComponent<UITexture> ();
            txtAva.mainTexture = text2D;
            txtAva.MakePixelPerfect ();
            _mManager.AddGift (idUser, nameGift, text2D);
        }
        www.Dispose ();
    }

    /// <summary>
    /// The widget gets a copy scaled to its own width and height, while the cache gets the unscaled
    /// texture with the path and login.
    /// </summary>
    private IEnumerator LoadAva (string path, int idUser, string login, Transform tr) {
        if (string.IsNullOrEmpty (path)) {
            yield break;
        }

        string url = GlobalData.URL2 + path;
        WWW www = new WWW (url);
        yield return www;
        if (www.error != null) {
            Debug.Log ("ava: " + www.error + " url=" + url);
        }
        else {
            UITexture txtAva = tr.FindChild ("ava").GetComponent<UITexture> ();
            Texture2D text2D = new Texture2D (100, 100);
            www.LoadImageIntoTexture (text2D);
            txtAva.mainTexture = Image.scaleTexture (text2D, txtAva.width, txtAva.height);
            _mManager.AddAvaItem (idUser, path, login, text2D);
        }
        www.Dispose ();
    }
}
