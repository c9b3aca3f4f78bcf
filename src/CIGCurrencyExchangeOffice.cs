/*
 * Sells cash for gold through an ordered list of deals whose progress is one counter, UsedDeals,
 * in Game storage and shared by every deal. On a click, an activated building that isn't upgrading
 * numbers each deal by its array position and passes the array to the popup. A deal's Exchange
 * spends its gold, grants its cash and raises the counter to at least its position plus one.
 */
using System;
using IXBERO.Core;
using IXBERO.Storage;
using IXBEROEngine;
using IXBEROEngine.Tracking;

/// <summary>
/// A building where gold is exchanged for cash. Its deals are shown in order; a deal opens once
/// the one before it has been used.
/// </summary>
public class CIGCurrencyExchangeOffice : CIGBuilding
{
	[Serializable]
	public class ExchangeDeal
	{
		public decimal gold;
		public decimal cash;

		[NonSerialized]
		internal int index;

		public ExchangeDeal(decimal gold, decimal cash)
		{
			this.gold = gold;
			this.cash = cash;
		}

		public Currencies Price
		{
			get { return new Currencies("Gold", gold); }
		}

		public Currencies Reward
		{
			get { return new Currencies("Cash", cash); }
		}

		/// <summary>
		/// True once this deal has been used.
		/// </summary>
		public bool Active
		{
			// With UsedDeals = 2, deals 0 and 1 are Active and deal 2 is not.
			get { return index < UsedDeals; }
		}

		public void Exchange(Action<bool> done)
		{
			CIGGameState gameState = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>();
			gameState.SpendCurrencies(Price, false, (success, spent) =>
			{
				if (success)
				{
					gameState.EarnCurrencies(Reward);
					// Math.Max keeps the counter from going back when an earlier deal is used
					// again: deal 0 used after deal 3 leaves it at 4.
					Data["UsedDeals"] = Math.Max(UsedDeals, index + 1);
					Singleton<Trackers>.Instance.Track(new CurrencyExchanged((long)gold));
				}
				if (done != null)
				{
					done(success);
				}
			});
		}
	}

	public ExchangeDeal[] deals = new ExchangeDeal[0];

	#region Public API
	public override void OnClicked()
	{
		if (!Activated || IsUpgrading)
		{
			base.OnClicked();
			return;
		}
		for (int i = 0; i < deals.Length; i++)
		{
			// index is NonSerialized, so the positions are set again before every display.
			deals[i].index = i;
		}
		SingletonMonobehaviour<PopupManager>.Instance.RequestPopup<CurrencyExchangeOfficePopupState>(popup => ((CurrencyExchangeOfficePopupView)popup.View).DisplayDeals(deals));
	}
	#endregion

	private static System.Collections.Generic.Dictionary<string, object> Data
	{
		get { return Storage.Get(StorageLifecycle.Game).GetDictionary("ExchangeOffice"); }
	}

	private static int UsedDeals
	{
		get { return Data.GetInt("UsedDeals"); }
	}
}
