// Stand-in for Unity's Application, Screen, PlayerPrefs, Debug, SystemInfo and Resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace UnityEngine {
	public sealed class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static RuntimePlatform m_platform = RuntimePlatform.Android;
		internal static string m_persistent = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
		internal static LogCallback m_logCallback;
		internal static string pendingLoad;
		static AsyncOperation pendingOp;

		public static RuntimePlatform platform { get { return m_platform; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }
		public static string persistentDataPath { get { Directory.CreateDirectory(m_persistent); return m_persistent; } }
		public static string unityVersion { get { return "4.3.4f1"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage {
			get {
				for (CultureInfo c = CultureInfo.CurrentUICulture; c != null && c.Name != ""; c = c.Parent)
					if (Enum.TryParse(c.EnglishName.Split(' ')[0], out SystemLanguage l)) return l;
				return CultureInfo.CurrentUICulture.Name == "" ? SystemLanguage.English : SystemLanguage.Unknown;
			}
		}
		public static NetworkReachability internetReachability {
			get {
				return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
					? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
			}
		}

		public static void RegisterLogCallback(LogCallback handler) { m_logCallback = handler; }

		// --- levels: the builders registered with Host.RegisterScene ---
		public static string loadedLevelName { get; private set; } = "";

		/// <summary>Loads at the end of the current frame (or at the start of the next one when called outside a frame).</summary>
		public static void LoadLevel(string name) { pendingLoad = name; pendingOp = null; }
		public static AsyncOperation LoadLevelAsync(string name) {
			LoadLevel(name);
			return pendingOp = new AsyncOperation();
		}
		public static bool CanStreamedLevelBeLoaded(string levelName) { return Host.scenes.Exists(s => s.Key == levelName); }
		public static float GetStreamProgressForLevel(string levelName) { return CanStreamedLevelBeLoaded(levelName) ? 1f : 0f; }

		/// <summary>Destroys the objects not kept by DontDestroyOnLoad, then builds the level (Awake/OnEnable after the build).</summary>
		internal static void DoLoad() {
			string name = pendingLoad;
			AsyncOperation op = pendingOp;
			pendingLoad = null; pendingOp = null;
			int index = Host.scenes.FindIndex(s => s.Key == name);
			if (index < 0) {
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in Host.objects.ToArray())
				if (!go.m_destroyed && go.transform.m_parent == null && !go.m_dontDestroy) Host.DestroyNow(go);
			loadedLevelName = name;
			Host.Defer(Host.scenes[index].Value);
			Host.Broadcast("OnLevelWasLoaded", index);
			if (op != null) op.m_done = true;
		}

		internal static void Reset() {
			m_logCallback = null;
			pendingLoad = null; pendingOp = null;
			loadedLevelName = "";
			m_platform = RuntimePlatform.Android;
			targetFrameRate = -1;
		}
	}

	public sealed class Screen {
		internal static int m_width = 960, m_height = 640;
		public static int width { get { return m_width; } }
		public static int height { get { return m_height; } }
		public static bool lockCursor { get; set; }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	/// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
	public sealed class PlayerPrefs {
		class Store {
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}
		static Store store;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Store S {
			get {
				if (store == null)
					store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
				return store;
			}
		}
		internal static void Reload() { store = null; }

		public static void SetInt(string key, int value) { DeleteKey(key); S.ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { DeleteKey(key); S.floats[key] = value; Save(); }
		public static void SetString(string key, string value) { DeleteKey(key); S.strings[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue = 0) { return S.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return S.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return S.strings.TryGetValue(key, out string v) ? v : defaultValue; }
		static void DeleteKey(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented)); }
	}

	public sealed class Debug {
		public static void Log(object message) { Write(message, LogType.Log, null); }
		public static void LogWarning(object message) { Write(message, LogType.Warning, null); }
		public static void LogError(object message) { Write(message, LogType.Error, null); }
		public static void LogException(Exception exception, Object context) {
			Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
		}

		static void Write(object message, LogType type, string stackTrace) {
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			if (stackTrace != null) Console.WriteLine(stackTrace);
			Application.m_logCallback?.Invoke(text, stackTrace ?? "", type);
		}
	}

	public sealed class SystemInfo {
		public static string deviceUniqueIdentifier {
			get {
				byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return RuntimeInformation.OSDescription; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		// no graphics device here: what Unity reports when running without one
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return "Unity Technologies"; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsRenderTextures { get { return false; } }
		public static bool supportsImageEffects { get { return false; } }
		public static bool supportsVertexPrograms { get { return false; } }
	}

	public sealed class Resources {
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>The object whose public fields are in "&lt;path&gt;.json" under a Resources folder of the data, or null.</summary>
		public static Object Load(string path, Type systemTypeInstance) {
			if (!Directory.Exists(Application.dataPath)) return null;
			foreach (string dir in Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories)) {
				string file = Path.Combine(dir, path + ".json");
				if (!File.Exists(file)) continue;
				string key = file + "|" + systemTypeInstance.FullName;
				if (loaded.TryGetValue(key, out Object cached) && cached != null) return cached;
				Type type = systemTypeInstance == typeof(Object) ? typeof(ScriptableObject) : systemTypeInstance;
				try {
					string json = File.ReadAllText(file);
					Object obj;
					if (type == typeof(Texture2D)) {
						// art ships as a blank placeholder of its size: {"width": W, "height": H}
						var size = Newtonsoft.Json.Linq.JObject.Parse(json);
						obj = new Texture2D((int)size["width"], (int)size["height"]);
					} else {
						obj = (Object)Activator.CreateInstance(type, true);
						JsonConvert.PopulateObject(json, obj, SerializerSettings);
					}
					obj.name = Path.GetFileName(path);
					if (obj is ScriptableObject) Messages.Call(obj, "OnEnable");
					return loaded[key] = obj;
				} catch (Exception e) {
					Debug.LogError("Resources.Load(" + path + "): " + e.Message);
					return null;
				}
			}
			return null;
		}

		internal static void Reset() { loaded.Clear(); }

		// like Unity's serializer, makes objects whose class has no parameterless constructor without calling one
		static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings { ContractResolver = new UninitializedObjects() };
		sealed class UninitializedObjects : Newtonsoft.Json.Serialization.DefaultContractResolver {
			protected override Newtonsoft.Json.Serialization.JsonObjectContract CreateObjectContract(Type t) {
				var contract = base.CreateObjectContract(t);
				if (contract.DefaultCreator == null && !t.IsAbstract) contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				return contract;
			}
		}

		public static Object[] FindObjectsOfTypeAll(Type type) { return Host.AllObjects().FindAll(type.IsInstanceOfType).ToArray(); }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true }; }
	}
}
