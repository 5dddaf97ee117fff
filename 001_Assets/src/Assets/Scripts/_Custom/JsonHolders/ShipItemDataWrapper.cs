/*
 * ScriptableObject pairing a source path with its deserialized ShipItemData payload.
 */
using System;
using UnityEngine;

[Serializable]
public class ShipItemDataWrapper : ScriptableObject
{
	public string path;
    public ShipItemData data;
}
