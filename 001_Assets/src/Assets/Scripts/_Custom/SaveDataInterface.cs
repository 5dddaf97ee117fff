using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/*
The save game: SaveGameDefaults.dictionary, filled by the Saveables under the host object, kept in a file under
Application.persistentDataPath (each value with its type, so ints come back as ints) and sent to Parse when logged in.
*/
public static class SaveDataInterface
{
	const string SAVE_FILE = "savegame.json";
	
	static GameObject host;
	
	// when the save that this start read was written (none: the oldest time)
	static DateTime localSaveTime;
	
	static string SavePath
	{
		get { return Path.Combine(Application.persistentDataPath, SAVE_FILE); }
	}
	
	static Saveable[] Saveables
	{
		get { return host == null ? new Saveable[0] : host.GetComponentsInChildren<Saveable>(true); }
	}
	
	public static void Initialize(GameObject hostIn, bool reset)
	{
		host = hostIn;
		SaveGameDefaults.dictionary = new Dictionary<string, object>(SaveGameDefaults.defaultDictionary);
		Saveable[] saveables = Saveables;
		foreach (Saveable s in saveables)
		{
			s.Init();
		}
		foreach (Saveable s in saveables)
		{
			s.AddDefaults();
		}
		localSaveTime = (reset || !File.Exists(SavePath)) ? DateTime.MinValue : File.GetLastWriteTimeUtc(SavePath);
		if (reset)
		{
			File.Delete(SavePath);
		}
		else
		{
			LayOver(ReadLocal());
		}
		foreach (Saveable s in saveables)
		{
			s.Load();
		}
	}
	
	public static void Save()
	{
		foreach (Saveable s in Saveables)
		{
			s.Save();
		}
		WriteLocal();
		if (LoginParseSaveDataInterface.instance != null)
		{
			LoginParseSaveDataInterface.instance.SaveToParse();
		}
	}
	
	// after a network load: when the network save is newer than the local one, the loaded values over the current ones,
	// then every Saveable reads them but the login steps (the inbox), whose data their steps have fetched already
	public static void Load()
	{
		SaveDataInterfaceParse network = SaveDataInterfaceParse.instance;
		if (!network.parsedNetworkTimestamp || network.networkTimestamp.ToUniversalTime() <= localSaveTime)
		{
			GeneratedPlugin.DebugLog("the local save is newer than the network save, keeping it");
			return;
		}
		LayOver(network.loadedData);
		foreach (Saveable s in Saveables)
		{
			if (!(s is LoginObject))
			{
				s.Load();
			}
		}
	}
	
	public static object Get(string key)
	{
		object value;
		if (!SaveGameDefaults.dictionary.TryGetValue(key, out value))
		{
			GeneratedPlugin.DebugLogError("no save value for " + key);
		}
		return value;
	}
	
	public static void Set(string key, object value)
	{
		SaveGameDefaults.dictionary[key] = value;
	}
	
	public static void Add(string key, object value)
	{
		SaveGameDefaults.Add(key, value);
	}
	
	public static Hashtable DictionaryToHashtable(Dictionary<string, object> dictionary)
	{
		Hashtable table = new Hashtable();
		foreach (KeyValuePair<string, object> pair in dictionary)
		{
			table[pair.Key] = pair.Value;
		}
		return table;
	}
	
	// values from a save (Parse's numbers are doubles) take the type of the value they replace
	static void LayOver(IDictionary values)
	{
		if (values == null)
		{
			return;
		}
		foreach (DictionaryEntry entry in values)
		{
			string key = entry.Key.ToString();
			object value = entry.Value;
			object current = null;
			if (value != null && SaveGameDefaults.dictionary.TryGetValue(key, out current) && current != null && !current.GetType().IsInstanceOfType(value))
			{
				try
				{
					value = Convert.ChangeType(value, current.GetType(), CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					GeneratedPlugin.DebugLogWarning("save value " + key + " is a " + value.GetType().Name + ", not a " + current.GetType().Name);
					continue;
				}
			}
			if (value is Hashtable)
			{
				value = KeysLike((Hashtable)value, current as Hashtable);
			}
			SaveGameDefaults.dictionary[key] = value;
		}
	}
	
	// a table from a save (JSON's keys are strings) takes the key type of the table it replaces
	static Hashtable KeysLike(Hashtable values, Hashtable current)
	{
		if (current == null || current.Count == 0)
		{
			return values;
		}
		Type keyType = null;
		foreach (object key in current.Keys)
		{
			keyType = key.GetType();
			break;
		}
		Hashtable table = new Hashtable();
		foreach (DictionaryEntry entry in values)
		{
			table[Convert.ChangeType(entry.Key, keyType, CultureInfo.InvariantCulture)] = entry.Value;
		}
		return table;
	}
	
	static void WriteLocal()
	{
		Dictionary<string, object[]> typed = new Dictionary<string, object[]>();
		foreach (KeyValuePair<string, object> pair in SaveGameDefaults.dictionary)
		{
			typed[pair.Key] = new object[] { pair.Value == null ? null : pair.Value.GetType().FullName, pair.Value };
		}
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(SavePath, JsonConvert.SerializeObject(typed, Formatting.Indented));
	}
	
	static Hashtable ReadLocal()
	{
		Hashtable values = new Hashtable();
		if (!File.Exists(SavePath))
		{
			return values;
		}
		try
		{
			JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
			Dictionary<string, JArray> typed = JsonConvert.DeserializeObject<Dictionary<string, JArray>>(File.ReadAllText(SavePath), settings);
			foreach (KeyValuePair<string, JArray> pair in typed)
			{
				string typeName = (string)pair.Value[0];
				Type type = typeName == null ? null : (Type.GetType(typeName) ?? typeof(Hashtable).Assembly.GetType(typeName));
				values[pair.Key] = type == null ? null : pair.Value[1].ToObject(type);
			}
		}
		catch (Exception e)
		{
			GeneratedPlugin.DebugLogError("can't read the save game: " + e.Message);
		}
		return values;
	}
}
