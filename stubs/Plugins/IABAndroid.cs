// Stand-in for the Google Play billing plugin (IABAndroid + IABAndroidManager): billing supported, purchases answered unpaid
// (after the store's purchase sheet would have taken a moment) unless a test's own call sets testPays, testCancels or testNoBilling.
using System;
using System.Collections;
using UnityEngine;

public static class IABAndroid
{
	// Tests only: when true, a purchase succeeds; otherwise it fails as unpaid.
	public static bool testPays;
	// Tests only: when true, the player cancels in the store's sheet; testNoBilling: the device reports billing unsupported.
	public static bool testCancels, testNoBilling;
	const float storeSheetSeconds = 2.5f;

	public static void init(string publicKey)
	{
		Debug.Log("IABAndroid stand-in: init");
		bool supported = !testNoBilling;
		PluginCallbacks.Later(() => IABAndroidManager.BillingSupported(supported));
	}

	public static void purchaseProduct(string productId, string developerPayload)
	{
		Debug.Log("IABAndroid stand-in: purchase " + productId + (testPays ? " (paid)" : testCancels ? " (cancelled)" : " (unpaid)"));
		bool pays = testPays, cancels = testCancels;
		PluginCallbacks.Later(() => IABAndroidManager.Purchased(pays, cancels, productId, developerPayload), storeSheetSeconds);
	}
}

public static class IABAndroidManager
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string, string> purchaseSucceededEvent, purchaseFailedEvent, purchaseCancelledEvent, purchaseRefundedEvent;
	public static event Action transactionsRestoredEvent;
	public static event Action<string> transactionRestoreFailedEvent;
	public static event Action<Hashtable> purchaseSignatureVerifiedEvent;

	internal static void BillingSupported(bool supported)
	{
		billingSupportedEvent?.Invoke(supported);
	}

	internal static void Purchased(bool paid, bool cancelled, string productId, string developerPayload)
	{
		if (paid) purchaseSucceededEvent?.Invoke(productId, developerPayload);
		else if (cancelled) purchaseCancelledEvent?.Invoke(productId, developerPayload);
		else purchaseFailedEvent?.Invoke(productId, developerPayload);
	}
}
