/*
 * A repeating check, started in Start, compares Timing.time with a deadline that DidShowPromo
 * moves forward. Listeners must call DidShowPromo after showing a popup, or the event fires at
 * every check.
 */
using System;
using IXBERO.Core;
using IXBERO.Scheduling;
using UnityEngine;

namespace IXBERO.Promo
{
	/// <summary>
	/// Every _checkInterval seconds fires ShowPromoPopup, unless a promo was shown less than
	/// _timeBetweenPromos seconds ago (DidShowPromo).
	/// </summary>
	public class SparkSocGamesPopupScheduler : SingletonMonobehaviour<SparkSocGamesPopupScheduler>
	{
		[SerializeField]
		private float _checkInterval = 60f;

		[SerializeField]
		private float _timeBetweenPromos = 1800f;

		/// <summary>
		/// Starts at zero, so the first check, _checkInterval seconds after Start, always fires.
		/// </summary>
		private double _nextPromoTime;

		public event Action ShowPromoPopup;

		private void FireShowPromoPopup()
		{
			if (ShowPromoPopup != null)
			{
				ShowPromoPopup();
			}
		}

		#region Public API

		public void DidShowPromo()
		{
			_nextPromoTime = Timing.time + _timeBetweenPromos;
		}

		#endregion

		private void Start()
		{
			InvokeRepeating("AskForPromo", _checkInterval, _checkInterval);
		}

		private void AskForPromo()
		{
			if (Timing.time >= _nextPromoTime)
			{
				FireShowPromoPopup();
			}
		}
	}
}
