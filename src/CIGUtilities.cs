/*
 * Static helpers that test, format and strip entries of a Currencies value, pick a singular or
 * plural localization key, fit a sprite rectangle into bounds, and order buildings. The methods
 * keep no shared state, so they can be called in any order.
 */
using System;
using UnityEngine;
using IXBEROEngine;

public static class CIGUtilities
{
    public static bool HasGold(this Currencies currency)
    {
		return currency.ContainsApproximate("Gold");
	}

    public static bool HasCash(this Currencies currency)
    {
		return currency.ContainsApproximate("Cash");
	}

	/// <summary>
	/// The key gets the suffix "$1" for singular amounts and "$n" otherwise. For example, 1 gives
	/// baseKey + "$1" and 3 gives baseKey + "$n".
	/// </summary>
	public static string QuantityKey(float quantity, string baseKey)
	{
		if (IsSingular(quantity))
		{
			return baseKey + "$1";
		}
		return baseKey + "$n";
	}

	public static bool IsSingular(float value)
	{
		// Zero, one and any value strictly between them count as singular. Negative values and
		// values above one count as plural, so 0.5 is singular and -1 is plural.
		return Mathf.Approximately(value, 0f) || Mathf.Approximately(value, 1f) || value > 0f && value < 1f;
	}

	public static bool IsSingular(int value)
	{
		return IsSingular((float)value);
	}

	public static bool IsPlural(float value)
	{
		return !IsSingular(value);
	}

	public static bool IsPlural(int value)
	{
		return !IsSingular(value);
	}

	public static string LocalizedString(this Currencies rawCurrencies)
	{
		// Rounding happens first, so an amount that rounds away is not listed.
		Currencies currencies = rawCurrencies.Round();
		string text = string.Empty;
		// Entries are appended in the order cash, gold, XP, with ", " between them. Gold is
		// labelled with the "diamonds" text.
		if (currencies.ContainsApproximate("Cash"))
		{
			text += string.Format("{0}{1} {2}", (text.Length <= 0) ? string.Empty : ", ", Formatter.GameCurrency(currencies.GetValue("Cash"), null), Localization.Get("cash"));
		}
		if (currencies.ContainsApproximate("Gold"))
		{
			text += string.Format("{0}{1} {2}", (text.Length <= 0) ? string.Empty : ", ", Formatter.GameCurrency(currencies.GetValue("Gold"), null), Localization.Get("diamonds"));
		}
		if (currencies.ContainsApproximate("XP"))
		{
			text += string.Format("{0}{1} {2}", (text.Length <= 0) ? string.Empty : ", ", Formatter.GameCurrency(currencies.GetValue("XP"), null), Localization.Get("experience"));
		}
		// When none of the three entries is present, the result is "0" rather than an empty
		// string.
		return (text.Length <= 0) ? "0" : text;
	}

	public static Currencies WithoutXPCurrency(this Currencies currencies)
	{
		Currencies other = new Currencies(currencies);
		// A copy is taken first so the caller's value is left unchanged, and then only the XP
		// amount is subtracted from it.
		other -= new Currencies("XP", currencies.GetValue("XP"));
		return other;
	}

	public static Rect ScaleSprite(Rect bounds, Sprite sprite)
	{
		return KeepRectInsideBoundsWhileKeepingAspectRatio(bounds, sprite.rect);
	}

	public static Rect KeepRectInsideBoundsWhileKeepingAspectRatio(Rect bounds, Rect r)
	{
		float width = r.width;
		float height = r.height;
		float scale;
		float widthRatio = bounds.width / width;
		float heightRatio = bounds.height / height;
		// The smaller ratio wins, so both sides fit. For example, bounds of 100x50 and r of
		// 200x200 give ratios of 0.5 and 0.25, which yields a 50x50 rect at the bounds origin.
		if (heightRatio < widthRatio)
		{
			scale = heightRatio;
		}
		else
		{
			scale = widthRatio;
		}
		return new Rect(bounds.x, bounds.y, width * scale, height * scale);
	}

	public static int SortByUnlockASC(CIGBuilding a, CIGBuilding b)
	{
		if (a.unlockLevel > b.unlockLevel)
		{
			return 1;
		}
		if (a.unlockLevel < b.unlockLevel)
		{
			return -1;
		}
		// Buildings with the same unlock level are ordered by floored gold price, highest first,
		// and then by name.
		int goldA = Mathf.FloorToInt((float)a.PurchasePrice.GetValue("Gold"));
		int goldB = Mathf.FloorToInt((float)b.PurchasePrice.GetValue("Gold"));
		if (goldA < goldB)
		{
			return 1;
		}
		if (goldA > goldB)
		{
			return -1;
		}
		return a.name.CompareTo(b.name);
	}
}
