using UnityEngine;

/// <summary>
/// The common chat screen. The manager compares against runtime to light the chat button.
/// </summary>
public class UIScreenChat : UIScreen
{
    public static UIScreenChat runtime = null;

    void Awake()
    {
        runtime = this;
    }
}
