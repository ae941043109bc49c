// Stand-in for the prime31 Google Play billing plug-in's GoogleIABManager: the static events that carry the store's
// answers, raised by the GoogleIAB stand-in. billingNotSupported, queryInventoryFailed and
// purchaseCompleteAwaitingVerification are never raised here: billing is always supported and nothing is signed.
using System;
using System.Collections.Generic;

public static class GoogleIABManager
{
#pragma warning disable 0067
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent; // (reason)
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent; // (signed data, signature)
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent; // (reason)
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent; // (reason)
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent; // (reason)
#pragma warning restore 0067

	internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void PurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
	internal static void PurchaseFailed(string reason) { if (purchaseFailedEvent != null) purchaseFailedEvent(reason); }
	internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
	}
	internal static void ConsumeSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
	internal static void ConsumeFailed(string reason) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(reason); }
}
