using System;
using System.Collections.Generic;
using UnityEngine;

/*
Small helpers used all over the game: screens on/off, text and image replacements, localized strings, easing curves.
*/
public static class Util
{
	public static void SetActive(GameObject go, bool on)
	{
		SetActive(go, on, false);
	}

	public static void SetActive(GameObject go, bool on, bool recursive)
	{
		if (recursive)
		{
			go.SetActiveRecursively(on);
		}
		else
		{
			go.SetActive(on);
		}
	}

	public static void DoReplacements(Transform root, string key, object value)
	{
		foreach (Replaceable r in root.GetComponentsInChildren<Replaceable>(true))
		{
			if (r.replacementKey == key)
			{
				r.Replace(key, value);
			}
		}
	}

	public static void DoReplacements(Transform root, Dictionary<string, object> replacements)
	{
		foreach (Replaceable r in root.GetComponentsInChildren<Replaceable>(true))
		{
			object value;
			if (r.replacementKey != null && replacements.TryGetValue(r.replacementKey, out value))
			{
				r.Replace(r.replacementKey, value);
			}
		}
	}

	// includes inactive children
	public static T GetComponentInChildren<T>(GameObject go) where T : Component
	{
		T[] found = go.GetComponentsInChildren<T>(true);
		return found.Length > 0 ? found[0] : null;
	}

	public static UnityEngine.Object ResourcesLoad(string path, Type type)
	{
		return Resources.Load(path, type);
	}

	public static UnityEngine.Object FindExpensivelyObjectOfType(Type type)
	{
		return UnityEngine.Object.FindObjectOfType(type);
	}

	// key is a string entry's displayName; plain text without an entry comes back as it is
	public static string GetLocalizedString(string key)
	{
		foreach (ManagedEntry entry in JsonManager.ManagedEntriesDictionary[typeof(LocalizedStringEntry)].Values)
		{
			if (entry.displayName == key)
			{
				return ((LocalizedStringEntry)entry).GetLocalizedString();
			}
		}
		return key;
	}

	public static string GetLocalizedString(ManagedEntryRef entryRef)
	{
		if (entryRef == null)
		{
			return string.Empty;
		}
		ManagedEntry entry;
		if (JsonManager.ManagedEntriesDictionary[typeof(LocalizedStringEntry)].TryGetValue(entryRef.id, out entry))
		{
			return ((LocalizedStringEntry)entry).GetLocalizedString();
		}
		GeneratedPlugin.DebugLogWarning("no localized string with id " + entryRef.id);
		return entryRef.id.ToString();
	}

	public static float Curve(float t, TimeCurve curve)
	{
		switch (curve)
		{
			case TimeCurve.Sin: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case TimeCurve.Squared: return t * t;
			case TimeCurve.Sqrt: return Mathf.Sqrt(t);
			case TimeCurve.BackEase:
				const float s = 1.70158f;
				return t * t * ((s + 1f) * t - s);
			default: return t;
		}
	}

	// an InboxElement type by its name, or null
	public static Type GetType(string typeName)
	{
		Type t = typeof(InboxElement).Assembly.GetType(typeName);
		if (t != null && typeof(InboxElement).IsAssignableFrom(t))
		{
			return t;
		}
		return null;
	}

	public static string GetNameAndPutInAssetManager(Transform prefab)
	{
		AssetManager.instance.AddAsset(prefab);
		return prefab.name;
	}
}
