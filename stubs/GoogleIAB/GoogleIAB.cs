// Stand-in for the prime31 Google Play billing plug-in's GoogleIAB (Android in-app billing calls). There is no store
// here: billing is supported, an inventory query lists the products asked for (with no known price) and the purchases
// still owned, and a purchase answers unpaid unless a test marked that product paid (TestMarkPaid). The answers come
// through GoogleIABManager's events at once, inside the call (the plug-in sends them on the main thread later).
using System.Collections.Generic;

public static class GoogleIAB
{
	public const string standInPrice = "n/a (stand-in)";
	static readonly List<string> markedPaid = new List<string>();
	static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>(); // bought, not consumed yet

	// Test hook: the next purchaseProduct(sku) succeeds (one mark per purchase).
	public static void TestMarkPaid(string sku) { markedPaid.Add(sku); }

	public static void init(string publicKey) { GoogleIABManager.BillingSupported(); }

	// Nothing here is really signed, so there is nothing to verify.
	public static void setAutoVerifySignatures(bool shouldVerify) {}

	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
			infos.Add(new GoogleSkuInfo { productId = sku, price = standInPrice });
		GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(owned.Values), infos);
	}

	public static void purchaseProduct(string sku)
	{
		if (!markedPaid.Remove(sku))
		{
			GoogleIABManager.PurchaseFailed("stand-in billing: " + sku + " was not paid for");
			return;
		}
		GooglePurchase purchase = new GooglePurchase {
			productId = sku,
			originalJson = "{\"productId\":\"" + sku + "\",\"purchaseState\":0}",
			signature = "stand-in-signature:" + sku
		};
		owned[sku] = purchase;
		GoogleIABManager.PurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase;
		if (owned.TryGetValue(sku, out purchase))
		{
			owned.Remove(sku);
			GoogleIABManager.ConsumeSucceeded(purchase);
		}
		else
			GoogleIABManager.ConsumeFailed("stand-in billing: " + sku + " is not owned");
	}

	public static void consumeProducts(string[] skus)
	{
		foreach (string sku in skus) consumeProduct(sku);
	}

	// No billing service is bound here.
	public static void unbindService() {}
}
