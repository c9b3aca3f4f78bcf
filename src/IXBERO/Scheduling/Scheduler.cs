using System.Collections;
using IXBERO.Core;
using UnityEngine;

namespace IXBERO.Scheduling
{
	/// <summary>
	/// Runs routines that, besides what coroutines yield, may yield a double: the routine then
	/// waits until Timing.time reaches it.
	/// </summary>
	public class Scheduler : SingletonMonobehaviour<Scheduler>
	{
		#region Public API

		public Coroutine StartRoutine(IEnumerator routine)
		{
			return StartCoroutine(Run(routine));
		}

		#endregion

		private IEnumerator Run(IEnumerator routine)
		{
			while (routine.MoveNext())
			{
				if (routine.Current is double)
				{
					double until = (double)routine.Current;
					while (Timing.time < until)
					{
						yield return null;
					}
				}
				else
				{
					yield return routine.Current;
				}
			}
		}
	}
}
