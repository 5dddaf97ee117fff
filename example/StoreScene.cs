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
		// the real-money store opens over the in-game store (BUY DIAMONDS): nearer the UI camera, its background
		// takes the clicks meant for the screen under it
		Transform real = parent.Find("GUIRealCurrencyStoreScreen");
		real.position += new Vector3(0, 0, -0.5f);
		Build.Element("background", real, 0, 0, -1, 960, 640, typeof(MUIElement));
	}

	// the row templates, for the ResourceReferencer: a button over the whole row, its texts and
	// images (with the mesh renderer that MUIImage gives itself in the editor)
	public static Object[] Assets(Transform templates)
	{
		Transform heading = Row(templates, "ListHeadingEntry", null, "heading");
		Transform count = Row(templates, "PurchasableCountEntry", "Buy", "header", "description", "price", "count");
		Transform upgrade = Row(templates, "UpgradableItemEntry", "Buy", "header", "description", "price");
		Images(upgrade, "money_icon", "upgrade0", "upgrade1", "upgrade2");
		Transform single = Row(templates, "UpgradableSingleItemEntry", "Buy", "header", "description", "price", "purchasedText");
		Images(single, "money_icon", "upgrade0");
		Transform skin = Row(templates, "EquippableEntry", "Buy", "header", "description", "price", "selected");
		Images(skin, "money_icon", "locked");
		Transform free = Row(templates, "FreeCurrencyEntry", "Get", "heading", "description");
		Build.Text(free, "Complete", null, "COMPLETE");
		Transform pack = Row(templates, "RealCurrencyPurchaseEntry", "Buy", "heading", "description");
		return new Object[] { heading, count, upgrade, single, skin, free, pack };
	}

	static Transform Row(Transform templates, string name, string button, params string[] texts)
	{
		Transform row = Build.Obj(name, templates).transform;
		GameObject area = Build.Element(button ?? "row", row, 0, 0, 0, 600, 60);
		if (button != null) {
			Build.Add<MUIButton>(area).replacementKey = "button";
			Build.Add<EntryButtonName>(area).prefix = button;
		}
		foreach (string text in texts) Build.Text(row, text, text);
		return row;
	}

	static void Images(Transform row, params string[] keys)
	{
		foreach (string key in keys) Build.Add<MUIImage>(Build.Obj(key, row, typeof(MeshFilter), typeof(MeshRenderer))).replacementKey = key;
	}
}

// names a store row's button after its entry once the row is filled, so the example can `click Buy Goji`
public class EntryButtonName : MonoBehaviour
{
	public string prefix;

	void Start()
	{
		ManagedEntry entry = GetComponent<MUIButton>().customData as ManagedEntry;
		if (entry != null) name = prefix + " " + entry.displayName;
	}
}
