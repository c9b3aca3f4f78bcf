/*
 * A float range that Unity serializes through its two private fields. GetRandomValue draws from
 * it, and MinMaxRangeAttribute only carries limits for inspector code to read.
 */
using System;
using UnityEngine;

namespace IXBEROEngine
{
	/// <summary>
	/// A range of floats set in the inspector; MinMaxRangeAttribute gives its limits.
	/// </summary>
	[Serializable]
	public class MinMaxRange
	{
		[SerializeField]
		private float _min;

		[SerializeField]
		private float _max;

		public MinMaxRange(float min, float max)
		{
			_min = min;
			_max = max;
		}

		#region Public API

		public float GetRandomValue()
		{
			// The float overload of Random.Range includes both ends, so equal bounds return that
			// value.
			return UnityEngine.Random.Range(_min, _max);
		}

		#endregion
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class MinMaxRangeAttribute : Attribute
	{
		public MinMaxRangeAttribute(float minLimit, float maxLimit)
		{
			MinLimit = minLimit;
			MaxLimit = maxLimit;
		}

		public float MinLimit { get; private set; }

		public float MaxLimit { get; private set; }
	}
}
