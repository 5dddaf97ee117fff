/*
 * ScriptableObject pairing a source path with its deserialized UpgradableItemEntryData payload.
 */
using System;
using UnityEngine;

[Serializable]
public class UpgradableItemEntryDataWrapper : ScriptableObject
{
	public string path;
    public UpgradableItemEntryData data;
}
