/*
 * ScriptableObject pairing a source path with its deserialized RealCurrencyPurchaseData payload.
 */
using System;
using UnityEngine;

[Serializable]
public class RealCurrencyPurchaseDataWrapper : ScriptableObject
{
	public string path;
    public RealCurrencyPurchaseData data;
}
