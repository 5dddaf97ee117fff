/*
 * One upgrade tier: its item reference, description and base-currency price.
 */
using UnityEngine;

[System.Serializable]
public class UpgradableItemPartialEntry
{
	[DefaultNameField] [RequireType(typeof(Item))] public ManagedEntryRef item;
	public string description;
	public int baseCurrencyCost;
}
