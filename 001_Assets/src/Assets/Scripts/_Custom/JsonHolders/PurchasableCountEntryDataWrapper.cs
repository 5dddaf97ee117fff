/*
 * ScriptableObject pairing a source path with its deserialized PurchasableCountEntryData payload.
 */
using System;
using UnityEngine;

[Serializable]
public class PurchasableCountEntryDataWrapper : ScriptableObject
{
	public string path;
    public PurchasableCountEntryData data;
}
