/*
 * Holds the StoreItem array that StoreManager.SetupStoreItems reads from the tagged scene object.
 */
using UnityEngine;

public class InAppPurchaseProductList : MonoBehaviour {
	
	public StoreItem[] products;
}
