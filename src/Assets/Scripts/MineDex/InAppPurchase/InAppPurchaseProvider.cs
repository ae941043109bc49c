/*
 * Base purchase provider whose defaults allow purchases, consume nothing and do no setup, and
 * which treats a product list request as finished by notifying price listeners at once;
 * store-specific providers override the virtual members.
 */
using UnityEngine;
using System.Collections.Generic;

public class InAppPurchaseProvider : MonoBehaviour {	
	
	protected InAppPurchase.OnPricesUpdated pricesUpdatedDelegate;
	protected InAppPurchase.OnPurchaseSuccessfull purchaseSuccessfullDelegate;
	protected InAppPurchase.OnPurchaseCancel purchaseCanceledDelegate;
	
	protected float purchaseTimeOut = 20f;
	
	protected Dictionary<string, string> productIdToPrice = new Dictionary<string, string>();
	
	public virtual bool InitOnAwake () {
		return true;
	}
	
	public virtual void StartPurchase ( StoreItem storeItem )
	{
	}
	
	public virtual bool DoConsumeBeforeAdding(StoreItem product) {
		return false;
	}
	
	public virtual bool DoConsumeBeforeAdding() {
		
		return false;
	}
	
	public virtual bool CanMakePurchase() 
	{
		return true;
	}
	
	public virtual void ShowErrorDialog( string title, string body, string ok ) {
	}
	
	public virtual void RequestProductList() {
		InAppPurchase.instance.NotifyPriceUpdateDelegates();
	}
	
	public virtual void Init () {
	}
	
	/// <summary>
	/// Not virtual, so a call through this type always gets false, even when the object is a
	/// subclass with its own IsIniting.
	/// </summary>
	public bool IsIniting() {
		return false;
	}
}
