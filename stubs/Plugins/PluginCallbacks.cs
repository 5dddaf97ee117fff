// Stand-in helper for the native SDK plugins: their answers come back on a later frame, as the native side's would.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginCallbacks : MonoBehaviour
{
	static readonly Queue<Action> pending = new Queue<Action>();
	static PluginCallbacks runner;

	// Runs the action in the next frame's Update.
	public static void Later(Action action)
	{
		pending.Enqueue(action);
		if (runner == null)
		{
			var go = new GameObject("PluginCallbacks");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<PluginCallbacks>();
		}
	}

	void Update()
	{
		for (int n = pending.Count; n > 0; n--) pending.Dequeue()();
	}
}
