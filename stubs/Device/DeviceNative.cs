// Stand-in for the phone's native bindings on this machine: the app store page is a printed URL, installed apps a list a test may fill
using System.Collections.Generic;
using UnityEngine;

public static class DeviceNative
{
    public static readonly List<string> InstalledApps = new List<string>();

    public static void OpenAppInStore(string appId)
    {
        Application.OpenURL("market://details?id=" + appId);
    }

    public static bool IsAppInstalled(string appId)
    {
        return InstalledApps.Contains(appId);
    }
}
