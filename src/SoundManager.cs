/*
 * Plays the lobby's sound effects. Awake makes the latest awoken instance the shared Instance and
 * gives it an AudioSource. Each public method then plays its assigned clip once on that source.
 */
using UnityEngine;

/// <summary>
/// The lobby's sound effects, each played once on the object's AudioSource.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance = null;

    public AudioSource source;

    public AudioClip clickOn;
    public AudioClip newMessage;
    public AudioClip gameChoose;
    public AudioClip openWindow;
    public AudioClip gameWin;
    public AudioClip openList;
    public AudioClip getBonus;

    void Awake()
    {
        Instance = this;
        // An inspector-assigned source is kept; otherwise the object's own is taken, or one is
        // added.
        if (source == null)
            source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
    }

    public void ClickOn()
    {
        // PlayOneShot lets clips overlap instead of cutting off one another.
        source.PlayOneShot(clickOn);
    }

    public void NewMessage()
    {
        source.PlayOneShot(newMessage);
    }

    public void GameChoose()
    {
        source.PlayOneShot(gameChoose);
    }

    public void OpenWindow()
    {
        source.PlayOneShot(openWindow);
    }

    public void GameWin()
    {
        source.PlayOneShot(gameWin);
    }

    public void OpenList()
    {
        source.PlayOneShot(openList);
    }

    public void GetBonus()
    {
        source.PlayOneShot(getBonus);
    }
}
