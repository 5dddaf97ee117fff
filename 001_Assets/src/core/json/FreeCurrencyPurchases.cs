/*
 * List entries for earning free currency through social or store actions. Refresh fills the icon,
 * heading, description and button in the "FreeCurrencyEntry" prefab, then shows its "Complete"
 * child when the saved flag for the entry's type is set. The static click callback recovers the
 * entry from the element's customData and stops when it is null or already complete.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

/**
 *  Data
 */
[Serializable]
public class FreeCurrencyPurchaseEntry : ListEntryData { 

	public int baseCurrencyAmount;
	[DefaultNameField]
	public string heading;
	public string description;
	public FreeCurrencyType freeCurrencyType;
	[RequireType(typeof(MUITextureAsset))]
	public AssetManagerRef icon;
	
	// Overrides
	
	protected override Transform CreateIfValid()
	{
		return (Transform)GameObject.Instantiate(AssetManager.instance.GetAsset<Transform>("FreeCurrencyEntry"));
	}
	
	public override void Refresh(Transform t) 
	{
		Dictionary<string, object> replacements = new Dictionary<string, object>();
		replacements["icon"] = icon;
		replacements["heading"] = heading;
		replacements["description"] = description;
		replacements["button"] = new MUIButton.ButtonReplacementData(PurchaseClickCallback, this);
		Util.DoReplacements(t, replacements);
		
		Transform complete_graphic = t.FindChild("Complete");
		Util.SetActive(complete_graphic.gameObject, IsComplete());
	}
	
	/// <summary>
	/// Each known type reads its own saved flag, which is cast to bool; any other type is never
	/// complete.
	/// </summary>
	private bool IsComplete()
	{
		switch(freeCurrencyType)
		{
		case FreeCurrencyType.Facebook_Share:
			return (bool)SaveDataInterface.Get("HasSharedApp");
		case FreeCurrencyType.Facebook_Like:
			return (bool)SaveDataInterface.Get("HasLikedApp");
		case FreeCurrencyType.Twitter_Tweet:
			return (bool)SaveDataInterface.Get("HasTweetedApp");
		case FreeCurrencyType.AppStore_Review:
			return (bool)SaveDataInterface.Get("HasReviewedApp");
		default:
			return false;
		}
	}
	
	#region ANIMATION CALLBACKS
	/// <summary>
	/// A static method, so the entry comes from customData, which the button replacement data in
	/// Refresh carries as this entry.
	/// </summary>
	public static void PurchaseClickCallback(MUIElement element)
	{	
		
		FreeCurrencyPurchaseEntry entry = (FreeCurrencyPurchaseEntry)element.customData;
		if(entry == null) {
			return;
		}
		
		if(entry.IsComplete()) {
			return;
		}
		
		switch(entry.freeCurrencyType)
		{
		case FreeCurrencyType.Facebook_Share:
			break;
		case FreeCurrencyType.Facebook_Like:
			break;
		case FreeCurrencyType.Twitter_Tweet:
			break;
		case FreeCurrencyType.AppStore_Review:
			break;
		}
	}
	#endregion
}

[Serializable]
public class FreeCurrencyPurchaseData {
	public FreeCurrencyPurchaseEntry[] entries;	
}
