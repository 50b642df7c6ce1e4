// Stand-in for the AppsFlyer Unity plugin (the attribution service is not here): each call is
// written to the log, and no conversion data ever arrives.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>The plugin's calls, logged.</summary>
public static class AppsFlyer
{
    public static void init(string devKey)
    {
        Debug.Log("AppsFlyer init");
    }

    public static void setIsDebug(bool shouldEnable)
    {
        Debug.Log("AppsFlyer setIsDebug " + shouldEnable);
    }

    public static void setAppID(string appID)
    {
        Debug.Log("AppsFlyer setAppID " + appID);
    }

    public static void loadConversionData(string callbackObject, string onSuccess, string onError)
    {
        Debug.Log("AppsFlyer loadConversionData for " + callbackObject);
    }

    public static void trackAppLaunch()
    {
        Debug.Log("AppsFlyer trackAppLaunch");
    }

    public static void setCustomerUserID(string id)
    {
        Debug.Log("AppsFlyer setCustomerUserID " + id);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("AppsFlyer event " + eventName + " " + string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value)));
    }
}
