/*
 * Static front end that sends analytics sessions, events and screens to Google and Localytics,
 * each gated by its own use flag. The Event overloads feed into each other: a single string
 * payload is wrapped in a shared dictionary under the key "data". HandleLog, a Unity log callback,
 * turns error-level messages into events named after the log type. Along the way it shortens the
 * stack trace, reports each distinct message only once, and in non-final builds shows a dialog
 * whose second button silences later dialogs. FiveBucketRange and Bucketize turn numbers into
 * range labels for event attributes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Analytics
{
	private static GoogleBinding google;

	public static bool useGoogle = true;
	public static bool useLocalytics = true;
	public static bool useFlurry = true;
	public static bool useApsalar = true;
	
	
	private static string my_flurry_id = string.Empty;
	
	/// <summary>
	/// Reused scratch dictionary: it is cleared on every call to Event(string, string), so its
	/// contents last only for that call.
	/// </summary>
	private static Dictionary<string, string> data = new Dictionary<string, string>();

	private static int logCount = 0;
	
	/// <summary>
	/// Scratch attributes for HandleLog, cleared before each report.
	/// </summary>
	private static Dictionary<string, string> LogParams = new Dictionary<string, string>();

	/// <summary>
	/// Set by ErrorDialogCancel; it is static and never cleared here, so once set no error dialog
	/// appears again this run.
	/// </summary>
	private static bool Squelch = false;
	
	public static void StartLocalyticsSession(string unique_id)
	{
		LocalyticsAndroid.startSession(unique_id);
	}
	
	public static void StartGoogleSession(string unique_id, string domain)
	{
		if (useGoogle)
		{
			// The Google binding exists only after this call, so until then Event with attributes
			// and SetGoogleCookieFromPlayerPrefs skip Google.
			google = new GoogleBinding();
			google.StartSession(unique_id, domain);
		}
	}
	
	public static void StartFlurrySession(string unique_id)
	{
		my_flurry_id = unique_id;
		if (useFlurry)
		{
		}
	}
	
	public static void PauseOrExit()
	{
		if (useLocalytics)
		{
			LocalyticsAndroid.endSession();
		}
	}

	/// <summary>
	/// Counterpart to PauseOrExit: it restarts Flurry only if a session id was stored earlier, then
	/// asks AnalyticsManager to start Localytics again.
	/// </summary>
	public static void Resume()
	{
		if (!string.IsNullOrEmpty(my_flurry_id))
		{
			StartFlurrySession(my_flurry_id);
		}
		AnalyticsManager.instance.StartLocalytics();
	}

	public static void Event(string eventName)
	{
		if (useLocalytics)
		{
			LocalyticsAndroid.tagEvent(eventName);
		}
		if (useFlurry)
		{
		}
	}
	
	public static void Event(string eventName, Dictionary<string, string> parameters)
	{
		if (useGoogle && google != null)
		{
			google.TagEventWithAttributes(eventName, parameters);
		}
		if (useLocalytics)
		{
			LocalyticsAndroid.tagEventWithAttributes(eventName, parameters);
		}
		if (useFlurry)
		{
		}
	}

	public static void Event(string eventName, string dataStuff)
	{
		if (string.IsNullOrEmpty(dataStuff))
		{
			Event (eventName);
		}
		else
		{
			data.Clear();
		
			data.Add("data", dataStuff);
			Event(eventName, data);
		}
	}

	public static void Screen(string screenName)
	{
		if (useLocalytics)
		{
			LocalyticsAndroid.tagScreen(screenName);
		}
		if (useFlurry)
		{
            // Also goes through Event(string), so it reaches Localytics as an event when
            // useLocalytics is on.
            Event("Screen:" + screenName);
		}
	}

    /// <summary>
    /// Keys are the messages already reported; created on first use.
    /// </summary>
    static Dictionary<string, int> LogThrottler;
	internal static void HandleLog(string logString, string stackTrace, LogType type)
	{
        if (LogThrottler == null)
        {
            LogThrottler = new Dictionary<string, int>();
        }

		// Only Error, Assert and Exception entries get past this point.
		switch (type)
		{
		case LogType.Warning:
		case LogType.Log:
			return;
		}

		if (logString.Contains("Trying to reload asset from disk that is not stored on disk"))
		{
			return;
		}
		if (logString.Contains("!go.IsActive() || !go.GetTag() != 0"))
		{
			return;
		}

		// Each "Method (at path/File.cs:42)" line is cut to the method plus file name. For
		// example, "Foo.Bar () (at Assets/src/Foo.cs:42)" becomes "Foo.Bar ()Foo.cs:42 ". The
		// separator array is reused, with its one entry swapped for each split.
		string[] SPLIT = new string[]{"\n"};
		string[] stackLines = stackTrace.Split(SPLIT, System.StringSplitOptions.RemoveEmptyEntries);

		string trim_trace = string.Empty;
		bool failsafe = false;
		foreach (string _line in stackLines)
		{
			if (_line.Contains(" (at"))
			{
				SPLIT[0] = " (at ";
				string[] parts = _line.Split(SPLIT, System.StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length < 2) { failsafe = true; break; }
				trim_trace += parts[0];
				SPLIT[0] = "/";
				parts = parts[1].Split(SPLIT, System.StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0) { failsafe = true; break; }
				string file_part = parts[parts.Length - 1];
				file_part = file_part.Replace("(", string.Empty);
				file_part = file_part.Replace(")", string.Empty);
				trim_trace += file_part + " ";
			}
		}

		// If any frame could not be parsed, the whole raw trace is sent with a "PFAIL " prefix.
		if (failsafe)
		{
			trim_trace = "PFAIL " + stackTrace;
		}

		// A message is reported at most once per run, and nothing new is reported after 1000
		// distinct messages.
		if (LogThrottler.ContainsKey(logString) || LogThrottler.Count >= 1000)
		{
			return;
		}
		LogThrottler[logString] = 1;

		logCount++;

        if (DialogManager.instance != null && GeneratedBuildData.instance.type != BuildMode.final && !Squelch)
        {
            DialogManager.instance.DoTwoButtonDialog(stackTrace, type.ToString() + ":" + logString, ErrorDialogOK, "OK", ErrorDialogCancel, "Squelch");
        }

		LogParams.Clear();
		if (!string.IsNullOrEmpty(logString))
		{
			LogParams["logString"] = logString;
		}
		if (!string.IsNullOrEmpty(trim_trace))
		{
			LogParams["stackTrace"] = trim_trace;
		}
		
		// The event name is the upper-cased log type, such as "ERROR" or "EXCEPTION".
		Event(type.ToString().ToUpper(), LogParams);
	}

	public static void SetGoogleCookieFromPlayerPrefs(int numPlays, long firstTimePlayed, long lastTimePlayed)
	{
		if (google != null)
		{
			google.TimeFirstPlayed = firstTimePlayed;
			google.TimeLastPlayed = lastTimePlayed;
			google.NumPlays = numPlays;
		}
	}

	public static void ErrorDialogOK(MUIElement element)
	{
		DialogManager.instance.CloseDialog(true);
	}

	public static void ErrorDialogCancel(MUIElement element)
	{
		Squelch = true;
		DialogManager.instance.CloseDialog(true);
	}

	/// <summary>
	/// Splits 0..max into five equal bands. For inVal 3 and max 10, percentile is 1, giving "2.0 to
	/// 4.0". Exactly 0 and values at or above max get their own labels.
	/// </summary>
	public static string FiveBucketRange(float inVal, float max)
	{
		if (inVal < 0f) // not possible :)
		{
			return "less than 0";
		}
		if (inVal == 0f)
		{
			return "0";
		}
		if (inVal >= max)
		{
			return "greater or equal to " + max.ToString("0.0");
		}
		int percentile = (int)(inVal*5f/max);
		float low = (float)percentile/5*max;
		float high = ((float)(percentile+1)/5*max);
		return low.ToString("0.0") + " to " + high.ToString("0.0");
	}

	/// <summary>
	/// buckets are ascending upper bounds and need at least one entry. With {0,5,10}: -1 gives
	/// "&lt; 0", 0 gives "0", 3 gives "1-5", 7 gives "6-10" and 12 gives "10+".
	/// </summary>
	public static string Bucketize(int inVal, int[] buckets)
	{
		if (inVal < buckets[0])
		{
			return "< " + buckets[0].ToString();
		}
		for (int i=0; i<buckets.Length; ++i)
		{
			int prev_high = buckets[i];
			int low = prev_high;
			if (i > 0)
			{
				prev_high = buckets[i-1];
				low = prev_high+1;
			}
			if (inVal <= buckets[i])
			{
				int range = buckets[i] - low;
				// This happens when a bound is one more than the previous one (or is the first
				// bound), so the label is a single number.
				if (range == 0)
				{
					return buckets[i].ToString();
				}
				return low.ToString() + "-" + buckets[i].ToString();
			}
		}
		return buckets[buckets.Length-1] + "+";
	}
}
