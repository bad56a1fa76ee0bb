// Stand-in for the Android native plug-in's app store billing: InitStore connects; it sells nothing.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The store connection. Nothing is on sale here, so every purchase would stay unpaid.</summary>
public class GooglePlayMarket : MonoBehaviour
{
    public readonly List<string> Calls = new List<string>();

    bool mConnected;

    public void InitStore()
    {
        Calls.Add("InitStore()");
        mConnected = true;
    }

    public bool IsStoreInit()
    {
        return mConnected;
    }
}
