using System;
using System.Globalization;

namespace IXBEROEngine
{
	/// <summary>
	/// Number and time texts in the culture of the chosen language.
	/// </summary>
	public static class Formatter
	{
		private static CultureInfo _culture = CultureInfo.GetCultureInfo("en-US");

		#region Public API

		/// <summary>
		/// Uses the number format of locale (e.g. "en-US", "nl-NL").
		/// </summary>
		public static void Reset(string locale)
		{
			_culture = CultureInfo.GetCultureInfo(locale);
		}

		/// <summary>
		/// With group separators; decimals null shows up to two decimals only where the amount has
		/// them, otherwise exactly that many.
		/// </summary>
		public static string GameCurrency(decimal value, int? decimals = null)
		{
			if (decimals.HasValue)
			{
				return value.ToString("N" + decimals.Value, _culture);
			}
			return value.ToString("#,0.##", _culture);
		}

		/// <summary>
		/// 0.75 gives "75%".
		/// </summary>
		public static string Percentage(float fraction)
		{
			return string.Format(_culture, "{0:0}%", Math.Round(fraction * 100.0, MidpointRounding.AwayFromZero));
		}

		public static string Integer(int value)
		{
			return value.ToString("N0", _culture);
		}

		/// <summary>
		/// A clock: "4:05", or "1:04:05" from an hour on.
		/// </summary>
		public static string FormatTimeLeft(int seconds)
		{
			TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, seconds));
			if (time.TotalHours >= 1.0)
			{
				return string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
			}
			return string.Format("{0}:{1:00}", time.Minutes, time.Seconds);
		}

		/// <summary>
		/// The two largest units: "2d 5h", "5h 3m", "3m 20s", "20s".
		/// </summary>
		public static string RemainingTimeShort(int seconds)
		{
			TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, seconds));
			if (time.Days > 0)
			{
				return string.Format("{0}d {1}h", time.Days, time.Hours);
			}
			if (time.Hours > 0)
			{
				return string.Format("{0}h {1}m", time.Hours, time.Minutes);
			}
			if (time.Minutes > 0)
			{
				return string.Format("{0}m {1}s", time.Minutes, time.Seconds);
			}
			return string.Format("{0}s", time.Seconds);
		}

		#endregion
	}
}
