/*
 * Adds base and premium currency prices to the purchasable base class.
 */
using UnityEngine;

[System.Serializable]
public abstract class SimplePurchasableData : InGamePurchasableData
{	
	public int baseCurrencyCost;
	public int premiumCurrencyCost;
}
