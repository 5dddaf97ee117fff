using System.Collections.Generic;
using System.Linq;
using System;
using Object = UnityEngine.Object;

using UnityEngine;

/**
* container for asset size data for patcher.  I have asset size as the values in a float array,
* because unity seemed to have some issues getting the json of the dictionary.  In OnEnable, we enrich the dictionary
* and also add a short name dictionary that only uses the asset name for the key.  this shouldn't be a problem because prefab names
* are unique throughout Avatar.
*/
[Serializable]
public class AssetSizeDictionary : ScriptableObject
{
	// INSTANCE

    private static AssetSizeDictionary _instance;
	public static string AndroidAssetSizeDictionaryResLoc = "AssetSizeDictionaryAndroid";
    private static AssetSizeDictionary _AndroidInstance;
	public static string IPhoneAssetSizeDictionaryResLoc = "AssetSizeDictionaryIPhone";
    private static AssetSizeDictionary _IPhoneInstance;
	public static string DesktopAssetSizeDictionaryResLoc = "AssetSizeDictionaryDesktop";
    private static AssetSizeDictionary _DesktopInstance;

    public Dictionary<string, float> dictionary = new Dictionary<string, float>();
    public Dictionary<string, float> shortNameDictionary = new Dictionary<string, float>();

	// for full path to short path name, for sprite sheet manipulation
	public Dictionary<string, string> shortNameToPath = new Dictionary<string, string>();

	private static AssetSizeDictionary instanceFunc(string dictionaryResLoc, ref AssetSizeDictionary CurrentInstance)
	{
		if (CurrentInstance == null)
			CurrentInstance = Util.ResourcesLoad(dictionaryResLoc, typeof(AssetSizeDictionary)) as AssetSizeDictionary;
		return CurrentInstance;
	}

    public static string AssetSizeDictionaryResLoc {
		get {
			return AndroidAssetSizeDictionaryResLoc;
		}
	}
    public static AssetSizeDictionary instance {
        get {
			return instanceFunc(AssetSizeDictionaryResLoc, ref _instance);
        }
    }
    public static AssetSizeDictionary AndroidInstance {
        get {
			return instanceFunc(AndroidAssetSizeDictionaryResLoc, ref _AndroidInstance);
        }
    }
    public static AssetSizeDictionary IPhoneInstance {
        get {
			return instanceFunc(IPhoneAssetSizeDictionaryResLoc, ref _IPhoneInstance);
        }
    }
    public static AssetSizeDictionary DesktopInstance {
        get {
			return instanceFunc(DesktopAssetSizeDictionaryResLoc, ref _DesktopInstance);
        }
    }

	// END INSTANCE
	
	// arrays used to serialize asset size data
	public string[] stringArray = new string[0];
	public float[] floatArray = new float[0];
	
	public void Finish()
	{
		List<string> keys = new List<string>();
		List<float> values = new List<float>();
		foreach(KeyValuePair<string, float> pair in dictionary) {
			keys.Add(pair.Key);
			values.Add(pair.Value);			
		}
		stringArray = keys.ToArray();
		floatArray = values.ToArray();
	}
		
	// enriches dictionary with full asset path and sizes, and the short name dictionary with the short name
	private void OnEnable()
	{	
		shortNameDictionary.Clear();
		string[] splitter = new String[]{"/"};
		string[] splitter2 = new String[]{"."};
		for (int i = 0; i < stringArray.Length; i++)
		{
			dictionary[stringArray[i]] = floatArray[i];

			if (stringArray[i].Contains(".cs") ||
					stringArray[i].Contains(".prefab") ||
					stringArray[i].Contains(".FBX") ||
					stringArray[i].Contains(".txt") ||
					stringArray[i].Contains(".asset") ||
					stringArray[i].Contains(".mat") ||
					stringArray[i].Contains(".anim") ||
					stringArray[i].Contains("Falloff") ||
					stringArray[i].Contains("LightmapFar")
					)
				continue;
			
			string[] tbl = stringArray[i].Split(splitter, StringSplitOptions.RemoveEmptyEntries);
			if (tbl.Length == 0) 
				continue;
			
			tbl = tbl[tbl.Length-1].Split(splitter2, StringSplitOptions.RemoveEmptyEntries);
			if (tbl.Length == 0) 
				continue;
			
			string name = tbl[0];
			
			if (shortNameDictionary.ContainsKey(name))
				GeneratedPlugin.DebugLogWarning("duplicate asset name " + name);

			shortNameDictionary[name] = floatArray[i];

			shortNameToPath[name] = stringArray[i];
		}
	}	
}
