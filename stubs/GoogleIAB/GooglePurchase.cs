// Stand-in for the prime31 Google Play billing plug-in's GooglePurchase: one purchase as the store reports it.
public class GooglePurchase
{
	public string productId;
	public string originalJson; // the purchase data as the store's JSON
	public string signature;
}
