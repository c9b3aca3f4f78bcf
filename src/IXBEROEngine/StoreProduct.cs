/*
 * Reads typed values out of a product's metadata dictionary by key, giving null for a missing key.
 * CachedProduct is a separate settable slot.
 */
using System.Collections.Generic;

namespace IXBEROEngine
{
	/// <summary>
	/// A store product made from its metadata dictionary (ProductIdentifier,
	/// ProductFormattedPrice, ProductBonus, Currencies, ...).
	/// </summary>
	public class StoreProduct
	{
		private readonly Dictionary<string, object> _metadata;

		public StoreProduct(Dictionary<string, object> metadata)
		{
			_metadata = metadata;
		}

		#region Public API

		public IAPProduct CachedProduct { get; set; }

		public string Identifier
		{
			get { return (string)GetValue("ProductIdentifier"); }
		}

		public string FormattedPrice
		{
			get { return (string)GetValue("ProductFormattedPrice"); }
		}

		public decimal BonusValue
		{
			get
			{
				object bonus = GetValue("ProductBonus");
				// The cast unboxes, so a stored bonus must be a boxed decimal; a double there
				// throws InvalidCastException. A missing bonus gives 0.
				return bonus == null ? 0m : (decimal)bonus;
			}
		}

		public object GetValue(string key)
		{
			object value;
			return _metadata.TryGetValue(key, out value) ? value : null;
		}

		#endregion
	}
}
