/*
 * Typed readers for StoreProduct metadata. Currencies fall back to Currencies.Zero and the sale
 * flag to false when the stored value is null.
 */
using IXBEROEngine;

public static class CIGStoreProductExtensions
{
	public static Currencies GetCurrencies(this StoreProduct product)
	{
		Currencies currencies = (Currencies)product.GetValue(CIGStore.CurrenciesKey);
		
		if (object.ReferenceEquals(currencies, null))
		{
			currencies = Currencies.Zero;
		}

		return currencies;
	}

	public static bool IsSale(this StoreProduct product)
	{
		object value = product.GetValue(CIGStore.SaleKey);
		if (value == null)
		{
			return false;
		}

		return (bool)value;
	}
}
