// Stand-in for the Google Play billing plugin (IABAndroid + IABAndroidManager): billing supported, purchases unpaid unless a test sets testPays.
using System;
using System.Collections;
using UnityEngine;

public static class IABAndroid
{
	// Tests only: when true, a purchase succeeds; otherwise it fails as unpaid.
	public static bool testPays;

	public static void init(string publicKey)
	{
		Debug.Log("IABAndroid stand-in: init");
		PluginCallbacks.Later(IABAndroidManager.BillingSupported);
	}

	public static void purchaseProduct(string productId, string developerPayload)
	{
		Debug.Log("IABAndroid stand-in: purchase " + productId + (testPays ? " (paid)" : " (unpaid)"));
		bool pays = testPays;
		PluginCallbacks.Later(() => IABAndroidManager.Purchased(pays, productId, developerPayload));
	}
}

public static class IABAndroidManager
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string, string> purchaseSucceededEvent, purchaseFailedEvent, purchaseCancelledEvent, purchaseRefundedEvent;
	public static event Action transactionsRestoredEvent;
	public static event Action<string> transactionRestoreFailedEvent;
	public static event Action<Hashtable> purchaseSignatureVerifiedEvent;

	internal static void BillingSupported()
	{
		billingSupportedEvent?.Invoke(true);
	}

	internal static void Purchased(bool paid, string productId, string developerPayload)
	{
		if (paid) purchaseSucceededEvent?.Invoke(productId, developerPayload);
		else purchaseFailedEvent?.Invoke(productId, developerPayload);
	}
}
