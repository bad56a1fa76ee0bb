// Stand-in for the Facebook SDK's FB entry point: Init answers through its callback, ActivateApp is recorded.
using System.Collections.Generic;

public static class FB
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isGameShown);

    /// <summary>What the SDK was asked, in order: "Init", "ActivateApp".</summary>
    public static readonly List<string> Calls = new List<string>();

    public static bool IsInitialized { get; private set; }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
    {
        Calls.Add("Init");
        IsInitialized = true;
        if (onInitComplete != null) onInitComplete();
    }

    public static void ActivateApp()
    {
        Calls.Add("ActivateApp");
    }

    /// <summary>Back to a fresh start (for the tests): not initialized, nothing recorded.</summary>
    public static void Reset()
    {
        Calls.Clear();
        IsInitialized = false;
    }
}
