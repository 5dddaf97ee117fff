/*
 * Store row for a real-money product. Refresh fills the icon, localized heading and description,
 * and the row's button hands this entry to PurchaseManager.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RealCurrencyPurchaseEntry: ListEntryData {
	
	public string appleProductIdentifier;
	public string androidProductIdentifier;
	public string amazonProductIdentifier;
	
	public int baseCurrencyAmount;
	public int premiumCurrencyAmount;
	
	/// <summary>
	/// Heading and description are localized string references and are passed to the row as
	/// references, not as text.
	/// </summary>
	[RequireType(typeof(LocalizedStringEntry))][DefaultNameField] public ManagedEntryRef headingEntry;
	[RequireType(typeof(LocalizedStringEntry))] public ManagedEntryRef descriptionEntry;
	[RequireType(typeof(Texture2D))] public AssetManagerRef icon;
	
	public ItemListing[] items;
	
	/// <summary>
	/// Returns the Amazon id when the build's amazonIAP flag is set and the Android id otherwise;
	/// this property never returns the Apple id.
	/// </summary>
	internal string ProductIdentifier {
		get {
			return (MasterObject.build.amazonIAP) ? amazonProductIdentifier : androidProductIdentifier;	
		}	
	}
	
	
	
	
	
	protected override Transform CreateIfValid() {
		return (Transform)(UnityEngine.Object.Instantiate(AssetManager.instance.GetAsset<Transform>("RealCurrencyPurchaseEntry")));
	}
	
	
	public override void Refresh(Transform t) {
		
	    Dictionary<string, object> replacementTable = new Dictionary<string, object>();
	    replacementTable["icon"] = icon;
	    replacementTable["heading"] = headingEntry;
		replacementTable["description"] = descriptionEntry;
		
	    replacementTable["button"] = new MUIButton.ButtonReplacementData(PurchaseClickCallback, this);
	    
	    Util.DoReplacements(t, replacementTable);
		
	}
	
	/// <summary>
	/// The method is static, so the entry comes from customData; the as cast yields null for any
	/// other type.
	/// </summary>
	public static void PurchaseClickCallback(MUIElement element) 
	{
		PurchaseManager.Purchase(element.customData as RealCurrencyPurchaseEntry);
	}
	
}
