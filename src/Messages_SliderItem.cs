using UnityEngine;

/// <summary>
/// A row of the messages list: what it stands for and whether the player may remove it.
/// </summary>
public class Messages_SliderItem : MonoBehaviour
{
    public enum Type
    {
        Messages,
    }

    public Messages_SliderItem.Type type = Type.Messages;
    public bool canBeRemoved = true;
}
