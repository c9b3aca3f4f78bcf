/*
 * Adds a house's housing and population to the game state. ApplyContributions adds or removes
 * Capacity as housing. Update moves one resident in each time its timer passes moveInTime, while
 * the building is activated, on the grid and below capacity. Residents are saved as "people",
 * added back to population after loading, and removed on demolish.
 */
using System.Collections.Generic;
using UnityEngine;
using IXBERO.Core;
using IXBEROEngine;

/// <summary>
/// Houses: once activated, the building adds its housing, and people move in one every
/// moveInTime seconds (city time) until it is full. Upgrades add room.
/// </summary>
public class CIGResidentialBuilding : CIGBuilding
{
	public int maxPeople = 10;
	public float moveInTime = 5f;

	private int _people;
	private float _moveInTimer;

	#region Public API
	public int Capacity
	{
		get { return CapacityAtLevel(CurrentLevel); }
	}

	public override Currencies UpgradeCost
	{
		get
		{
			CIGVariables variables = SingletonMonobehaviour<CIGVariables>.Instance;
			// The cost is UpgradeCostPerCitizen times the places gained times the current level's
			// multiplier. For example, 4 extra places at 100 per citizen with a multiplier of 1.5
			// give 600. This cost replaces the base cost only when it is above the base cost's
			// cash value.
			decimal cost = (decimal)variables.UpgradeCostPerCitizen * (CapacityAtLevel(CurrentLevel + 1) - Capacity) * (decimal)variables.UpgradeResidentialMultiplier(CurrentLevel);
			Currencies baseCost = base.UpgradeCost;
			return cost > baseCost.GetValue("Cash") ? new Currencies("Cash", System.Math.Ceiling(cost)) : baseCost;
		}
	}

	public override void Demolish()
	{
		base.Demolish();
		gameState.AddPopulation(-_people);
		_people = 0;
	}

	public override string InfoText(out bool requireRefresh, out bool canSpeedup)
	{
		string info = base.InfoText(out requireRefresh, out canSpeedup);
		if (Activated && !IsUpgrading)
		{
			info += "\n" + string.Format(Localization.Get("building_residents"), _people, Capacity);
		}
		else if (state == BuildingState.Constructing && !IsOnGrid)
		{
			info += "\n" + string.Format(Localization.Get("building_housing"), maxPeople);
		}
		return info;
	}
	#endregion

	private int CapacityAtLevel(int level)
	{
		// Level 0 or below gives maxPeople. Level L uses the multiplier for L - 1, rounded:
		// maxPeople 10 with a multiplier of 1.3 gives 13.
		return level <= 0 ? maxPeople : Mathf.RoundToInt(maxPeople * SingletonMonobehaviour<CIGVariables>.Instance.UpgradeResidentialMultiplier(level - 1));
	}

	protected override void ApplyContributions(bool add)
	{
		base.ApplyContributions(add);
		gameState.AddHousing(add ? Capacity : -Capacity);
	}

	protected override void Update()
	{
		base.Update();
		if (!Activated || !IsOnGrid || _people >= Capacity)
		{
			return;
		}
		// The timer resets to 0 and drops any excess time, so at most one person moves in per
		// frame.
		_moveInTimer += ElapsedTime;
		if (_moveInTimer >= moveInTime)
		{
			_moveInTimer = 0f;
			_people++;
			gameState.AddPopulation(1);
			island.MarkDirty();
		}
	}

	protected override void OnSerialize(Dictionary<string, object> values)
	{
		base.OnSerialize(values);
		values["people"] = _people;
	}

	protected override void OnDeserialize(Dictionary<string, object> values)
	{
		base.OnDeserialize(values);
		_people = System.Convert.ToInt32(values["people"]);
	}

	protected override void OnDeserialized()
	{
		base.OnDeserialized();
		// CIGGameState resets Population to 0 on each start, so loaded residents have to be added
		// back here.
		gameState.AddPopulation(_people);
	}
}
