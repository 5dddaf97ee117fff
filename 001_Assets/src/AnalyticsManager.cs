using UnityEngine;
using System.Collections.Generic;

/*
Gathers the events of a play session and of the current level and reports each as one event through Analytics.
Global events are reported at once.
*/
public class AnalyticsManager : MonoBehaviour
{
	private static Dictionary<string, string> sessionData = new Dictionary<string, string>();
	private static Dictionary<string, string> levelData = new Dictionary<string, string>();
	private static Dictionary<string, int> sessionCounts = new Dictionary<string, int>();
	private static float sessionStartTime = -1f;
	
	public static AnalyticsManager instance
	{
		get { return Singleton<AnalyticsManager>.instance; }
	}
	
	void Start()
	{
		StartLocalytics();
		if (!string.IsNullOrEmpty(MasterObject.build.googleID))
		{
			Analytics.StartGoogleSession(MasterObject.build.googleID, MasterObject.build.googleDomainName);
		}
		SessionStart();
	}
	
	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			ReportSession();
			Analytics.PauseOrExit();
		}
		else
		{
			Analytics.Resume();
			SessionStart();
		}
	}
	
	void OnApplicationQuit()
	{
		ReportSession();
		Analytics.PauseOrExit();
	}
	
	public void StartLocalytics()
	{
		if (Analytics.useLocalytics)
		{
			BuildSetting build = MasterObject.build;
			Analytics.StartLocalyticsSession(GeneratedBuildData.instance.type == BuildMode.final ? build.localyticsID : build.debugLocalyticsID);
		}
	}
	
	public static void SessionStart()
	{
		if (sessionStartTime < 0f)
		{
			sessionStartTime = Time.realtimeSinceStartup;
		}
	}
	
	public static void SessionEvent(string eventName, string option)
	{
		SessionStart();
		sessionData[eventName] = option;
	}
	
	public static void LevelEvent(string eventName, string option)
	{
		levelData[eventName] = option;
	}
	
	public static void LevelAndSessionEvent(string eventName, string option)
	{
		SessionEvent(eventName, option);
		LevelEvent(eventName, option);
	}
	
	public static void GlobalEvent(string eventName)
	{
		Analytics.Event(eventName);
	}
	
	public static void GlobalEvent(string eventName, string option)
	{
		Analytics.Event(eventName, option);
	}
	
	public static void SessionCounter(string counterName, int value)
	{
		SessionEvent(counterName, value.ToString());
	}
	
	public static void IncrementKey(string key)
	{
		int count;
		sessionCounts.TryGetValue(key, out count);
		sessionCounts[key] = ++count;
		SessionEvent(key, count.ToString());
	}
	
	public static void ReportSession()
	{
		if (sessionData.Count == 0)
		{
			sessionStartTime = -1f;
			return;
		}
		sessionData["Session Length"] = Analytics.FiveBucketRange(Time.realtimeSinceStartup - sessionStartTime, 3600f);
		Analytics.Event("Session", new Dictionary<string, string>(sessionData));
		sessionData.Clear();
		sessionCounts.Clear();
		sessionStartTime = -1f;
	}
	
	public static void ReportLevel()
	{
		if (levelData.Count == 0)
		{
			return;
		}
		levelData["Level"] = Application.loadedLevelName;
		Analytics.Event("Level", new Dictionary<string, string>(levelData));
		levelData.Clear();
	}
}
