/*
 * Bootstraps the game from one persistent object. Start destroys duplicates, and Initialize sets
 * the frame rate and sleep mode, resolves build data, initializes dialogs, save data and login,
 * and waits for login to finish. It then spawns prefabs, sets up the debug menu and sets
 * initialized. The build and synched build records are looked up by reference in JsonManager, with
 * placeholder objects when unset or missing. GetLanguage reports the system language only while
 * localized is true, and English otherwise.
 */
using System.Collections;
using UnityEngine;

public class MasterObject : MonoBehaviour {
	
	public static bool localized = true;
	
	public SystemLanguage debugLanguage = SystemLanguage.Unknown;
	
	public static SystemLanguage GetLanguage() {
		if(instance != null) {
			return instance.Language();
		}
		return SystemLanguage.English;
	}
	
	public static BuildSetting _build = null;
	public static SynchedBuildData synchedBuild = null;
	
	public static bool initialized = false;
	
	public int frameRate = 60;
	
	SystemLanguage Language() {
		if(localized) {
			return Application.systemLanguage;
		} else {
			return SystemLanguage.English;
		}
	}
	
	/// <summary>
	/// Resolved once and cached; a reference of 0 or a missing entry yields a new BuildSetting
	/// named Unknown, which is then cached too.
	/// </summary>
	public static BuildSetting build {
		get {
			if(_build == null) {
				if(GeneratedBuildData.instance.build != (ManagedEntryRef)0) {
					_build = (BuildSetting) JsonManager.ManagedEntriesDictionary[typeof(BuildSetting)][(int) GeneratedBuildData.instance.build];
					
					if(_build == null) {
						GeneratedPlugin.DebugLogError("can't find build! " + GeneratedBuildData.instance.build);
					}
				}
				if(_build == null) {
					_build = new BuildSetting();
					_build.displayName = "Unknown";
					GeneratedPlugin.DebugLogWarning ("no build set - creating a temp build\n");
				}
			}
			return _build;
		}
	}
	
	internal static MasterObject instance {
		get {
			return Singleton<MasterObject>.instance;
		}
	}
	
	void Start() {
		// Only the singleton instance survives; any other copy destroys its object before
		// initializing.
		if (instance != this) {
			Destroy(gameObject);
			return;
		}
		StartCoroutine(Initialize());
	}
	protected virtual IEnumerator Initialize() {
		Application.targetFrameRate = frameRate;
		DontDestroyOnLoad(this);
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		if(AnalyticsManager.instance == null) {
			gameObject.AddComponent(typeof(AnalyticsManager));
		}

		InitBuildSynched();
		
		if(DialogManager.instance != null) {
			DialogManager.instance.Init();
		}
		
		// Non-final builds route log messages to Analytics.HandleLog.
		if(GeneratedBuildData.instance.type != BuildMode.final) {
			Application.RegisterLogCallback(Analytics.HandleLog);
		}

        SaveDataInterface.Initialize(gameObject, false);

		// Later steps run only after LoginMasterObject reports loginInitialized, whether the
		// result is logged in or guest.
		if(LoginMasterObject.instance != null) {
			LoginMasterObject.instance.Init();
			while(!LoginMasterObject.instance.loginInitialized) {
				yield return null;
			}
		}
		
		SystemIdentifier.instance.LogSystemInfo();
		
        SystemIdentifier.instance.SetupShaderLOD();

		if(PrefabSpawner.instance != null) {
			PrefabSpawner.instance.Spawn();
		}
				
		if(DebugMenu.instance != null) {
			DebugMenu.instance.Init();
		}
		
		initialized = true;
	}
	
    void InitBuildSynched() {
        if (build.synchedBuild != (ManagedEntryRef) 0) {
			synchedBuild = (SynchedBuildData) JsonManager.ManagedEntriesDictionary[typeof(SynchedBuildData)][(int) build.synchedBuild];
			if(synchedBuild == null) {
				GeneratedPlugin.DebugLogError("can't find synched build! " + build.synchedBuild);
			}
		}
				
		// Missing synched data is replaced by an empty SynchedBuildData, so synchedBuild is not
		// null after this method.
		if(synchedBuild == null) {
			GeneratedPlugin.DebugLogWarning ("no synched build set");
			synchedBuild = new SynchedBuildData();
			return;
		}
    }
}
