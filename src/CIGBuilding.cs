/*
 * Runs one building's life. It starts in Constructing, counts construction time down in city time
 * while on the grid, then enters Normal and waits for the player to activate it. Activation adds
 * its happiness and power to the game state totals and pays XP. Upgrades are paid through the game
 * state, and on completion the old share is swapped for the new level's. Construction time left
 * and the activated flag are saved; on load an activated building adds its share again. Speedup
 * prices derive from the remaining time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXBERO.Core;
using IXBEROEngine;
using IXBEROEngine.Tracking;

/// <summary>
/// A building on the island: bought, constructed over constructionTime, activated by the player,
/// then it adds its share (happiness, power, and what its kind adds) to the city and can be
/// upgraded. Busy work can be sped up for cash or gold.
/// </summary>
public class CIGBuilding : UpgradableBuilding
{
	/// <summary>
	/// Cash charged per started minute of remaining work, before the variables' factor.
	/// </summary>
	private const decimal SpeedupCashPerMinute = 500;

	public string nameKey;
	public int unlockLevel = 1;
	public decimal cashCost;
	public decimal goldCost;
	public double constructionTime = 10;
	public int activationXP = 5;
	public int maxFacilities;
	public int baseHappinessValue;
	public int basePowerNeeded;
	public bool checkForRoad = true;
	public bool movable = true;
	public bool destructible = true;

	/// <summary>
	/// Counted down only while Constructing and on the grid. StartConstruction resets it to the
	/// full duration.
	/// </summary>
	private double _constructionTimeLeft;
	/// <summary>
	/// The amount last added to the city's happiness, so the Happiness setter can apply only the
	/// difference.
	/// </summary>
	private int _happiness;
	private bool _hasRoad;

	public CIGBuilding()
	{
		// Every new building begins under construction.
		state = BuildingState.Constructing;
	}

	#region Public API
	public string CachedName
	{
		// Instantiated copies carry a (Clone) suffix. Stripping it gives the prefab name used for
		// counting, tracking and the localisation fallback.
		get { return name.Replace("(Clone)", string.Empty); }
	}

	public string LocalName
	{
		get { return Localization.Get(string.IsNullOrEmpty(nameKey) ? CachedName : nameKey); }
	}

	public Sprite Icon
	{
		get { return GetComponent<SpriteRenderer>().sprite; }
	}

	public bool Activated { get; private set; }

	public bool CanActivate
	{
		get { return state == BuildingState.Normal && !Activated && IsOnGrid; }
	}

	/// <summary>
	/// Constructing on the island or upgrading: work that a speedup finishes.
	/// </summary>
	public bool IsBusy
	{
		// A building still being placed is Constructing but not on the grid, so it isn't busy and
		// offers no speedup.
		get { return (state == BuildingState.Constructing && IsOnGrid) || IsUpgrading; }
	}

	public double ConstructionTimeLeft
	{
		get { return state == BuildingState.Constructing ? _constructionTimeLeft : 0; }
	}

	public decimal SpeedupCostCash
	{
		get
		{
			double timeLeft = Math.Max(ConstructionTimeLeft, UpgradeTimeLeft);
			float factor = SingletonMonobehaviour<CIGVariables>.Instance.FactorForSpeedupCostCash();
			// Whole minutes are rounded up first, then the price. For example, 90 s left gives 2
			// minutes and 1000 cash; with a factor of 1.2 that becomes 1200. No time left gives 0.
			return Math.Ceiling(Math.Ceiling((decimal)timeLeft / 60) * SpeedupCashPerMinute * (decimal)factor);
		}
	}

	public decimal SpeedupCostGold
	{
		// The gold price is converted from the cash price, so the two always move together.
		get { return SingletonMonobehaviour<CIGVariables>.Instance.TranslateCashToGold(SpeedupCostCash); }
	}

	/// <summary>
	/// Past maxFacilities of a cash building, another one costs gold.
	/// </summary>
	public virtual Currencies PurchasePrice
	{
		get
		{
			// A cashCost of zero or less means the building is always sold for goldCost.
			if (cashCost <= 0)
			{
				return new Currencies("Gold", goldCost);
			}
			// For example, with maxFacilities 3 and three already counted, the fourth costs gold.
			// A maxFacilities of zero or less sets no limit.
			if (maxFacilities > 0 && SingletonMonobehaviour<CIGGameStats>.Instance.NumberOf(CachedName) >= maxFacilities)
			{
				return new Currencies("Gold", MaxFacilitiesConstructionGold);
			}
			return new Currencies("Cash", cashCost);
		}
	}

	public override Currencies UpgradeCost
	{
		get
		{
			CIGVariables variables = SingletonMonobehaviour<CIGVariables>.Instance;
			// Gold-priced buildings convert their gold cost to cash. The base is then scaled by
			// the current level's multiplier, halved and rounded up: cashCost 1000 with a
			// multiplier of 1.5 gives 750.
			decimal value = cashCost > 0 ? cashCost : goldCost * variables.GoldToCashRatio * (decimal)variables.UpgradeCostFactorGoldBuildings;
			return new Currencies("Cash", Math.Ceiling(value * (decimal)variables.UpgradeEnvironmentalMultiplier(CurrentLevel) / 2));
		}
	}

	public override double UpgradeDuration
	{
		// A larger levelling-speed factor shortens every upgrade.
		get { return base.UpgradeDuration / SingletonMonobehaviour<CIGVariables>.Instance.FactorForUpLevellingSpeed; }
	}

	/// <summary>
	/// The happiness this building adds to the city; setting it moves the city total.
	/// </summary>
	public virtual int Happiness
	{
		get { return _happiness; }
		protected set
		{
			// Only the change reaches the city total. Going from 10 to 15 adds 5, and setting 0
			// removes the whole share.
			gameState.AddHappiness(value - _happiness);
			_happiness = value;
		}
	}

	public virtual bool HasRoad
	{
		get { return _hasRoad; }
		protected set { _hasRoad = value; }
	}

	public int PowerNeeded
	{
		get { return basePowerNeeded; }
	}

	public int PowerConsumed
	{
		// Only an activated building draws power, which matches what ApplyContributions added.
		get { return Activated ? PowerNeeded : 0; }
	}

	/// <summary>
	/// True when a road lies on a cell along one of its sides.
	/// </summary>
	public bool CheckForRoad()
	{
		// An unplaced building has no grid and therefore no road.
		if (grid == null)
		{
			return false;
		}
		foreach (GridTile neighbour in grid.Neighbours(this))
		{
			if (neighbour is CIGRoad)
			{
				return true;
			}
		}
		return false;
	}

	public void UpdateRoad()
	{
		if (state == BuildingState.Normal)
		{
			// With checkForRoad off, the building counts as connected. Only Normal buildings
			// update, so a building under construction keeps its old value.
			HasRoad = !checkForRoad || CheckForRoad();
		}
	}

	/// <summary>
	/// The happiness an upgrade to level adds.
	/// </summary>
	public int UpgradeHappiness(int level)
	{
		// With base 10 and a multiplier of 1.5 at index 0, UpgradeHappiness(1) is 15 - 10 = 5.
		return HappinessAtLevel(level) - HappinessAtLevel(level - 1);
	}

	public void StartConstruction()
	{
		state = BuildingState.Constructing;
		_constructionTimeLeft = constructionTime;
		island.MarkDirty();
	}

	public void Activate()
	{
		if (!CanActivate)
		{
			return;
		}
		// The flag is set before CheckUpgradePossible runs, because UpgradePossible requires
		// Activated.
		Activated = true;
		ApplyContributions(true);
		UpdateRoad();
		CheckUpgradePossible();
		gameState.EarnCurrencies(new Currencies("XP", activationXP));
		SingletonMonobehaviour<IconManager>.Instance.Show(CIGEnums.PlingType.XP, activationXP.ToString(), transform.position);
		Singleton<Trackers>.Instance.Track(new BuildingAction(BuildingAction.Actions.Activate, CachedName));
		island.MarkDirty();
	}

	/// <summary>
	/// Pays UpgradeCost (the player may make up a shortfall) and starts the upgrade.
	/// </summary>
	public void StartUpgrade()
	{
		// The upgrade flag is refreshed first so that CanUpgrade reflects the current state.
		CheckUpgradePossible();
		if (!CanUpgrade)
		{
			return;
		}
		gameState.SpendCurrencies(UpgradeCost, true, (success, spent) =>
		{
			// Payment may finish later. In the meantime the object may have been destroyed
			// (Unity's overloaded null check) or its state may have changed, so both are checked
			// again.
			if (success && this != null && CanUpgrade)
			{
				BeginUpgrade();
				Singleton<Trackers>.Instance.Track(new BuildingAction(BuildingAction.Actions.Upgrade, CachedName));
				island.MarkDirty();
			}
		});
	}

	/// <summary>
	/// Finishes the construction or upgrade now; the caller has paid for it.
	/// </summary>
	public void FinishNow()
	{
		// Any state other than Constructing is treated as an upgrade; the popup's Finish checks
		// IsBusy before calling this.
		if (state == BuildingState.Constructing)
		{
			CompleteConstruction();
		}
		else
		{
			FinishUpgradeNow();
		}
	}

	/// <summary>
	/// Takes the building's share out of the city before it is removed.
	/// </summary>
	public virtual void Demolish()
	{
		if (Activated)
		{
			// Clearing the flag makes a second call do nothing.
			ApplyContributions(false);
			Activated = false;
		}
	}

	public virtual void OnClicked()
	{
		SingletonMonobehaviour<PopupManager>.Instance.RequestPopup<BuildingPopupState>(popup => ((BuildingPopupState)popup).Building = this);
	}

	public virtual string InfoText(out bool requireRefresh, out bool canSpeedup)
	{
		// Both flags are true exactly while the building is busy.
		requireRefresh = canSpeedup = IsBusy;
		if (state == BuildingState.Constructing)
		{
			// A building not yet placed shows no construction line.
			return IsOnGrid ? string.Format(Localization.Get("building_under_construction"), ConstructionTimeLeft.TimeLeftString()) : string.Empty;
		}
		if (IsUpgrading)
		{
			return string.Format(Localization.Get("building_upgrading"), UpgradeTimeLeft.TimeLeftString());
		}
		if (CanActivate)
		{
			return Localization.Get("building_ready_to_activate");
		}
		return string.Format(Localization.Get("building_current_upgrade_level"), CurrentLevel, maximumLevel);
	}
	#endregion

	protected CIGGameState gameState
	{
		get { return SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>(); }
	}

	protected CityIsland island
	{
		get { return CityIsland.Current(this); }
	}

	protected virtual decimal MaxFacilitiesConstructionGold
	{
		get
		{
			CIGVariables variables = SingletonMonobehaviour<CIGVariables>.Instance;
			return variables.TranslateCashToGold(cashCost) * variables.ConstructionCostGoldPenalty;
		}
	}

	protected override float ElapsedTime
	{
		// Frame time is scaled by the island's multiplier, so construction and profit run in city
		// time.
		get { return Time.deltaTime * CityIsland.TimeMultiplier; }
	}

	protected override bool UpgradePossible
	{
		// An upgrade is possible only after activation.
		get { return base.UpgradePossible && Activated; }
	}

	protected int HappinessAtLevel(int level)
	{
		// Level 0 uses the base value; level n uses the multiplier for n - 1, rounded to a whole
		// number.
		return level <= 0 ? baseHappinessValue : Mathf.RoundToInt(baseHappinessValue * SingletonMonobehaviour<CIGVariables>.Instance.UpgradeEnvironmentalMultiplier(level - 1));
	}

	/// <summary>
	/// Adds (or takes back) this building's share at its current level.
	/// </summary>
	protected virtual void ApplyContributions(bool add)
	{
		// Setting Happiness to 0 removes exactly what was added at any level. Power is removed by
		// PowerNeeded, which reads the fixed basePowerNeeded.
		Happiness = add ? HappinessAtLevel(CurrentLevel) : 0;
		gameState.AddPower(add ? PowerNeeded : -PowerNeeded);
	}

	protected override void Update()
	{
		base.Update();
		if (state == BuildingState.Constructing && IsOnGrid)
		{
			_constructionTimeLeft -= ElapsedTime;
			if (_constructionTimeLeft <= 0)
			{
				CompleteConstruction();
			}
		}
	}

	protected override void OnUpgradeCompleted(double upgradedTime)
	{
		// The old level's share comes out before the level changes and the new one goes in after,
		// so the city gains the difference.
		ApplyContributions(false);
		base.OnUpgradeCompleted(upgradedTime);
		ApplyContributions(true);
		island.GetComponent<CIGAchievementManager>().Upgrades.Add(1);
		island.MarkDirty();
	}

	protected override void OnSerialize(Dictionary<string, object> values)
	{
		base.OnSerialize(values);
		values["constructionTimeLeft"] = (decimal)_constructionTimeLeft;
		values["activated"] = Activated;
	}

	protected override void OnDeserialize(Dictionary<string, object> values)
	{
		base.OnDeserialize(values);
		_constructionTimeLeft = Convert.ToDouble(values["constructionTimeLeft"]);
		// Both keys must be present in the saved values, as the indexer reads them directly.
		Activated = (bool)values["activated"];
	}

	protected override void OnDeserialized()
	{
		base.OnDeserialized();
		// The flag comes back from the save, but the city totals don't, so an activated building
		// adds its share again.
		if (Activated)
		{
			ApplyContributions(true);
		}
		UpdateRoad();
		CheckUpgradePossible();
	}

	private void CompleteConstruction()
	{
		// The state becomes Normal before UpdateRoad, which only acts on Normal buildings.
		state = BuildingState.Normal;
		_constructionTimeLeft = 0;
		UpdateRoad();
		CheckUpgradePossible();
		// Each completed construction, timed or sped up, counts toward the Buildings achievement.
		island.GetComponent<CIGAchievementManager>().Buildings.Add(1);
		island.MarkDirty();
	}
}
