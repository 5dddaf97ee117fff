using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

/*
The game's data: every file that JsonAssetDictionary maps (path -> data type), read on first use.
JsonData is keyed by the lower-cased path + ".asset"; ManagedEntriesDictionary holds every entry
under its own type and each base type up to ManagedEntry (every ManagedEntry type is present, even if empty).
*/
public static class JsonManager
{
	static Dictionary<string, object> jsonData;
	static Dictionary<Type, Dictionary<int, ManagedEntry>> managedEntries;

	public static Dictionary<string, object> JsonData
	{
		get
		{
			Load();
			return jsonData;
		}
	}

	public static Dictionary<Type, Dictionary<int, ManagedEntry>> ManagedEntriesDictionary
	{
		get
		{
			Load();
			return managedEntries;
		}
	}

	public static object GetJsonData(Type type)
	{
		foreach (object data in JsonData.Values)
		{
			if (data != null && data.GetType() == type)
			{
				return data;
			}
		}
		return null;
	}

	static void Load()
	{
		if (jsonData != null)
		{
			return;
		}
		jsonData = new Dictionary<string, object>();
		managedEntries = new Dictionary<Type, Dictionary<int, ManagedEntry>>();
		foreach (Type t in typeof(ManagedEntry).Assembly.GetTypes())
		{
			if (typeof(ManagedEntry).IsAssignableFrom(t))
			{
				managedEntries[t] = new Dictionary<int, ManagedEntry>();
			}
		}
		LoadFiles(JsonAssetDictionary.SyncJsonDictionary);
		LoadFiles(JsonAssetDictionary.NonSyncJsonDictionary);
	}

	static void LoadFiles(Dictionary<string, Type> files)
	{
		foreach (KeyValuePair<string, Type> file in files)
		{
			string fullPath = Path.Combine(Application.dataPath, "..", file.Key);
			if (!File.Exists(fullPath))
			{
				GeneratedPlugin.DebugLogError("missing json file " + file.Key);
				continue;
			}
			object data;
			try
			{
				data = JsonConvert.DeserializeObject(File.ReadAllText(fullPath), file.Value);
			}
			catch (JsonException e)
			{
				GeneratedPlugin.DebugLogError("can't read json file " + file.Key + ": " + e.Message);
				continue;
			}
			jsonData[file.Key.ToLowerInvariant() + ".asset"] = data;
			IndexEntries(data);
		}
	}

	// the data object itself when it is an entry, and the entries held in its fields (single or in arrays and lists)
	static void IndexEntries(object data)
	{
		AddEntry(data as ManagedEntry);
		if (data == null)
		{
			return;
		}
		foreach (FieldInfo field in data.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object value = field.GetValue(data);
			if (value is ManagedEntry)
			{
				AddEntry((ManagedEntry)value);
			}
			else if (value is IList && !(value is string))
			{
				foreach (object item in (IList)value)
				{
					AddEntry(item as ManagedEntry);
				}
			}
		}
	}

	static void AddEntry(ManagedEntry entry)
	{
		if (entry == null)
		{
			return;
		}
		for (Type t = entry.GetType(); t != typeof(ManagedEntry).BaseType; t = t.BaseType)
		{
			managedEntries[t][entry.id] = entry;
		}
	}
}
