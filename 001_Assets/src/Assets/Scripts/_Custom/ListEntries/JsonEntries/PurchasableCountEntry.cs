/*
 * Store row for a consumable item with a fixed price. The row shows how many the player owns, and
 * a click buys through InventoryManager.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class PurchasableCountEntry : SimplePurchasableData
{
	/// <summary>
	/// Item id used both for the owned count and for the purchase.
	/// </summary>
	[RequireType(typeof(Item))] public ManagedEntryRef item;
	public string header;
	public string description;

	[RequireType(typeof(MUITextureAsset))]public AssetManagerRef icon;	
	
					    	
	protected override Transform CreateIfValid() {
	    
		return (Transform)(UnityEngine.Object.Instantiate(AssetManager.instance.GetAsset<Transform>("PurchasableCountEntry")));
	}
	
	public override void Refresh(Transform t) {

	    Dictionary<string, object> replacementTable = new Dictionary<string, object>();
	    replacementTable["icon"] = icon;
	    replacementTable["header"] = header;
		replacementTable["description"] = description;
		
		// N0 adds group separators and no decimals, so 1500 shows as 1,500 under an en-US culture.
		replacementTable["price"] = baseCurrencyCost.ToString("N0");
		replacementTable["count"] = "Owned: " + InventoryManager.instance.GetItemCount(item.id).ToString();
	    replacementTable["button"] = new MUIButton.ButtonReplacementData(PurchaseClickCallback, this);
	    
	    Util.DoReplacements(t, replacementTable);
	}
	
	public void PurchaseClickCallback(MUIElement element)
	{
		PurchasableCountEntry entry = (PurchasableCountEntry)(element.customData);
		
		// A false result opens the shared can't-afford dialog; on success, the header and price
		// are reported to analytics.
		bool purchased = InventoryManager.instance.AttemptPurchase(entry.baseCurrencyCost, entry.premiumCurrencyCost, entry.item.id); 
		
		if (!purchased) 
		{
			InGamePurchasableData.PurchaseFailure();
		}
		else
		{
			string priceReport = baseCurrencyCost.ToString("N0");
			string analyticsMark = header + " ($" + priceReport + ")";
			AnalyticsManager.SessionStart();
			AnalyticsManager.GlobalEvent("ItemPurchase.Utility", analyticsMark);
			AnalyticsManager.SessionEvent("ItemPurchase.Utility", analyticsMark);
			AnalyticsManager.ReportSession();
		}
		
		
		// Runs after both success and failure, so the owned count and the other rows are redrawn.
		RefreshEntries(element);
	}
}
