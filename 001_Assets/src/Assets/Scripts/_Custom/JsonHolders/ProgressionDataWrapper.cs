/*
 * ScriptableObject pairing a source path with its deserialized ProgressionData payload.
 */
using System;
using UnityEngine;

[Serializable]
public class ProgressionDataWrapper : ScriptableObject
{
	public string path;
    public ProgressionData data;
}
