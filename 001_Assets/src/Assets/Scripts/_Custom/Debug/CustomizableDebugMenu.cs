/*
 * Extends the base debug menu with one button that grants 1000 base currency whenever an inventory
 * manager exists.
 */
using UnityEngine;

public class CustomizableDebugMenu : DebugMenu
{
	public override void InitList ()
	{
		base.InitList ();
		
		AddButtonEntry("Add Currency", GiveCurrencyCallback);		
		
	}
	
	void GiveCurrencyCallback(MUIElement element)
	{
		if (InventoryManager.instance != null)
		{
			
			InventoryManager.instance.AddBaseCurrency(1000);
			
		}
	}
}
