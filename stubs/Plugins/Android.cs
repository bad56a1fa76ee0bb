// Stand-in for the Android native plug-in's services: notifications, cloud messages, ads, analytics, device id, native dialogs.
using System;
using System.Collections.Generic;

/// <summary>One shared instance per service class, made on first use.</summary>
public abstract class SA_Singleton<T> where T : class, new()
{
    static T mInstance;

    public static T Instance => mInstance ?? (mInstance = new T());
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    /// <summary>What the service was asked, e.g. "ScheduleLocalNotification(title, message, 5)".</summary>
    public readonly List<string> Calls = new List<string>();
    /// <summary>The notification this stand-in device's app was launched from (0 = none).</summary>
    public int launchNotificationId;

    public event Action<int> OnNotificationIdLoaded;

    int mLastId;

    public void LocadAppLaunchNotificationId()
    {
        Calls.Add("LocadAppLaunchNotificationId()");
        if (OnNotificationIdLoaded != null) OnNotificationIdLoaded(launchNotificationId);
    }

    /// <summary>Returns the id of the scheduled notification (1, 2, ...).</summary>
    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        Calls.Add("ScheduleLocalNotification(" + title + ", " + message + ", " + seconds + ")");
        return ++mLastId;
    }

    public void ShowToastNotification(string text, int duration)
    {
        Calls.Add("ShowToastNotification(" + text + ", " + duration + ")");
    }
}

public class GoogleCloudMessageService : SA_Singleton<GoogleCloudMessageService>
{
    public readonly List<string> Calls = new List<string>();

    public void RgisterDevice()
    {
        Calls.Add("RgisterDevice()");
    }
}

public static class GoogleMobileAd
{
    public static readonly List<string> Calls = new List<string>();

    public static void Init()
    {
        Calls.Add("Init()");
    }

    public static void AddKeyword(string keyword)
    {
        Calls.Add("AddKeyword(" + keyword + ")");
    }

    public static void TagForChildDirectedTreatment(bool tag)
    {
        Calls.Add("TagForChildDirectedTreatment(" + tag + ")");
    }
}

public class AndroidGoogleAnalytics : SA_Singleton<AndroidGoogleAnalytics>
{
    public readonly List<string> Calls = new List<string>();

    public void StartTracking()
    {
        Calls.Add("StartTracking()");
    }

    public void SetTrackerID(string trackingId)
    {
        Calls.Add("SetTrackerID(" + trackingId + ")");
    }

    public void EnableAdvertisingIdCollection(bool mode)
    {
        Calls.Add("EnableAdvertisingIdCollection(" + mode + ")");
    }

    public void SendTiming(string category, long time)
    {
        Calls.Add("SendTiming(" + category + ", " + time + ")");
    }
}

public class AndroidNativeUtility : SA_Singleton<AndroidNativeUtility>
{
    /// <summary>The id of this stand-in device.</summary>
    public const string DeviceAndroidId = "5f3a9c27e1b04d86";

    public static event Action<string> OnAndroidIdLoaded;

    public readonly List<string> Calls = new List<string>();

    public void LoadAndroidId()
    {
        Calls.Add("LoadAndroidId()");
        if (OnAndroidIdLoaded != null) OnAndroidIdLoaded(DeviceAndroidId);
    }
}

/// <summary>A native message box; Create shows it (recorded in Shown as "title|message").</summary>
public class AndroidMessage
{
    public static readonly List<string> Shown = new List<string>();

    public string title;
    public string message;

    public static AndroidMessage Create(string title, string message)
    {
        Shown.Add(title + "|" + message);
        return new AndroidMessage { title = title, message = message };
    }
}
