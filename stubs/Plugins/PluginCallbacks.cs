// Stand-in helper for the native SDK plugins: their answers come back on a later frame (or after some game time), as the native side's would.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginCallbacks : MonoBehaviour
{
	static readonly List<KeyValuePair<float, Action>> pending = new List<KeyValuePair<float, Action>>();
	static PluginCallbacks runner;

	// Runs the action in the Update of the next frame that is at least seconds of game time later.
	public static void Later(Action action, float seconds = 0f)
	{
		pending.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
		if (runner == null)
		{
			var go = new GameObject("PluginCallbacks");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<PluginCallbacks>();
		}
	}

	void Update()
	{
		foreach (var p in pending.ToArray())
		{
			if (p.Key > Time.time) continue;
			pending.Remove(p);
			p.Value();
		}
	}

	// only a host's reset destroys the runner: answers due to that run's objects are dropped with it
	void OnDestroy()
	{
		pending.Clear();
	}
}
