using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game's framework classes, the start-up, saves, localized text and pooling.
public class StartTests : GameTest
{
	// a Saveable that records the order SaveDataInterface calls it in
	class RecordingSaveable : Saveable
	{
		public static List<string> calls = new List<string>();
		public override void Init() { calls.Add("Init"); }
		public override void AddDefaults() { calls.Add("AddDefaults"); AddDictionaryValue("count", 1); }
		public override void Load() { calls.Add("Load " + GetDictionaryValue("count")); }
		public override void Save() { calls.Add("Save"); SetDictionaryValue("count", 7); }
	}

	[Fact]
	public void StartReachesTheMainScreenAndAClickOpensLevelSelect()
	{
		StartAsGuest();
		Assert.True(LoginMasterObject.instance.guest);
		Assert.True(GUIMainScreen.instance.gameObject.activeInHierarchy);
		Assert.DoesNotContain("no build set", log.ToString());
		Assert.Contains("SystemInfo.deviceModel", log.ToString());
		Assert.NotNull(PurchaseManager.instance);
		Assert.True(DebugMenu.instance.initialized);
		Assert.Equal("Shell", Application.loadedLevelName);

		Assert.True(Click("ButtonPlay"));
		Assert.True(GUILevelSelectScreen.instance.gameObject.activeInHierarchy);
		Assert.False(GUIMainScreen.instance.gameObject.activeInHierarchy);
	}

	// the debug menu's entry whose button text is name
	static MUIButton DebugEntry(string name)
	{
		foreach (BitmapTextRenderer t in DebugMenu.instance.GetComponentsInChildren<BitmapTextRenderer>(true))
			if (t.text == name) return t.transform.parent.GetComponent<MUIButton>();
		return null;
	}

	[Fact]
	public void SavedBalanceComesBackAfterARestartAndDeleteBringsBackTheDefaults()
	{
		StartAsGuest();
		int start = InventoryManager.instance.GetBaseCurrency();
		DebugEntry("Add Currency").DoEvent(MUIEvent.Click);
		SaveDataInterface.Save();
		Assert.Equal(start + 1000, SaveDataInterface.Get("SimpleInventoryManager_baseCurrency"));

		Host.Reset();
		Host.persistentDataPath = saveFolder;
		MasterObject.initialized = false;
		StartAsGuest();
		Assert.Equal(start + 1000, InventoryManager.instance.GetBaseCurrency());

		DebugEntry("Delete Save Data").DoEvent(MUIEvent.Click);
		Assert.Equal(start, InventoryManager.instance.GetBaseCurrency());
	}

	[Fact]
	public void SingletonFindsSubclassOfAbstractTypeAndNullWhenNone()
	{
		Assert.Null(Singleton<InventoryManager>.instance);
		GameObject go = Build.Obj("Inventory", null, typeof(SimpleInventoryManager));
		Assert.Same(go.GetComponent<SimpleInventoryManager>(), Singleton<InventoryManager>.instance);
		UnityEngine.Object.Destroy(go);
		Host.Frame();
		Assert.Null(Singleton<InventoryManager>.instance);
	}

	[Fact]
	public void JsonEntriesStandUnderTheirTypeAndEveryBaseType()
	{
		Dictionary<Type, Dictionary<int, ManagedEntry>> entries = JsonManager.ManagedEntriesDictionary;
		Assert.IsType<ParseData>(entries[typeof(ParseData)][1201]);
		Assert.Same(entries[typeof(ParseData)][1201], entries[typeof(ManagedEntry)][1201]);
		Assert.Same(JsonManager.GetJsonData(typeof(ParseData)), entries[typeof(ManagedEntry)][1201]);
		Assert.Empty(entries[typeof(SceneToBuildEntry)]);
		Assert.NotNull(JsonManager.JsonData["assets/json/remotesync/strings.json.txt.asset"]);
	}

	[Fact]
	public void MissingDataFileIsLoggedAndTheOthersStillLoad()
	{
		FieldInfo cache = typeof(JsonManager).GetField("jsonData", BindingFlags.NonPublic | BindingFlags.Static);
		FieldInfo entries = typeof(JsonManager).GetField("managedEntries", BindingFlags.NonPublic | BindingFlags.Static);
		object loadedEntries = JsonManager.ManagedEntriesDictionary;
		object loadedData = cache.GetValue(null);
		JsonAssetDictionary.NonSyncJsonDictionary.Add("Assets/Json/NonSync/missing.json.txt", typeof(ParseData));
		try {
			cache.SetValue(null, null);
			Assert.NotNull(JsonManager.GetJsonData(typeof(ParseData)));
			Assert.Contains("missing json file Assets/Json/NonSync/missing.json.txt", log.ToString());
		} finally {
			JsonAssetDictionary.NonSyncJsonDictionary.Remove("Assets/Json/NonSync/missing.json.txt");
			// the data loaded before, as the static managers that keep its entries (ProgressionManager) hold it
			cache.SetValue(null, loadedData);
			entries.SetValue(null, loadedEntries);
		}
	}

	[Fact]
	public void SaveKeysAreClassNamedAndLoadComesAfterTheSavedValues()
	{
		GameObject host = Build.Obj("Host", null, typeof(RecordingSaveable));
		RecordingSaveable.calls.Clear();
		SaveDataInterface.Initialize(host, false);
		Assert.Equal(new[] { "Init", "AddDefaults", "Load 1" }, RecordingSaveable.calls);

		SaveDataInterface.Save();
		Assert.Equal(7, SaveDataInterface.Get("RecordingSaveable_count"));
		RecordingSaveable.calls.Clear();
		SaveDataInterface.Initialize(host, false);
		Assert.Equal("Load 7", RecordingSaveable.calls[2]);

		SaveDataInterface.Initialize(host, true);
		Assert.Equal(1, SaveDataInterface.Get("RecordingSaveable_count"));
	}

	[Fact]
	public void LocalizedStringFollowsTheSystemLanguage()
	{
		Build.Obj("MasterObject", null, typeof(MasterObject));
		CultureInfo culture = CultureInfo.CurrentUICulture;
		try {
			CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
			Assert.Equal("Réessayer", Util.GetLocalizedString(SmallAssets.login_notconnected_continue));
			Assert.Equal("Play Offline", Util.GetLocalizedString(SmallAssets.login_notconnected_cancel));
			Assert.Equal("Logging in to Facebook...", Util.GetLocalizedString("Facebook_Trying_To_Log_In"));
			Assert.Equal("Checking messages...", Util.GetLocalizedString("Checking messages..."));
		} finally {
			CultureInfo.CurrentUICulture = culture;
		}
	}

	class Counter : MonoBehaviour
	{
		public int enables;
		void OnEnable() { enables++; }
	}

	[Fact]
	public void PoolHandsBackTheSameObjectReenabled()
	{
		GameObject holder = Build.Obj("Templates", null);
		holder.SetActive(false);
		Transform prefab = Build.Obj("Rock", holder.transform, typeof(Counter)).transform;

		Transform first = Pool.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		Pool.Destroy(first.gameObject, prefab);
		Assert.False(first.gameObject.activeSelf);
		Transform second = Pool.Instantiate(prefab, Vector3.one, Quaternion.identity);
		Assert.Same(first, second);
		Assert.Equal(2, second.GetComponent<Counter>().enables);
		Assert.Equal(Vector3.one, second.position);
		Assert.NotSame(first, Pool.Instantiate(prefab, Vector3.zero, Quaternion.identity));
	}
}
