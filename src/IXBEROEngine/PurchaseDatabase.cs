using System.Collections.Generic;
using IXBERO.Storage;

namespace IXBEROEngine
{
	/// <summary>
	/// Orders paid but not yet processed (order id to product id), kept in Forever storage.
	/// </summary>
	public static class PurchaseDatabase
	{
		private const string StorageKey = "PurchaseDatabase";

		#region Public API

		public static void AddPurchase(string orderId, string productId)
		{
			UnprocessedPurchases[orderId] = productId;
		}

		public static void RemovePurchase(string orderId)
		{
			UnprocessedPurchases.Remove(orderId);
		}

		#endregion

		private static Dictionary<string, object> UnprocessedPurchases
		{
			get { return Storage.Get(StorageLifecycle.Forever).GetDictionary(StorageKey); }
		}
	}
}
