/*
 * ScriptableObject pairing a source path with its deserialized ProgressionItemData payload.
 */
using System;
using UnityEngine;

[Serializable]
public class ProgressionItemDataWrapper : ScriptableObject
{
	public string path;
    public ProgressionItemData data;
}
