/*
 * Abstract base for entries bought with in-game currency. It supplies a shared can't-afford dialog
 * whose buy button opens the real-currency store screen.
 */
using UnityEngine;

[System.Serializable]
public abstract class InGamePurchasableData : ListEntryData
{	
	
	public static void PurchaseFailure()
	{
		DialogManager.instance.DoTwoButtonDialog("You need more Diamonds to buy this item. Would you like to buy more Diamonds now?", "CANNOT AFFORD", BuyCoinsCallback, "BUY DIAMONDS", null, "CANCEL");
	}
	
	public static void BuyCoinsCallback(MUIElement element) 
	{
	    Util.SetActive(GUIRealCurrencyStoreScreen.instance.gameObject, true);		
	}
	
}
