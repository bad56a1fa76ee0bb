using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of private conversations, one row per sender, filled by Messager.
/// </summary>
public class UIScreenMessages : UIScreen
{
    public static UIScreenMessages runtime = null;

    public List<MessagesTableItem> messagesItems = new List<MessagesTableItem>();

    public GameObject messageItemPrefab;
    public UIGrid grid;
    public UILabel lbl_messagesCount;

    void Awake()
    {
        runtime = this;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        UpdateMessagesCount();
    }

    /// <summary>
    /// A new row from the prefab, laid out in the grid and kept in messagesItems.
    /// </summary>
    public MessagesTableItem AddMessageItem()
    {
        GameObject row = NGUITools.AddChild(grid.gameObject, messageItemPrefab);
        MessagesTableItem item = row.GetComponent<MessagesTableItem>();
        messagesItems.Add(item);
        grid.Reposition();
        return item;
    }

    /// <summary>
    /// Shows the unread total that Messager's counter holds (it calls this when the counter
    /// changes); "0" hides the label.
    /// </summary>
    public void UpdateMessagesCount()
    {
        string unread = UIScreenManager.runtime._Messager._numNotif.text;
        lbl_messagesCount.text = unread;
        lbl_messagesCount.gameObject.SetActive(!string.IsNullOrEmpty(unread) && unread != "0");
    }
}
