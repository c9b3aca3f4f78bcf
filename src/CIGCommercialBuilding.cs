using UnityEngine;
using IXBERO.Core;
using IXBEROEngine;

/// <summary>
/// Shops and farms: once activated they offer jobs and earn profit every profitTime seconds (city
/// time), in the measure the city's jobs are filled. Each upgrade adds half the base profit.
/// </summary>
public class CIGCommercialBuilding : CIGBuilding
{
	public int jobs = 5;
	public decimal profit = 100;
	public float profitTime = 30f;

	private float _profitTimer;

	#region Public API
	public decimal Profit
	{
		get { return profit * (1 + CurrentLevel / 2m); }
	}

	public override string InfoText(out bool requireRefresh, out bool canSpeedup)
	{
		string info = base.InfoText(out requireRefresh, out canSpeedup);
		if ((Activated && !IsUpgrading) || (state == BuildingState.Constructing && !IsOnGrid))
		{
			info += "\n" + string.Format(Localization.Get("building_jobs"), jobs);
			info += "\n" + string.Format(Localization.Get("building_profit"), Formatter.GameCurrency(Profit, 0), Extensions.TimeLeftString(profitTime));
		}
		return info;
	}
	#endregion

	protected override void ApplyContributions(bool add)
	{
		base.ApplyContributions(add);
		gameState.AddJobs(add ? jobs : -jobs);
	}

	protected override void Update()
	{
		base.Update();
		if (!Activated || !IsOnGrid)
		{
			return;
		}
		_profitTimer += ElapsedTime;
		if (_profitTimer < profitTime)
		{
			return;
		}
		_profitTimer = 0f;
		decimal earned = gameState.Jobs == 0 ? 0 : System.Math.Ceiling(Profit * gameState.Employees / gameState.Jobs);
		if (earned > 0)
		{
			gameState.EarnCurrencies(new Currencies("Cash", earned));
			SingletonMonobehaviour<IconManager>.Instance.Show(CIGEnums.PlingType.Cash_Green, Formatter.GameCurrency(earned, 0), transform.position);
		}
	}
}
