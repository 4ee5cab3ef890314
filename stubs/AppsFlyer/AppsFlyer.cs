// Stand-in for the AppsFlyer Unity plugin (global namespace, legacy static API): logs each event and keeps it; sends nothing.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static readonly List<(string name, Dictionary<string, string> values)> Events = new List<(string, Dictionary<string, string>)>();

    static AppsFlyer() => Engine.Resetting += Events.Clear;

    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setIsDebug(bool shouldEnable)
    {
    }

    public static void setAppID(string appleAppId)
    {
    }

    public static void init(string devKey, string callbackObject)
    {
        Debug.Log("AppsFlyer init " + devKey);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Events.Add((eventName, eventValues));
        Debug.Log("AppsFlyer event " + eventName + " " + string.Join(", ", eventValues));
    }
}
