using System;
using System.Collections.Generic;

namespace IXBEROEngine.Tracking
{
	/// <summary>
	/// A verified purchase: a Google event (value = euro price in cents) and an AdWords
	/// conversion worth the product's euro price.
	/// </summary>
	public class IAPTransaction : IGameEvent
	{
		public IAPTransaction(StoreProduct product, string orderId)
		{
			ProductId = product.Identifier;
			OrderId = orderId;
			object euroPrice = product.GetValue("ProductEuroPrice");
			EuroPrice = euroPrice == null ? 0m : (decimal)euroPrice;
		}

		public string ProductId { get; private set; }

		public string OrderId { get; private set; }

		public decimal EuroPrice { get; private set; }

		public ITrackingEvent Convert(ITrackingEvent type)
		{
			if (type is GoogleEvent)
			{
				return new GoogleEvent("Purchases", ProductId, OrderId, (long)Math.Round(EuroPrice * 100m));
			}
			if (type is AdWordsConversion)
			{
				AdWordsConversion conversion = new AdWordsConversion();
				conversion.EuroValue = EuroPrice;
				return conversion;
			}
			return null;
		}

		public List<ITrackingEvent> ConvertToMany(ITrackingEvent type)
		{
			return null;
		}
	}
}
