using UnityEngine;

namespace IXBERO.Scheduling
{
	public static class Timing
	{
		#region Public API

		/// <summary>
		/// Game time in seconds (the engine's scaled time since start).
		/// </summary>
		public static double time
		{
			get { return Time.time; }
		}

		#endregion
	}
}
