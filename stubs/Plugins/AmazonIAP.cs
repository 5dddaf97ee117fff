// Stand-in for the Amazon in-app purchasing plugin (AmazonIAP, AmazonIAPManager, AmazonItem, AmazonReceipt): every item available,
// purchases answered unpaid (after the store's purchase sheet would have taken a moment) unless a test's own call sets testPays.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AmazonIAP
{
	// Tests only: when true, a purchase succeeds; otherwise it fails as unpaid.
	public static bool testPays;
	const float storeSheetSeconds = 2.5f;

	public static void initiateItemDataRequest(string[] skus)
	{
		Debug.Log("AmazonIAP stand-in: item data request for " + string.Join(", ", skus));
		var items = new List<AmazonItem>();
		foreach (var sku in skus) items.Add(new AmazonItem { sku = sku });
		PluginCallbacks.Later(() => AmazonIAPManager.ItemDataFinished(items));
	}

	public static void initiatePurchaseRequest(string sku)
	{
		Debug.Log("AmazonIAP stand-in: purchase " + sku + (testPays ? " (paid)" : " (unpaid)"));
		bool pays = testPays;
		PluginCallbacks.Later(() => AmazonIAPManager.Purchased(pays, sku), storeSheetSeconds);
	}
}

public static class AmazonIAPManager
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;

	internal static void ItemDataFinished(List<AmazonItem> available)
	{
		itemDataRequestFinishedEvent?.Invoke(new List<string>(), available);
	}

	internal static void Purchased(bool paid, string sku)
	{
		if (paid) purchaseSuccessfulEvent?.Invoke(new AmazonReceipt { sku = sku });
		else purchaseFailedEvent?.Invoke("not paid: " + sku);
	}
}

public class AmazonItem
{
	public string sku;
}

public class AmazonReceipt
{
	public string sku;

	public override string ToString()
	{
		return "AmazonReceipt " + sku;
	}
}
