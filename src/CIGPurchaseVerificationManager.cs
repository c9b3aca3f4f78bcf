/*
 * Wraps a purchase's fields, checks them with PurchaseVerification.Verify, and raises
 * purchaseVerifiedEvent with the purchase and the result. A failed check is logged as a warning
 * and is still reported through the event.
 */
using UnityEngine;
using IXBERO.Core;

/// <summary>
/// Has each purchase verified by the verification server and reports the answer.
/// </summary>
public class CIGPurchaseVerificationManager : SingletonMonobehaviour<CIGPurchaseVerificationManager>
{
	public delegate void PurchaseVerifiedHandler(CIGPurchaseData purchase, bool success);
	public event PurchaseVerifiedHandler purchaseVerifiedEvent;

	#region Public API

	public void AddPurchase(string sku, string orderId, string originalJson, string signature)
	{
		CIGPurchaseData purchase = new CIGPurchaseData(sku, orderId, originalJson, signature);
		// Verify returns its answer directly, so the event fires before AddPurchase returns.
		bool verified = PurchaseVerification.Verify(sku, orderId, originalJson, signature);
		if (!verified)
		{
			Debug.LogWarningFormat("Purchase {0} ({1}) was not verified.", orderId, sku);
		}
		FirePurchaseVerified(purchase, verified);
	}

	#endregion

	private void FirePurchaseVerified(CIGPurchaseData purchase, bool success)
	{
		if (purchaseVerifiedEvent != null)
		{
			purchaseVerifiedEvent(purchase, success);
		}
	}
}
