/*
 * Abstract MonoBehaviour base for an in-game GUI. It holds the shared scene references: current
 * game, player list, end panel, chat notification, four avatar transforms, UI root and sound
 * clips. Most members are virtual hooks whose base bodies do nothing, so a derived GUI overrides
 * only what it uses. The non-virtual helpers read the end panel: they report whether it is shown,
 * and they look up per-seat prize slots under its "prizes" child.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GameGuiBase : MonoBehaviour {
    [System.Serializable]
    public struct PlayerInfo {
        public int idPlayer;
        public string nick;
        public int posPl;
         public PlayerInfo (int pos) {
            this.idPlayer = -1;
            this.nick = string.Empty;
            this.posPl = pos;
        }
    }

    public BaseGame _currGame;
    public List<PlayerInfo> _plsInfo;
    public Transform _panelEnd;
    public Transform _chatNotification;
    public Transform trAva_01;
    public Transform trAva_02;
    public Transform trAva_03;
    public Transform trAva_04;

    public GameObject UI_RootGame;

    public AudioClip[] clips;

    public virtual void SetNumPlayers (int numPls) {
    }
        
    public virtual void SetMySelf (int posPl, int numPls) {        
    }

    public virtual void GetUserInfo (int posPl) {

    }

    public virtual void SetCountOfGame (string count, bool showCounts = true) {       
    }

    public virtual void InitCounts (int numPls) {        
    }

    public virtual void InitCounts (int numPls, float delay) {        
    }

    public virtual void InitCounts (int numPls, string count) {        
    }

    /// <summary>
    /// The base version returns null, so callers get null unless a derived class overrides it.
    /// </summary>
    public virtual GameObject GetChatobject () {
        return null;
    }

    public virtual void SetUserAmount (int posPl, int numBones) {       
    }

    public virtual void HideLeftAvas (int numPls) {
    }

    public virtual void GameStatusShow (int sid) {        
    }

    public virtual void GameStatusCounts (string counts) {        
    }

    public virtual void SetActivePlayer (int u) {        
    }

    public virtual void SetActivePlayer (int[] pl) {
    }

    public virtual void SetAvaGreen (int pl) {       
    }

    public virtual void ChangeTipOnExit () {        
    }

    public virtual void LoadUserInfo (int idUser, int posPl) {        
    }

    public virtual void propuskHoda (int currPl) {        
    }

    public virtual void ShowDownPanel () {
    }

    public virtual void ShowProfile (string strName) {    
    }

    public virtual void GiveUpShow () {
    }

    /// <summary>
    /// True when the _panelEnd object itself is active.
    /// </summary>
    public bool IsGameStatusOn () {
        return _panelEnd.gameObject.activeSelf;
    }

    /// <summary>
    /// Looks under tr's "prizes" child for a slot named "{numPls}_{posPl}"; for example, 4 players
    /// at seat 2 gives "4_2". A slot that is found is switched on and its UITexture is returned. A
    /// missing slot is logged and gives null.
    /// </summary>
    protected UITexture GetAvaPrize (Transform tr, int posPl, int numPls) {
        string strKey = numPls + "_" + posPl;
        Transform trAva = tr.FindChild ("prizes").FindChild (strKey);
        if (trAva == null) {
            Debug.Log ("GetAvaResult is error: posPl" + posPl + " numPls=" + numPls);
        }
        else {
            trAva.gameObject.SetActive (true);
            return trAva.GetComponent<UITexture> ();
        }
        return null;
    }
    /// <summary>
    /// Puts strPrize into the "txt" label of the same "{numPls}_{posPl}" slot under _panelEnd. It
    /// returns silently when _panelEnd is unset and only logs when the slot is missing. Unlike
    /// GetAvaPrize, it does not activate the slot.
    /// </summary>
    public void PrizesSet (int posPl, int numPls, string strPrize) {
        if (_panelEnd == null) {
            return;
        }
        string strKey = numPls + "_" + posPl;
        Transform trAva = _panelEnd.FindChild ("prizes").FindChild (strKey);
        if (trAva == null) {
            Debug.Log ("PrizesSet is error: posPl" + posPl + " numPls=" + numPls);
        }
        else {
            Transform trPrize = trAva.FindChild ("txt");
            UILabel lblPrize = trPrize.GetComponent<UILabel> ();
            lblPrize.text = strPrize;
        }
    }
    public virtual void GameExit () {
    }    
}
