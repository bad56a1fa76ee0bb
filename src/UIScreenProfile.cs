using UnityEngine;

/// <summary>
/// The profile screen. curProfileIsSelf tells whether it shows the player's own profile; only
/// then the bottom profile button is lit.
/// </summary>
public class UIScreenProfile : UIScreen
{
    public static UIScreenProfile runtime = null;

    public bool curProfileIsSelf = true;

    void Awake()
    {
        runtime = this;
    }
}
