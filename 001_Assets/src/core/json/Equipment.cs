/*
 * Defines purchasable equipment list entries, each linking an item to a slot. Refresh fills an
 * instantiated "EquippableEntry" prefab through name-keyed replacements, choosing visibility
 * tokens and price text from the inventory count and the slot's current item. The button's
 * callback buys the item when none is owned, or equips it when exactly one is, saves, and
 * refreshes the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

/**
 *  Data
 */
[Serializable]
public class EquippableEntry : SimplePurchasableData { 
	
	// Data
	[RequireType(typeof(EquippableItem))]
	public ManagedEntryRef item;
	[RequireType(typeof(EquippableSlot))]
	public ManagedEntryRef slot;
	
	public string description;
	[RequireType(typeof(MUITextureAsset))]
	public AssetManagerRef icon;
	
	// Overrides
	
	protected override Transform CreateIfValid()
	{
		return (Transform)GameObject.Instantiate(AssetManager.instance.GetAsset<Transform>("EquippableEntry"));
	}
	
	public override void Refresh(Transform t) 
	{
		Dictionary<string, object> replacements = new Dictionary<string, object>();
		replacements["icon"] = icon;
		
		int count = InventoryManager.instance.GetItemCount(item.id);
		
		string cost_visibility = string.Empty;
		string equipped_visibility = "mui_show";
		string equipped_text = string.Empty;
		
		// Owned: the lock and price icon are hidden, the price text is blank, and "SELECTED"
		// appears only when the slot already holds this item. Not owned: the price icon shows, and
		// the lock is hidden only when the base cost is 0.
		if(count != 0)
		{
			if(EquipmentManager.instance.equipmentSlots[slot.id] == item)
			{
				equipped_text = "SELECTED";
			}	
			equipped_visibility = "mui_hide";
			cost_visibility = "mui_hide";
		}
		else
		{
			cost_visibility = "mui_show";
			if( baseCurrencyCost == 0 )
			{
				equipped_visibility = "mui_hide";
			}
		}
		
		replacements["locked"] = equipped_visibility;
		replacements["selected"] = equipped_text;

		replacements["header"] = displayName;
		replacements["description"] = description;
		replacements["money_icon"] = cost_visibility;
		// "N0" formats with group separators and no decimals, e.g. 1500 becomes "1,500" under an
		// English culture.
		string cost_str = baseCurrencyCost.ToString("N0");
		if(count != 0)
		{
			cost_str = string.Empty;
		}
		replacements["price"] = cost_str;
		replacements["button"] = new MUIButton.ButtonReplacementData(PurchaseClickCallback, this);
		Util.DoReplacements(t, replacements);
		
	}
	
	#region ANIMATION CALLBACKS
	public void PurchaseClickCallback(MUIElement element)
	{	
		// Check to see if we need to purchase/add the file, or just equip
		int count = InventoryManager.instance.GetItemCount(item.id);
		// A count of 0 means buy, and exactly 1 means equip; other counts only refresh the list.
		if(count == 0)
		{
			if(!InventoryManager.instance.AttemptPurchase(baseCurrencyCost, premiumCurrencyCost, item.id))
			{
				InGamePurchasableData.PurchaseFailure();
			}
			else
			{
				// A successful purchase reports an analytics event naming the skin and its cost,
				// e.g. "Red ($1,500)".
				EquippableSkin skin = (EquippableSkin)JsonManager.ManagedEntriesDictionary[typeof(EquippableSkin)][item.id];
				if(skin != null){
					string cost = baseCurrencyCost.ToString("N0");
					string skin_option = skin.displayName + " ($" + cost + ")";
					AnalyticsManager.SessionStart();
					AnalyticsManager.GlobalEvent("ItemPurchase.Ship", skin_option);
					AnalyticsManager.SessionEvent("ItemPurchase.Ship", skin_option);
					AnalyticsManager.ReportSession();
				}
				
				// The bought item is equipped at once and saved.
				EquipmentManager.instance.equipmentSlots[slot.id] = item;
				SaveDataInterface.Save();
			}
		}
		else if(count == 1)
		{
			// active the item
			if(EquipmentManager.instance.equipmentSlots[slot.id] != item)
			{
				EquipmentManager.instance.equipmentSlots[slot.id] = item;
				SaveDataInterface.Save();
			}
		}
        
		// Refreshes the list so every entry shows the new owned and selected state.
		ListEntryData.RefreshEntries(element);
	}
	#endregion
}

[Serializable]
public class EquippableEntryData {
	public EquippableEntry[] entries;	
}
