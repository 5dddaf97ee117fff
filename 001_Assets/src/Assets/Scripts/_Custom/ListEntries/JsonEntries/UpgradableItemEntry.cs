/*
 * Store row for an item upgraded in tiers, where each tier is an owned item. GetLevelIndex finds
 * the first tier not yet owned. Refresh, the purchase callback and GetNextUpgradeCost all work
 * from that index and treat an index equal to the tier count as fully upgraded. A successful
 * purchase raises the static UpgradableItemPurchased event, reports to analytics and redraws the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UpgradableItemEntry : InGamePurchasableData
{
	/// <summary>
	/// The event is static, so subscribers hear purchases from every instance.
	/// </summary>
	public static event System.Action UpgradableItemPurchased;
	
	
	[DefaultNameField] public string header;
	[RequireType(typeof(MUITextureAsset))]public AssetManagerRef icon;	
    			
	public UpgradableItemPartialEntry[] individualItems = new UpgradableItemPartialEntry[0];
	public string fullyUpgradedDescription = "This item is fully upgraded.";	
    		    	
	protected override Transform CreateIfValid() {
	    
		// A single tier gets its own template; zero or several tiers use the multi-tier template.
		if (individualItems.Length == 1)
		{
			return (Transform)(UnityEngine.Object.Instantiate(AssetManager.instance.GetAsset<Transform>("UpgradableSingleItemEntry")));
		}	
		else
		{
			return (Transform)(UnityEngine.Object.Instantiate(AssetManager.instance.GetAsset<Transform>("UpgradableItemEntry")));
		}
	}
	
	public override void Refresh(Transform t) {
		int index = GetLevelIndex();
		
		string description = string.Empty;
		string price = string.Empty;
		string showHideMoney = string.Empty;
		
		// Fully upgraded hides the currency icon and shows the fixed description. With no tiers at
		// all, index 0 already equals the length, so this branch is taken.
		if (index == individualItems.Length)
		{
			price = string.Empty;
			showHideMoney = "mui_hide";
			description = fullyUpgradedDescription;
		}
		else
		{
			description = individualItems[index].description;
			price = individualItems[index].baseCurrencyCost.ToString("N0");
			showHideMoney = "mui_show";
		}
		
	    Dictionary<string, object> replacementTable = new Dictionary<string, object>();
	    // Unlike the other rows, this passes the icon's name rather than the reference.
	    replacementTable["icon"] = icon.name;
	    replacementTable["header"] = header;
		replacementTable["description"] = description;
		
		replacementTable["price"] = price;
	    replacementTable["button"] = new MUIButton.ButtonReplacementData(PurchaseClickCallback, this);
	    replacementTable["money_icon"] =  showHideMoney;
		
		if (individualItems.Length == 1)
		{
			// An index above 0 means the only tier is owned.
			if (index > 0)
			{
				replacementTable["upgrade0"] =  "mui_show";
				replacementTable["purchasedText"] =  "purchased";
			}
			else
			{
				replacementTable["upgrade0"] =  "mui_hide";
				replacementTable["purchasedText"] =  string.Empty;
			}
		}
		else
		{
		
		    // Markers below the index are shown: index 2 of 4 shows upgrade0 and upgrade1 and
		    // hides upgrade2 and upgrade3.
		    for (int i = 0; i < individualItems.Length; ++i)
		    {
				if (index > i)
				{
					replacementTable["upgrade" +i] =  "mui_show";
				}
				else
				{
					replacementTable["upgrade" +i] =  "mui_hide";
				}
		    }
		}
		
	    Util.DoReplacements(t, replacementTable);
		
	}
	
		    
	public void PurchaseClickCallback(MUIElement element)
	{
		int i = GetLevelIndex();
		
		// Clicks when fully upgraded do nothing, not even a redraw.
		if (i < individualItems.Length)
		{
			// Upgrades cost base currency only; the premium cost is passed as 0.
			bool purchased = InventoryManager.instance.AttemptPurchase(individualItems[i].baseCurrencyCost, 0, individualItems[i].@item.id); 
			
			if (!purchased) {
				InGamePurchasableData.PurchaseFailure();
			}
			else
			{
				if (UpgradableItemEntry.UpgradableItemPurchased != null)
				{
					UpgradableItemEntry.UpgradableItemPurchased();					
				}
				
				string priceReport = (individualItems[i].baseCurrencyCost).ToString("N0");
				// GetLevelIndex is read again here, after the purchase, rather than reusing i.
				string analyticsMark = header + " " + GetLevelIndex() + " ($" + priceReport + ")";
				
				AnalyticsManager.SessionStart();
				AnalyticsManager.GlobalEvent("ItemPurchase.Upgrade", analyticsMark);
				AnalyticsManager.SessionEvent("ItemPurchase.Upgrade", analyticsMark);
				AnalyticsManager.ReportSession();
				
			}
			
			RefreshEntries(element);
		}
	}
	
	/// <summary>
	/// Checks tiers in order and stops at the first with a zero count. Counts 1, 0, 1 give 1; all
	/// owned gives the length; an empty array gives 0.
	/// </summary>
	public int GetLevelIndex()
	{
		int i = 0;
		
	    for (i = 0; i < individualItems.Length; ++i)
	    {
	        UpgradableItemPartialEntry entry = individualItems[i];
	        if (InventoryManager.instance.GetItemCount((int)entry.item) == 0)
	        {
				return i;
	        }
	    }
	    return i;
	}
	/// <summary>
	/// Returns 0 once fully upgraded.
	/// </summary>
	public int GetNextUpgradeCost()
	{
		int index = GetLevelIndex();
		
		if (index < individualItems.Length)
		{
			return individualItems[index].baseCurrencyCost;
		}
		else
		{
			return 0;
		}
		
	}
}
