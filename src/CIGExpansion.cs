using System;
using UnityEngine;
using IXBERO.Core;
using IXBEROEngine;

/// <summary>
/// The sign for more land. A tap offers the next expansion for cash or gold; each one bought makes
/// the next cost FactorForExpansionCostsCash times more. The sign goes when the island is full.
/// </summary>
public class CIGExpansion : MonoBehaviour
{
	public decimal baseCashPrice = 20000;

	private CityIsland _island;

	#region Public API
	public Currencies Price
	{
		get
		{
			CIGVariables variables = SingletonMonobehaviour<CIGVariables>.Instance;
			decimal cash = baseCashPrice;
			for (int i = 0; i < _island.Expansions; i++)
			{
				cash *= variables.FactorForExpansionCostsCash;
			}
			cash = Math.Ceiling(cash);
			return new Currencies("Cash", cash) + new Currencies("Gold", variables.TranslateCashToGold(cash));
		}
	}

	/// <summary>
	/// Pays the price in currency ("Cash" or "Gold") and opens the land; done(paid).
	/// </summary>
	public void Buy(string currency, Action<bool> done)
	{
		_island.gameState.SpendCurrencies(new Currencies(currency, Price.GetValue(currency)), false, (success, spent) =>
		{
			if (success)
			{
				_island.BuyExpansion();
				gameObject.SetActive(_island.Expansions < _island.maxExpansions);
			}
			if (done != null)
			{
				done(success);
			}
		});
	}
	#endregion

	private void Awake()
	{
		_island = CityIsland.Current(this);
	}

	private void Start()
	{
		gameObject.SetActive(_island.Expansions < _island.maxExpansions);
	}

	private void OnMouseUpAsButton()
	{
		if (SingletonMonobehaviour<PopupManager>.Instance.fsm.CurrentState is HUDState)
		{
			SingletonMonobehaviour<PopupManager>.Instance.RequestPopup<BuyExpansionPopupState>(popup => ((BuyExpansionPopupState)popup).Expansion = this);
		}
	}
}
