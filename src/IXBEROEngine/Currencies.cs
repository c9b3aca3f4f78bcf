/*
 * Keeps one decimal per currency name in a private dictionary, written only through Set, which
 * drops exact zeros. Every operator and helper builds a new instance, so no method changes an
 * existing amount. A null operand of + or - counts as empty. Storage writes and rebuilds these
 * amounts by enumerating them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace IXBEROEngine
{
	/// <summary>
	/// Named decimal amounts (Cash, Gold, XP, ...). Amounts of zero are not kept, so Contains
	/// means "has a non-zero amount". Operators return new instances.
	/// </summary>
	public class Currencies : IEnumerable<KeyValuePair<string, decimal>>
	{
		/// <summary>
		/// Only ContainsApproximate uses this. Amounts like 0.001 are kept by Set, but that check
		/// counts them as zero.
		/// </summary>
		private const decimal Epsilon = 0.01m;

		private readonly Dictionary<string, decimal> _values = new Dictionary<string, decimal>();

		public Currencies()
		{
		}

		public Currencies(string name, decimal amount)
		{
			Set(name, amount);
		}

		public Currencies(Currencies other)
		{
			// A null source gives an empty instance; this is how + and - treat a null left side.
			if (other != null)
			{
				foreach (KeyValuePair<string, decimal> pair in other._values)
				{
					_values[pair.Key] = pair.Value;
				}
			}
		}

		#region Public API

		public static Currencies Zero
		{
			// A new instance on each read, so callers never share one.
			get { return new Currencies(); }
		}

		public decimal GetValue(string name)
		{
			decimal value;
			return _values.TryGetValue(name, out value) ? value : 0m;
		}

		public bool Contains(string name)
		{
			return _values.ContainsKey(name);
		}

		/// <summary>
		/// True when the amount is not within a hundredth of zero.
		/// </summary>
		public bool ContainsApproximate(string name)
		{
			return Math.Abs(GetValue(name)) >= Epsilon;
		}

		public bool ContainsPositive(string name)
		{
			return GetValue(name) > 0m;
		}

		/// <summary>
		/// What this balance lacks to pay price: for each currency of the price, the part above
		/// this amount.
		/// </summary>
		public Currencies MissingCurrencies(Currencies price)
		{
			Currencies missing = new Currencies();
			foreach (KeyValuePair<string, decimal> pair in price._values)
			{
				// Balance Cash 100 against price Cash 150 and Gold 2 gives Cash 50 and Gold 2.
				// Currencies missing from the price are ignored, and any surplus is dropped.
				decimal lacking = pair.Value - GetValue(pair.Key);
				if (lacking > 0m)
				{
					missing.Set(pair.Key, lacking);
				}
			}
			return missing;
		}

		public Currencies Round()
		{
			Currencies rounded = new Currencies();
			foreach (KeyValuePair<string, decimal> pair in _values)
			{
				// Half amounts go away from zero: 2.5 becomes 3 and -2.5 becomes -3. Amounts that
				// round to 0, like 0.4, disappear.
				rounded.Set(pair.Key, Math.Round(pair.Value, MidpointRounding.AwayFromZero));
			}
			return rounded;
		}

		public static Currencies operator +(Currencies a, Currencies b)
		{
			// Going through Set means a sum that cancels out, such as 5 plus -5, leaves no entry.
			Currencies sum = new Currencies(a);
			if (b != null)
			{
				foreach (KeyValuePair<string, decimal> pair in b._values)
				{
					sum.Set(pair.Key, sum.GetValue(pair.Key) + pair.Value);
				}
			}
			return sum;
		}

		public static Currencies operator -(Currencies a, Currencies b)
		{
			Currencies difference = new Currencies(a);
			if (b != null)
			{
				foreach (KeyValuePair<string, decimal> pair in b._values)
				{
					// Results may be negative; nothing stops an amount below zero.
					difference.Set(pair.Key, difference.GetValue(pair.Key) - pair.Value);
				}
			}
			return difference;
		}

		public static Currencies operator *(Currencies a, decimal factor)
		{
			Currencies product = new Currencies();
			// A factor of 0 yields an empty instance, because Set drops every zero product.
			foreach (KeyValuePair<string, decimal> pair in a._values)
			{
				product.Set(pair.Key, pair.Value * factor);
			}
			return product;
		}

		public static Currencies operator *(decimal factor, Currencies a)
		{
			return a * factor;
		}

		public IEnumerator<KeyValuePair<string, decimal>> GetEnumerator()
		{
			return _values.GetEnumerator();
		}

		public override string ToString()
		{
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, decimal> pair in _values)
			{
				parts.Add(pair.Key + ": " + pair.Value.ToString(CultureInfo.InvariantCulture));
			}
			// Uses the invariant culture, so the decimal point is always a dot, as in "Cash: 10.5,
			// Gold: 2". An empty instance gives "0".
			return parts.Count == 0 ? "0" : string.Join(", ", parts.ToArray());
		}

		#endregion

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private void Set(string name, decimal amount)
		{
			// Only an exact zero is removed, so Contains is true for any non-zero amount, however
			// small.
			if (amount == 0m)
			{
				_values.Remove(name);
			}
			else
			{
				_values[name] = amount;
			}
		}
	}
}
