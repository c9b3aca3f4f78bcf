using System;
using System.Collections.Generic;

namespace IXBEROEngine
{
	public static class Extensions
	{
		#region Public API

		/// <summary>
		/// Every unit from the largest non-zero one down to seconds: "1d 0h 3m 4s", "5m 0s", "0s".
		/// </summary>
		public static string TimeLeftString(this double seconds)
		{
			TimeSpan time = TimeSpan.FromSeconds(Math.Max(0.0, Math.Floor(seconds)));
			List<string> parts = new List<string>();
			if (time.Days > 0)
			{
				parts.Add(time.Days + "d");
			}
			if (parts.Count > 0 || time.Hours > 0)
			{
				parts.Add(time.Hours + "h");
			}
			if (parts.Count > 0 || time.Minutes > 0)
			{
				parts.Add(time.Minutes + "m");
			}
			parts.Add(time.Seconds + "s");
			return string.Join(" ", parts.ToArray());
		}

		#endregion
	}
}
