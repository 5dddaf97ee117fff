/*
 * ScriptableObject pairing a source path with its deserialized FreeCurrencyPurchaseData payload.
 */
using System;
using UnityEngine;

[Serializable]
public class FreeCurrencyPurchaseDataWrapper : ScriptableObject
{
	public string path;
    public FreeCurrencyPurchaseData data;
}
