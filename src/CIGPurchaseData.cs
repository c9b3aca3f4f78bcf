/// <summary>
/// A store purchase as it is sent for verification.
/// </summary>
public class CIGPurchaseData
{
	public string sku;
	public string orderId;
	public string originalJson;
	public string signature;

	public CIGPurchaseData(string sku, string orderId, string originalJson, string signature)
	{
		this.sku = sku;
		this.orderId = orderId;
		this.originalJson = originalJson;
		this.signature = signature;
	}
}
