/*
 * Reads whole numbers from a storage dictionary. A missing key or a null value gives defaultValue;
 * any other value goes through Convert, which throws on overflow or on a value it cannot convert.
 */
using System;
using System.Collections.Generic;

namespace IXBERO.Storage
{
	public static class DictionaryExtensions
	{
		#region Public API

		public static int GetInt(this Dictionary<string, object> values, string key, int defaultValue = 0)
		{
			object value;
			return values.TryGetValue(key, out value) && value != null ? Convert.ToInt32(value) : defaultValue;
		}

		public static long GetLong(this Dictionary<string, object> values, string key, long defaultValue = 0L)
		{
			object value;
			return values.TryGetValue(key, out value) && value != null ? Convert.ToInt64(value) : defaultValue;
		}

		#endregion
	}
}
