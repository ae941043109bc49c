using UnityEngine;
using System.Collections.Generic;

// In the store scene (next to the InAppPurchaseProductList): buys StoreItems through the platform's provider.
public class InAppPurchase : MonoBehaviour {

	public delegate void OnPricesUpdated();
	public delegate void OnPurchaseSuccessfull();
	public delegate void OnPurchaseCancel();

	public static InAppPurchase instance;

	public Dictionary<StoreItem, string> productToPrice = new Dictionary<StoreItem, string>();

	private InAppPurchaseGoogle provider;	// the Android provider; its own InitOnAwake says when to init
	private OnPricesUpdated pricesUpdated;
	private OnPurchaseSuccessfull purchaseSuccessfull;
	private OnPurchaseCancel purchaseCancel;

	void Awake()
	{
		instance = this;
		StoreManager.instance.SetupStoreItems();	// the provider looks its products up there
		provider = gameObject.AddComponent<InAppPurchaseGoogle>();
		if( provider.InitOnAwake() )
		{
			provider.Init();
		}
	}

	public void StartPurchase(StoreItem item, OnPurchaseSuccessfull onSuccess, OnPurchaseCancel onCancel, OnPricesUpdated onPricesUpdated)
	{
		purchaseSuccessfull = onSuccess;
		purchaseCancel = onCancel;
		pricesUpdated = onPricesUpdated;
		provider.StartPurchase(item);
	}

	public void NotifyPriceUpdateDelegates()
	{
		if( pricesUpdated != null ) pricesUpdated();
	}

	public void NotifyPurchaseFailed(string reason, bool showError)
	{
		Debug.Log("InAppPurchase purchase failed: " + reason);
		if( showError )
		{
			provider.ShowErrorDialog("Store", reason, "OK");
		}
		OnPurchaseCancel cancel = purchaseCancel;
		purchaseSuccessfull = null;
		purchaseCancel = null;
		if( cancel != null ) cancel();
	}

	// paid: consume it first when the provider asks to (its consume callback then finalizes)
	public void PurchaseSuccessful(StoreItem item, string signature, string json)
	{
		if( !provider.DoConsumeBeforeAdding(item) )
		{
			FinalizePurchase(item, json, signature);
		}
	}

	public void FinalizePurchase(StoreItem item, string json, string signature)
	{
		Debug.Log("InAppPurchase purchase finalized: " + item.productKey);
		OnPurchaseSuccessfull success = purchaseSuccessfull;
		purchaseSuccessfull = null;
		purchaseCancel = null;
		if( success != null ) success();
	}
}
