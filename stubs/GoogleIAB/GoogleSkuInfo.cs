// Stand-in for the prime31 Google Play billing plug-in's GoogleSkuInfo: one product's store listing.
public class GoogleSkuInfo
{
	public string productId;
	public string price; // the store's price text
}
