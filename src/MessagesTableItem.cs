using UnityEngine;

/// <summary>
/// One conversation row: the sender, the last letter, its time and the unread badge. The
/// properties write straight to the row's labels.
/// </summary>
public class MessagesTableItem : Messages_SliderItem
{
    public int _idMess;
    public int _idFrom;

    public UILabel lbl_message;
    public UILabel lbl_userName;
    public UILabel lbl_time;
    /// <summary>The label inside the "msgCount" badge child.</summary>
    public UILabel lbl_msgCount;
    public UISprite ico_online;

    private int _msgCount = 0;

    public string message
    {
        get { return lbl_message.text; }
        set { lbl_message.text = value; }
    }

    public string userName
    {
        get { return lbl_userName.text; }
        set { lbl_userName.text = value; }
    }

    public string time
    {
        get { return lbl_time.text; }
        set { lbl_time.text = value; }
    }

    /// <summary>
    /// No unread letters hides the "msgCount" badge; whether a count shows is Messager's call.
    /// </summary>
    public int msgCount
    {
        get { return _msgCount; }
        set
        {
            _msgCount = value;
            lbl_msgCount.text = value.ToString();
            if (value <= 0)
                transform.FindChild("msgCount").gameObject.SetActive(false);
        }
    }
}
