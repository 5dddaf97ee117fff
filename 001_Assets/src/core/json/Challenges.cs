/*
 * Serializable challenge list data: each entry has a heading, icon, type, required score (default
 * 1) and two descriptions. It instantiates the "ChallengeEntry" asset, and Refresh leaves that
 * asset unchanged. ChallengeData wraps the array.
 */
using UnityEngine;
using System;

/**
 *  Data
 */
[Serializable]
public class ChallengeEntry : ListEntryData {
	[DefaultNameField]
	public string heading;
	[RequireType(typeof(MUITextureAsset))]
	public AssetManagerRef icon;
	
	public ChallengeType type;
	public int requiredScore = 1;
	
	public string descriptionIncomplete = string.Empty;
	public string descriptionComplete = string.Empty;
	
	// Overrides
	
	protected override Transform CreateIfValid()
	{
		return (Transform)GameObject.Instantiate(AssetManager.instance.GetAsset<Transform>("ChallengeEntry"));
	}
	
	public override void Refresh(Transform t) 
	{
	}
}

[Serializable]
public class ChallengeData {
	public ChallengeEntry[] entries;	
}
