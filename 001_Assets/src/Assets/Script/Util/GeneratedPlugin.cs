using UnityEngine;

/*
The game's log wrappers: everything goes through Debug.Log*, so it also reaches the registered log callback.
*/
public static class GeneratedPlugin
{
	public static void DebugLog(object message)
	{
		Debug.Log(message);
	}

	public static void DebugLogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	public static void DebugLogError(string message)
	{
		Debug.LogError(message);
	}
}
