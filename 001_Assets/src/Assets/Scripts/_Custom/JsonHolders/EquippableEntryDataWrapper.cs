/*
 * ScriptableObject pairing a source path with its deserialized EquippableEntryData payload.
 */
using System;
using UnityEngine;

[Serializable]
public class EquippableEntryDataWrapper : ScriptableObject
{
	public string path;
    public EquippableEntryData data;
}
