/*
 * Checks the in-app purchase flow and the store item rules against GoogleIAB. Every Host log line
 * is collected into lines, so tests assert on what was logged and in which order. The constructor
 * subscribes to the log and Dispose unsubscribes after the base disposal. MenuWithStore loads
 * MainMenu and returns store item 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest {
	const string Sku = "battlebrush_coins";
	readonly List<string> lines = new List<string>();
	readonly Action<string> onLog;

	public StoreTests() { onLog = lines.Add; Host.Logged += onLog; }
	public override void Dispose() { base.Dispose(); Host.Logged -= onLog; }

	/// <summary>
	/// Gives -1 when no line contains part, so &gt;= 0 means the text was logged and comparing
	/// indices checks the order.
	/// </summary>
	int Line(string part) { return lines.FindIndex(l => l.Contains(part)); }

	static StoreItem MenuWithStore() {
		Host.LoadScene("MainMenu");
		Host.Step();
		return StoreManager.instance.GetStoreItem(0);
	}

	[Fact]
	public void IapButtonFirstLoadsProductsThenPurchaseFailsUnpaid() {
		StoreItem coins = MenuWithStore();
		Assert.True(Host.Click("StoreButton"));
		Host.Step();
		Assert.True(Host.Click("IAPButton"));
		Host.Step();
		Assert.True(Line("InAppPurchase purchase failed: Contacting store to refresh product list") >= 0);
		Assert.True(Line("inventory query success") >= 0);
		Assert.Equal(GoogleIAB.standInPrice, InAppPurchase.instance.productToPrice[coins]);
		Assert.True(Line("purchaseProduct") < 0);

		lines.Clear();
		Assert.True(Host.Click("IAPButton"));
		Host.Step();
		Assert.True(Line("purchaseProduct " + Sku) >= 0);
		Assert.True(Line("InAppPurchase purchase failed: stand-in billing: " + Sku + " was not paid for") >= 0);
		Assert.True(Line("finalized") < 0);
	}

	[Fact]
	public void PaidPurchaseConsumesThenFinalizesAndFailuresReachTheCaller() {
		StoreItem coins = MenuWithStore();
		InAppPurchase iap = InAppPurchase.instance;
		int ok = 0, cancel = 0;
		// Before products are loaded, the purchase calls only the cancel callback.
		iap.StartPurchase(coins, () => ok++, () => cancel++, null);
		Assert.Equal((0, 1), (ok, cancel));

		lines.Clear();
		GoogleIAB.TestMarkPaid(Sku);
		try {
			iap.StartPurchase(coins, () => ok++, () => cancel++, null);
		} finally {
			// leave no paid mark or owned purchase in the static billing stand-in
			Host.Reset();
			GoogleIAB.purchaseProduct(Sku);
			GoogleIAB.consumeProduct(Sku);
		}
		Assert.Equal((1, 1), (ok, cancel));
		int paid = Line("google successful:" + Sku), consume = Line("consumeProduct:" + Sku);
		int consumed = Line("consume successful:" + Sku), done = Line("purchase finalized: coins");
		// Once the product is marked paid, the log runs in order: google success, consume request,
		// consume success, then finalized.
		Assert.True(paid >= 0 && paid < consume && consume < consumed && consumed < done, string.Join("\n", lines));

		// After a reload, a purchase with null callbacks completes without throwing, and the next
		// purchase still cancels.
		coins = MenuWithStore();
		InAppPurchase.instance.StartPurchase(coins, null, null, null);
		InAppPurchase.instance.StartPurchase(coins, () => ok++, () => cancel++, null);
		Assert.Equal((1, 2), (ok, cancel));
	}

	/// <summary>
	/// A negative sale leaves the item off sale, though salePrice still stores it.
	/// </summary>
	static StoreItem Item(Transform list, string google, float order, int price, int sale = -1) {
		StoreItem item = new GameObject("Item" + order).AddComponent<StoreItem>();
		item.transform.parent = list;
		item.googleProductId = google;
		item.displayOrder = order;
		item.regularPrice = price;
		item.isOnSale = sale >= 0;
		item.salePrice = sale;
		return item;
	}

	[Fact]
	public void StoreManagerAndStoreItemRules() {
		GameObject store = new GameObject("InAppPurchaseProductList");
		store.tag = "InAppPurchaseProductList";
		StoreItem a = Item(store.transform, "g1", 2f, 100);
		StoreItem b = Item(store.transform, "g1", 1f, 100, 40);
		StoreItem c = Item(store.transform, null, 3f, 20);
		StoreItem d = Item(store.transform, "g2", 2f, 5);
		store.AddComponent<InAppPurchaseProductList>().products = new[] { a, b, c, d };
		StoreManager m = StoreManager.instance;
		m.SetupStoreItems();

		Dictionary<string, StoreItem> products = m.GetProductList();
		// Products are keyed by googleProductId. Of a and b, which share "g1", a is kept, and c,
		// with no id, is left out.
		Assert.Equal(new[] { "g1", "g2" }, products.Keys);
		Assert.Same(a, products["g1"]);
		Assert.Same(d, m.GetAndroidInAppProduct("g2"));
		// An unknown id returns a new item that has no id and is not in the store.
		StoreItem none = m.GetAndroidInAppProduct("missing");
		Assert.DoesNotContain(none, m.GetStoreItems());
		Assert.Null(none.googleProductId);
		Assert.Same(b, m.GetStoreItem(1));

		// The current price is the sale price when an item is on sale. IsBuyable(50) therefore
		// passes for b at 40 and fails for a at 100.
		Assert.Equal((100, "100"), (a.GetCurrentPrice(), a.GetPriceString()));
		Assert.Equal((40, "40"), (b.GetCurrentPrice(), b.GetPriceString()));
		Assert.True(a.IsBuyable());
		Assert.True(a.IsBuyable(150));
		Assert.False(a.IsBuyable(50));
		Assert.True(b.IsBuyable(50));
		Assert.False(b.IsBuyable(30));

		StoreItem[] sorted = { c, a, b };
		// Sorting goes by displayOrder ascending, and equal orders such as a and d compare as 0.
		Array.Sort(sorted);
		Assert.Equal(new[] { b, a, c }, sorted);
		Assert.Equal(0, a.CompareTo(d));
	}
}
