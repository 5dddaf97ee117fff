using UnityEngine;

// The stores' parts of the boot scene: the two store screens' lists and balance text, and the row templates
// that the store entries instantiate by name (Assets/Json/RemoteSync/store/*.json.txt).
public static class StoreScene
{
	// the store screens' parts the code looks up, added before the screens are turned off
	public static void Screens(Transform parent)
	{
		foreach (string name in new[] { "GUIInGameCurrencyStoreScreen", "GUIRealCurrencyStoreScreen" }) {
			Transform screen = parent.Find(name);
			screen.Find("coinsText").GetComponent<BitmapTextRenderer>().replacementKey = "details";
			MUIList list = Build.Element("StoreList", screen, 0, -40, 0, 640, 480, typeof(MUIList)).GetComponent<MUIList>();
			list.width = 640 * MUISystem.UI_WORLD_SCALE;
			list.height = 480 * MUISystem.UI_WORLD_SCALE;
		}
	}

	// the row templates, for the ResourceReferencer: a button (named for the row's kind) over the whole row, its texts and images
	public static Object[] Assets(Transform templates)
	{
		Transform heading = Row(templates, "ListHeadingEntry", null, "heading");
		Transform count = Row(templates, "PurchasableCountEntry", "BuyItem", "header", "description", "price", "count");
		Transform upgrade = Row(templates, "UpgradableItemEntry", "BuyUpgrade", "header", "description", "price");
		Images(upgrade, "money_icon", "upgrade0", "upgrade1", "upgrade2");
		Transform single = Row(templates, "UpgradableSingleItemEntry", "BuyUpgrade", "header", "description", "price", "purchasedText");
		Images(single, "money_icon", "upgrade0");
		Transform skin = Row(templates, "EquippableEntry", "BuySkin", "header", "description", "price", "selected");
		Images(skin, "money_icon", "locked");
		Transform free = Row(templates, "FreeCurrencyEntry", "GetFree", "heading", "description");
		Build.Text(free, "Complete", null, "COMPLETE");
		Transform pack = Row(templates, "RealCurrencyPurchaseEntry", "BuyPack", "heading", "description");
		return new Object[] { heading, count, upgrade, single, skin, free, pack };
	}

	static Transform Row(Transform templates, string name, string button, params string[] texts)
	{
		Transform row = Build.Obj(name, templates).transform;
		GameObject area = Build.Element(button ?? "row", row, 0, 0, 0, 600, 60);
		if (button != null) Build.Add<MUIButton>(area).replacementKey = "button";
		foreach (string text in texts) Build.Text(row, text, text);
		return row;
	}

	static void Images(Transform row, params string[] keys)
	{
		foreach (string key in keys) Build.Add<MUIImage>(Build.Obj(key, row)).replacementKey = key;
	}
}
