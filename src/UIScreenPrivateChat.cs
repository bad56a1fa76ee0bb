using UnityEngine;

/// <summary>
/// The private chat with one player. While it is open Messager does not poll the letters.
/// </summary>
public class UIScreenPrivateChat : UIScreen
{
    public static UIScreenPrivateChat runtime = null;

    void Awake()
    {
        runtime = this;
    }
}
