/*
 * Connects the shared purchase flow to Google Play billing through the GoogleIAB plugin, turning
 * its asynchronous events into calls on InAppPurchase.instance. Init starts the plugin. When
 * billing is supported, the catalog's Google ids are queried, and a successful query stores prices
 * and marks the provider ready. Purchases go out one at a time and come back through
 * PurchaseSuccessful, while consumption comes back through FinalizePurchase. All handlers share
 * the boolean flags, and failures reset the init flags so a later StartPurchase can start setup
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InAppPurchaseGoogle : InAppPurchaseProvider {
	
	private bool googleIniting = false;
	private bool googleInited = false;
	/// <summary>
	/// Busy flag, set before each GoogleIAB request whose answer arrives as an event and cleared by
	/// the handlers of those events; while it is set, StartPurchase refuses to buy and InitGoogle
	/// will not start.
	/// </summary>
	private bool asyncCallInProgress = false;
	protected bool productsLoaded = false;
	protected bool sdkOnline = false;
	protected bool isSandboxed = false;
	
	/// <summary>
	/// Keeps billingSupportedEvent from issuing a second inventory query while one is still
	/// outstanding; either query result clears it.
	/// </summary>
	private bool queryingInventory = false;
	
	public InAppPurchaseGoogle() {}
	
	/// <summary>
	/// Declared with new, so it hides the base method: it returns false only when called through an
	/// InAppPurchaseGoogle reference, while a call through an InAppPurchaseProvider reference gets
	/// the base value true.
	/// </summary>
	new public virtual bool InitOnAwake () {
		return false;
	}
	
	public override void Init() {
		InitGoogle();
	}
	
	public bool IsIniting() {
		return this.googleIniting;
	}
	
	/// <summary>
	/// Rejects the request with a visible message and calls InitGoogle again while prices have not
	/// loaded (InitGoogle's own guard skips this if setup is already running); once they have
	/// loaded, only one request may be pending at a time.
	/// </summary>
	public override void StartPurchase (StoreItem product) {
		
		if ( !this.productsLoaded ) {
			InAppPurchase.instance.NotifyPurchaseFailed("Contacting store to refresh product list, try again in a few seconds.", true);
			InitGoogle();
			return;
		}
		
		if ( this.asyncCallInProgress ) {
			InAppPurchase.instance.NotifyPurchaseFailed("Waiting for store refresh to finish, try again in a few seconds.", true);
			return;
		}
		
		Debug.Log("InAppPurchaseGoogle StartPurchase - purchaseProduct " + product.googleProductId);
		
		this.asyncCallInProgress = true;
		
		GoogleIAB.purchaseProduct( product.googleProductId );
		
	}
	
	/// <summary>
	/// Starts consumption and returns true; the result arrives in googleConsumeSuccessful, which
	/// calls FinalizePurchase, or in googleConsumeFailed.
	/// </summary>
	public override bool DoConsumeBeforeAdding(StoreItem product) {
		asyncCallInProgress = true;
		Debug.Log("InAppPurchaseGoogle call consumeProduct:" + product.googleProductId);
		GoogleIAB.consumeProduct( product.googleProductId );
		return true;
	}
	
	public override bool CanMakePurchase()
	{
		return googleInited && productsLoaded;
	}
	
	void googleVerifiedEvent (string signedData, string signature ) {
		asyncCallInProgress = false;
		
		Debug.Log("InAppPurchaseGoogle google verified:" + signedData);
	}
	
	/// <summary>
	/// Linear search over all store items; the first item with this Google id wins, and null is
	/// returned when none matches.
	/// </summary>
	private StoreItem ForGoogleId( string googleId ) {
		
		foreach( StoreItem item in StoreManager.instance.GetStoreItems()) {
			if ( item.googleProductId == googleId ) {
				return item;
			}
		}
		
		Debug.LogError("InAppPurchaseGoogle OH NO, GOOGLE ID " + googleId + " DOESN'T HAVE MATCHING STORE ITEM!");
		return null;
	}
	
	
	
	void googlePurchaseSuccessful( GooglePurchase googlePurchase ) {
		asyncCallInProgress = false;
		
		Debug.Log("InAppPurchaseGoogle google successful:" + googlePurchase.productId );
		
		InAppPurchase.instance.PurchaseSuccessful( ForGoogleId(googlePurchase.productId), googlePurchase.signature, googlePurchase.originalJson );
	}
	
	void googleConsumeSuccessful( GooglePurchase googlePurchase ) {
		asyncCallInProgress = false;
		
		Debug.Log("InAppPurchaseGoogle google consume successful:" + googlePurchase.productId );
		
		StoreItem item = StoreManager.instance.GetAndroidInAppProduct( googlePurchase.productId );
		if ( item != null ) {
			InAppPurchase.instance.FinalizePurchase( ForGoogleId(googlePurchase.productId), googlePurchase.originalJson, googlePurchase.signature );
		} else {
			Debug.LogError("InAppPurchaseGoogle COULD NOT FIND ITEM - " + googlePurchase.productId);
		}
	}
	
	void googleConsumeFailed ( string reason ) {
		asyncCallInProgress = false;
		Debug.Log("InAppPurchaseGoogle google consume failed: " + reason );
	}
	
	void billingSupportedEvent() {
		Debug.Log("InAppPurchaseGoogle google billing supported, starting inventory query");
		this.sdkOnline = true;
		
		Dictionary<string, StoreItem> products = StoreManager.instance.GetProductList();
		List<string> skus = new List<string>();
		foreach(StoreItem item in products.Values) {
			// Null is checked before Length, and ids of zero or one character such as "" or "x"
			// are left out of the query.
			if ( item.googleProductId != null && item.googleProductId.Length > 1) {
				skus.Add(item.googleProductId);
			}
		}
		
		if ( !this.queryingInventory ) {
			this.queryingInventory = true;
			GoogleIAB.queryInventory(skus.ToArray());
		}
	}
	
	/// <summary>
	/// Resets both init flags so that the next InitGoogle call passes its guard and tries again.
	/// </summary>
	void billingNotSupportedEvent(string reason) {
		asyncCallInProgress = false;
		googleInited = false;
		googleIniting = false;
		Debug.LogError("InAppPurchaseGoogle GOOGLE BILLING NOT SUPPORTED - " + reason);
		this.sdkOnline = false;
	}
	
	/// <summary>
	/// Coroutine for bulk consumption, started with StartCoroutine; the consume result handlers
	/// clear the busy flag it sets.
	/// </summary>
	IEnumerator ConsumeItems( List<StoreItem> items ) {
		List<string> skus = new List<string>();
		foreach( StoreItem item in items) {
			skus.Add(item.googleProductId);
		}
		asyncCallInProgress = true;
		Debug.Log("InAppPurchaseGoogle ConsumeItems bulk consume " + string.Join(",",skus.ToArray()) );
		GoogleIAB.consumeProducts(skus.ToArray());
		yield return new WaitForSeconds(0.2f);
	}
	
	void googleQueryInventoryFailed( string reason ) {
		this.queryingInventory = false;
		asyncCallInProgress = false;
		googleInited = false;
		googleIniting = false;
		Debug.Log("InAppPurchaseGoogle google query inventory failed: " + reason);
		asyncCallInProgress = false;
	
	}
	
	/// <summary>
	/// Clears the busy flags and records a price for each returned SKU's store item unless one is
	/// already stored, then marks the provider ready so CanMakePurchase and StartPurchase accept
	/// purchases.
	/// </summary>
	void googleQueryInventorySuccess( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus ) {		
		this.queryingInventory = false;
		asyncCallInProgress = false;
		Debug.Log("InAppPurchaseGoogle google inventory query success");
		
		List<StoreItem> itemsToConsume = new List<StoreItem>();
		if ( purchases.Count > 0 ) {
			foreach(GooglePurchase purchase in purchases) {
				StoreItem item = StoreManager.instance.GetAndroidInAppProduct( purchase.productId );
			}
		
			//consume
			if ( itemsToConsume.Count > 0 ) {
				StartCoroutine(ConsumeItems(itemsToConsume));
			}
		}
		
		if ( skus.Count > 0 ) {
			foreach( GoogleSkuInfo sku in skus) {
				
				StoreItem item = ForGoogleId(sku.productId);
				// Only the first price stored for an item is kept: if a later query returns 1.99
				// for an item already priced at 0.99, the 0.99 stays.
				if(!InAppPurchase.instance.productToPrice.ContainsKey(item)) {
					InAppPurchase.instance.productToPrice.Add(item, sku.price );
				}
				
			}
		}
		
		googleInited = true;
		googleIniting = false;
		productsLoaded = true;
	
	}
	
	/// <summary>
	/// The match is case-sensitive, so "User canceled" suppresses the error message and "Cancelled"
	/// does not.
	/// </summary>
	void purchaseFailedEvent( string reason ) {
		
		asyncCallInProgress = false;
		Debug.Log( "InAppPurchaseGoogle purchaseFailedEvent: " + reason );
		
		//on a cancel, don't show the store error message
		if ( reason.Contains("cancel") ) {
			InAppPurchase.instance.NotifyPurchaseFailed(reason, false);
		} else {
			InAppPurchase.instance.NotifyPurchaseFailed(reason, true);
		}
	}
	
	#region Google Billing Event Listeners
	/// <summary>
	/// Handlers are attached while enabled and detached in OnDisable; without the matching
	/// removals, re-enabling would attach each handler again and every event would run it twice.
	/// </summary>
	void OnEnable() {
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += googleVerifiedEvent;
        GoogleIABManager.purchaseSucceededEvent += googlePurchaseSuccessful;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.queryInventorySucceededEvent += googleQueryInventorySuccess;
        GoogleIABManager.queryInventoryFailedEvent += googleQueryInventoryFailed;
		GoogleIABManager.consumePurchaseSucceededEvent += googleConsumeSuccessful;
		GoogleIABManager.consumePurchaseFailedEvent += googleConsumeFailed;
	}
	
	void OnDisable() {
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= googleVerifiedEvent;
        GoogleIABManager.purchaseSucceededEvent -= googlePurchaseSuccessful;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= googleQueryInventorySuccess;
        GoogleIABManager.queryInventoryFailedEvent -= googleQueryInventoryFailed;
		GoogleIABManager.consumePurchaseSucceededEvent -= googleConsumeSuccessful;
		GoogleIABManager.consumePurchaseFailedEvent -= googleConsumeFailed;
	}
	#endregion
		
	/// <summary>
	/// Runs only when no setup is in progress, none has finished and no request is pending;
	/// otherwise it only logs.
	/// </summary>
	private void InitGoogle() {
		
		if ( !googleIniting && !googleInited && !asyncCallInProgress ) {
			Debug.Log("InAppPurchaseGoogle InitGoogle - do it!");
			googleIniting = true;
			asyncCallInProgress = true;
			GoogleIAB.init(GameConstants.googlePublicKey);
			GoogleIAB.setAutoVerifySignatures(true);
		} else {
			Debug.Log("InAppPurchaseGoogle InitGoogle - already initing?!");
		}
		
	}
	
	void OnApplicationQuit() {
		GoogleIAB.unbindService();
	}
	
	void OnDestroy() {
		GoogleIAB.unbindService();
	}
}
