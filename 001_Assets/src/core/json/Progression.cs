/*
 * Serializable progression entries, each naming a scene, a map prefab reference, a view mode and
 * an art index that defaults to -1. In lists, an entry appears as an instantiated
 * "ProgressionEntry" prefab. ProgressionData holds the array.
 */
using UnityEngine;
using System;

/**
 *  Data
 */
[Serializable]
public class ProgressionEntry : ListEntryData { 
	
	[DefaultNameField]
	public string name;
	public string description;
	
	// map prefab
	[RequireType(typeof(Transform))]
	public AssetManagerRef progressionPrefab;
	
	// level name
	public string scene;
	
	// View Progression
	public ProgressionMode mode;
	
	// current index
	public int artIndex = -1;
	
	// Overrides
	protected override Transform CreateIfValid()
	{
		return (Transform)GameObject.Instantiate(AssetManager.instance.GetAsset<Transform>("ProgressionEntry"));
	}
	
	/// <summary>
	/// Fills only the "heading" placeholder, using the entry's name.
	/// </summary>
	public override void Refresh(Transform t) 
	{
		System.Collections.Generic.Dictionary<string, object> replacements = new System.Collections.Generic.Dictionary<string, object>();
		replacements["heading"] = name;
		Util.DoReplacements(t, replacements);
	}
}

[Serializable]
public class ProgressionData {
	public ProgressionEntry[] entries;	
}
