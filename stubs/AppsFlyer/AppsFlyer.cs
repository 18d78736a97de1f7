// Stand-in for the AppsFlyer attribution SDK (global class AppsFlyer): records each event it is given in
// AppsFlyer.events and logs it. Nothing is sent anywhere; no conversion data ever comes back.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    /// <summary>Every tracked event in order: rich events by name with a copy of their values; the launch as "launch".</summary>
    public static readonly List<(string name, Dictionary<string, string> values)> events = new List<(string, Dictionary<string, string>)>();

    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("AppsFlyer: dev key " + key);
    }

    public static void setAppID(string id)
    {
        Debug.Log("AppsFlyer: app id " + id);
    }

    public static void trackAppLaunch() => Track("launch", new Dictionary<string, string>());

    /// <summary>The SDK would answer later by UnitySendMessage(callbackObject, callbackMethod, data); here no data exists.</summary>
    public static void loadConversionData(string callbackObject, string callbackMethod) =>
        Debug.Log("AppsFlyer: loadConversionData for " + callbackObject + "." + callbackMethod);

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) =>
        Track(eventName, new Dictionary<string, string>(eventValues ?? new Dictionary<string, string>()));

    static void Track(string name, Dictionary<string, string> values)
    {
        events.Add((name, values));
        var text = "";
        foreach (var pair in values)
            text += " " + pair.Key + "=" + pair.Value;
        Debug.Log("AppsFlyer: event " + name + text);
    }
}
