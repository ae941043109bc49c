/*
 * Lazily created single store catalog. storeItems stays null until SetupStoreItems copies the
 * array from the InAppPurchaseProductList on the object tagged "InAppPurchaseProductList", and the
 * lookups loop over that array, so they throw if called before it. If the tagged object or its
 * component is missing, storeItems keeps its previous value.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreManager {

	private StoreManager() {}

	public StoreItem[] storeItems;
	private static StoreManager Instance;

	public static StoreManager instance {
		get {
			if (Instance == null) {
				Instance = new StoreManager();
			}
			return Instance;
		}
	}
	
	public StoreItem[] GetStoreItems() {
		return storeItems;
	}
	
	public StoreItem GetStoreItem(int item) {
		return storeItems[item];
	}
	
	public void SetupStoreItems(){
		GameObject gameController = GameObject.FindGameObjectWithTag("InAppPurchaseProductList");
		if(gameController) {
			InAppPurchaseProductList list = gameController.GetComponent<InAppPurchaseProductList>();
			if(list) {
				this.storeItems = list.products;
			}
		}
	}
	
	/// <summary>
	/// Falls back to a new StoreItem when no Google id matches, so it never returns null.
	/// </summary>
	public StoreItem GetAndroidInAppProduct(string productID) {
		StoreItem returnValue = new StoreItem();
		foreach (StoreItem item in storeItems) {
			if (item.googleProductId == productID) {
				returnValue = item;
				break;
			}
		}
		return returnValue;
	}
	
	/// <summary>
	/// Items with a null Google id are skipped, and for a duplicated id the first item keeps the
	/// key.
	/// </summary>
	public Dictionary<string, StoreItem> GetProductList() {
		Dictionary<string, StoreItem> dict = new Dictionary<string, StoreItem>();
		foreach (StoreItem item in storeItems) {
			if (item.googleProductId != null && !dict.ContainsKey(item.googleProductId)) {
				dict.Add(item.googleProductId, item);
			}
		}
		return dict;
	}
}
