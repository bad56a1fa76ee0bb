using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One screen of the mobile lobby. UIScreenManager shows and hides it: it plays tweens_showHide
/// forward to show and in reverse to hide, and switches the orientation by isLandscape.
/// </summary>
public class UIScreen : MonoBehaviour
{
    public string screenName;
    public bool isLandscape = false;
    public List<UITweener> tweens_showHide = new List<UITweener>();

    /// <summary>
    /// Called by the manager on every Show, even when the screen is already current. An animated
    /// hide leaves a one-shot "deactivate" listener on the first tween; a show that comes before
    /// that hide has finished removes it, so the forward play does not switch the screen off.
    /// </summary>
    public virtual void BeforeShow()
    {
        if (tweens_showHide.Count > 0 && tweens_showHide[0].onFinished != null)
        {
            tweens_showHide[0].onFinished.RemoveAll(a => a.oneShot);
        }
    }

    /// <summary>
    /// Called by the manager before the screen hides. The screen's own coroutines stop at once,
    /// not only when the hide tween ends and the object is switched off.
    /// </summary>
    public virtual void BeforeHide()
    {
        StopAllCoroutines();
    }

    public void Show(bool immediate)
    {
        UIScreenManager.runtime.Show(this, immediate);
    }

    /// <summary>
    /// Open means shown and current: a screen still fading out is no longer open.
    /// </summary>
    public bool IsOpen()
    {
        return gameObject.activeInHierarchy && (UIScreenManager.runtime != null) && (UIScreenManager.runtime.currentScreen == this);
    }
}
