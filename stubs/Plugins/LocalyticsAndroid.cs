// Stand-in for the Localytics Android analytics plugin: logs what it is told and keeps the last events for tests.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class LocalyticsAndroid
{
	// The last 100 calls, e.g. "tagEvent Level_Start" or "tagEventWithAttributes IAP {item=Coins}".
	public static readonly List<string> events = new List<string>();

	public static void startSession(string appKey) { Record("startSession " + appKey); }
	public static void endSession() { Record("endSession"); }
	public static void tagEvent(string eventName) { Record("tagEvent " + eventName); }
	public static void tagScreen(string screenName) { Record("tagScreen " + screenName); }

	public static void tagEventWithAttributes(string eventName, Dictionary<string, string> attributes)
	{
		Record("tagEventWithAttributes " + eventName + " {" + string.Join(", ", attributes.Select(a => a.Key + "=" + a.Value)) + "}");
	}

	static void Record(string e)
	{
		Debug.Log("Localytics: " + e);
		events.Add(e);
		if (events.Count > 100) events.RemoveAt(0);
	}
}
