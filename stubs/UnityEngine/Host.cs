// Not a Unity API: the host's part (frame loop, injected input, scenes, reset) used by the example and tests; and Time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine {
	public static class Time {
		internal static float m_delta, m_fixedDelta = 0.02f;
		internal static bool m_inFixed;
		internal static Stopwatch m_clock = Stopwatch.StartNew();
		public static float time { get; internal set; }
		public static float deltaTime { get { return m_inFixed ? m_fixedDelta : m_delta; } }
		public static float fixedDeltaTime { get { return m_fixedDelta; } set { m_fixedDelta = value; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)m_clock.Elapsed.TotalSeconds; } }
	}

	public static class Host {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<WeakReference<Object>> assets = new List<WeakReference<Object>>();
		static List<Component> deferred = new List<Component>();
		static int deferDepth;
		static float fixedAccumulator;

		internal class InvokeEntry {
			public MonoBehaviour target;
			public string method;
			public float at, repeat;
		}

		// ---------------- the frame ----------------

		/// <summary>One frame: pending Starts, FixedUpdates for each elapsed fixed step (then Physics.HostFixedStep),
		/// Update, coroutines and Invokes, LateUpdate, then destroys and a level load asked for during the frame.</summary>
		public static void Frame(float deltaTime = 1f / 60f) {
			Time.frameCount++;
			Time.m_delta = deltaTime * Time.timeScale;
			Time.time += Time.m_delta;
			Input.BeginFrame();
			if (Application.pendingLoad != null) Application.DoLoad();
			RunStarts();
			fixedAccumulator += Time.m_delta;
			while (Time.fixedDeltaTime > 0 && fixedAccumulator >= Time.fixedDeltaTime) {
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.m_inFixed = true;
				try {
					CallAll("FixedUpdate");
					Physics.HostFixedStep(Time.fixedDeltaTime);
				} finally { Time.m_inFixed = false; }
			}
			CallAll("Update");
			foreach (Coroutine c in coroutines.ToArray()) if (!c.m_done && c.Ready()) c.Step();
			RunInvokes();
			CallAll("LateUpdate");
			RunStarts();
			foreach (var d in destroyQueue.ToArray())
				if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
			if (Application.pendingLoad != null) Application.DoLoad();
		}

		public static void Frames(int n, float deltaTime = 1f / 60f) { for (int i = 0; i < n; i++) Frame(deltaTime); }

		/// <summary>Sends a message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit...) to every live script.</summary>
		public static void Broadcast(string message, object arg = null) {
			foreach (MonoBehaviour mb in LiveScripts(message)) Messages.Call(mb, message, arg);
		}

		static List<MonoBehaviour> LiveScripts(string message) {
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.m_components)
					if (c is MonoBehaviour mb && mb.m_live && Messages.Find(mb.GetType(), message) != null) list.Add(mb);
			return list;
		}

		static void CallAll(string message) {
			foreach (MonoBehaviour mb in LiveScripts(message))
				if (mb.m_live && mb.m_started && !mb.m_destroyed) Messages.Call(mb, message);
		}

		static void RunStarts() {
			while (startQueue.Count > 0) {
				MonoBehaviour[] batch = startQueue.ToArray();
				startQueue.Clear();
				foreach (MonoBehaviour mb in batch) {
					if (mb.m_started || !mb.m_live || mb.m_destroyed) continue;
					mb.m_started = true;
					if (Messages.Call(mb, "Start") is System.Collections.IEnumerator e) Coroutine.Start(mb, e, null);
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat) {
			invokes.Add(new InvokeEntry { target = mb, method = method, at = Time.time + time, repeat = repeat });
		}

		static void RunInvokes() {
			foreach (InvokeEntry i in invokes.ToArray()) {
				if (i.target.m_destroyed) { invokes.Remove(i); continue; }
				if (i.at > Time.time || !invokes.Contains(i)) continue;
				if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
				Messages.Call(i.target, i.method);
			}
		}

		// ---------------- lifetime ----------------

		/// <summary>Runs build with Awake/OnEnable held back until it returns, as a scene load or Instantiate does
		/// (fields set inside are in place before Awake).</summary>
		public static void Defer(Action build) {
			deferDepth++;
			try { build(); } finally { deferDepth--; }
			if (deferDepth > 0) return;
			List<Component> list = deferred;
			deferred = new List<Component>();
			foreach (Component c in list) Wake(c);
		}

		/// <summary>The component's object is active: Awake once, then OnEnable if enabled (and a Start to come).</summary>
		internal static void Wake(Component c) {
			if (deferDepth > 0) { deferred.Add(c); return; }
			if (c.m_destroyed || !c.m_go.activeInHierarchy) return;
			if (c is MonoBehaviour mb) {
				if (!mb.m_awoken) {
					mb.m_awoken = true;
					Messages.Call(mb, "Awake");
					if (mb.m_destroyed || !mb.m_go.activeInHierarchy) return;
				}
				if (mb.m_enabled && !mb.m_live) {
					mb.m_live = true;
					Messages.Call(mb, "OnEnable");
					if (!mb.m_started) startQueue.Add(mb);
				}
			} else if ((!(c is Behaviour b) || b.m_enabled) && !c.m_live) {
				c.m_awoken = c.m_live = true;
				c.EngineEnable();
			}
		}

		internal static void Sleep(Component c) {
			if (!c.m_live) return;
			c.m_live = false;
			if (c is MonoBehaviour) Messages.Call(c, "OnDisable");
			else c.EngineDisable();
		}

		internal static void ActivationChanged(GameObject go, bool active) {
			foreach (Component c in go.m_components.ToArray()) {
				if (go.activeInHierarchy != active) return;
				if (active) Wake(c);
				else {
					Sleep(c);
					if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				}
			}
			foreach (Transform t in go.transform.m_children.ToArray())
				if (t.m_go.m_active && !t.m_go.m_destroyed) ActivationChanged(t.m_go, active);
		}

		internal static void QueueDestroy(Object obj, float at) {
			if (obj.m_destroyQueued) return;
			obj.m_destroyQueued = true;
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, at));
		}

		internal static void DestroyNow(Object obj) {
			if (obj.m_destroyed) return;
			if (obj is GameObject go) {
				bool live = go.activeInHierarchy;
				go.m_dying = true;
				if (live) ActivationChanged(go, false);
				var all = new List<GameObject>();
				Collect(go, all);
				foreach (GameObject g in all)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour mb && mb.m_awoken) Messages.Call(mb, "OnDestroy");
				go.transform.AttachTo(null);
				foreach (GameObject g in all) {
					foreach (Component c in g.m_components) Kill(c);
					g.m_destroyed = true;
					objects.Remove(g);
				}
			} else if (obj is Component c) {
				Sleep(c);
				if (c is MonoBehaviour mb && mb.m_awoken) Messages.Call(mb, "OnDestroy");
				Kill(c);
				c.m_go?.m_components.Remove(c);
			} else obj.m_destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> all) {
			all.Add(go);
			foreach (Transform t in go.transform.m_children) Collect(t.m_go, all);
		}

		static void Kill(Component c) {
			c.m_live = false;
			c.m_destroyed = true;
			if (c is MonoBehaviour mb) {
				mb.StopAllCoroutines();
				invokes.RemoveAll(i => i.target == mb);
			}
		}

		internal static void TrackAsset(Object o) {
			if (assets.Count > 256 && assets.Count % 256 == 0) assets.RemoveAll(w => !w.TryGetTarget(out _));
			assets.Add(new WeakReference<Object>(o));
		}

		internal static List<Object> AllObjects() {
			var list = new List<Object>();
			foreach (GameObject go in objects) { list.Add(go); list.AddRange(go.m_components); }
			foreach (WeakReference<Object> w in assets) if (w.TryGetTarget(out Object o) && !o.m_destroyed) list.Add(o);
			return list;
		}

		// ---------------- scenes ----------------

		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();

		/// <summary>The builder of a scene (its build index is the order of registration): it creates the scene's objects,
		/// called by Application.LoadLevel with Awake/OnEnable deferred until it returns.</summary>
		public static void RegisterScene(string name, Action build) {
			scenes.RemoveAll(s => s.Key == name);
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		/// <summary>Loads a registered scene now (for the host's first scene): like Application.LoadLevel without waiting.</summary>
		public static void LoadScene(string name) {
			Application.pendingLoad = name;
			Application.DoLoad();
		}

		// ---------------- input, screen, platform ----------------

		/// <summary>A key goes down or up; GetKeyDown/GetKeyUp report the edge for the next frame.</summary>
		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
		public static void SetMouseButton(int button, bool down) { Input.SetKey(KeyCode.Mouse0 + button, down); }
		public static Vector3 mousePosition { get { return Input.m_mouse; } set { Input.m_mouse = value; } }
		/// <summary>The touches Input reports from the next frame on, until set again.</summary>
		public static void SetTouches(params Touch[] touches) { Input.m_touches = touches; }
		public static void SetAxis(string name, float value) { Input.m_axes[name] = value; }
		public static Vector3 acceleration { get { return Input.m_accel; } set { Input.m_accel = value; } }

		public static void SetScreenSize(int width, int height) { Screen.m_width = width; Screen.m_height = height; }
		public static void SetLayerName(int layer, string name) { LayerMask.names[layer] = name; }

		public static string persistentDataPath {
			get { return Application.m_persistent; }
			set { Directory.CreateDirectory(value); Application.m_persistent = value; PlayerPrefs.Reload(); }
		}
		public static RuntimePlatform platform { get { return Application.m_platform; } set { Application.m_platform = value; } }

		/// <summary>A fresh engine: every object destroyed (DontDestroyOnLoad ones too), time, input, callbacks, scenes,
		/// layers and screen back to their start.</summary>
		public static void Reset() {
			foreach (GameObject go in objects.ToArray())
				if (!go.m_destroyed && go.transform.m_parent == null) DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			startQueue.Clear();
			assets.Clear();
			deferred.Clear();
			deferDepth = 0;
			fixedAccumulator = 0;
			scenes.Clear();
			Time.time = 0;
			Time.frameCount = 0;
			Time.m_delta = 0;
			Time.m_fixedDelta = 0.02f;
			Time.timeScale = 1f;
			Time.m_clock.Restart();
			Input.Reset();
			LayerMask.ResetNames();
			Screen.m_width = 960; Screen.m_height = 640;
			AudioListener.volume = 1f;
			Application.Reset();
			Resources.Reset();
			PlayerPrefs.Reload();
		}
	}
}
