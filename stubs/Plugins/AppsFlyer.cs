// Plain stand-in of the AppsFlyer attribution SDK: it logs what it is sent and does nothing else.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key)
	{
		Debug.Log("AppsFlyer.setAppsFlyerKey: " + key);
	}

	public static void trackAppLaunch()
	{
		Debug.Log("AppsFlyer.trackAppLaunch");
	}

	public static void trackEvent(string eventName, string eventValue)
	{
		Debug.Log("AppsFlyer.trackEvent: " + eventName + " = " + eventValue);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Debug.Log("AppsFlyer.trackRichEvent: " + eventName + " {" + string.Join(", ", eventValues.Select(v => v.Key + "=" + v.Value)) + "}");
	}
}
