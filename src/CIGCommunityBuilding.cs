/*
 * Models a community building whose happiness counts toward the game state only while it has a
 * road, or while it is exempt from needing one. The Happiness and HasRoad setters keep that total
 * in step as either value changes. The class also scales purchase and upgrade prices, sets the
 * gold cap for facilities, and builds the info text for each building state.
 */
using UnityEngine;
using System;
using IXBERO.Core;
using IXBEROEngine;

public class CIGCommunityBuilding : CIGBuilding {
	public override int Happiness {
		protected set {
			// The difference is taken before the base setter runs. Without a road, it is taken
			// back from the game state: raising happiness from 10 to 15 subtracts 5.
			int difference = value - Happiness;
			base.Happiness = value;

			if (!HasRoad && difference != 0)
				gameState.AddHappiness(-difference);

		}
	}

    public override bool HasRoad {
        get {
            // When checkForRoad is false, the building always reports a road.
            return base.HasRoad || !checkForRoad;
        }
        protected set {
            bool oldValue = base.HasRoad;
            base.HasRoad = value;

            if (oldValue != value) {
                // This reads the getter after the set. Losing the road removes all current
                // happiness, and gaining it adds that happiness back.
                if (!HasRoad) gameState.AddHappiness(-Happiness);
                else gameState.AddHappiness(Happiness);
            }
        }
    }

	protected override decimal MaxFacilitiesConstructionGold {
		get {
			CIGVariables variables = SingletonMonobehaviour<CIGVariables>.Instance;
			// The cap is 4 plus at least 1 gold, so a converted cost of 0 still gives 5.
			return 4 + Math.Max(1, variables.TranslateCashToGold(variables.HappinessCostCash * baseHappinessValue));
		}
	}

    public override string InfoText(out bool requireRefresh, out bool canSpeedup) {
		if (state == BuildingState.Constructing) {
			string status = base.InfoText(out requireRefresh, out canSpeedup) +
					"\n" + string.Format(Localization.Get("happiness_points"), baseHappinessValue);

			if (basePowerNeeded > 0) {
				status += "\n" + string.Format(Localization.Get("power_points_needed"), basePowerNeeded);
			}

			status += "\n" + Localization.Get("construction_time") + ": " +
					IXBEROEngine.Extensions.TimeLeftString(constructionTime);

			if (maxFacilities > 0) {
				int numberOfFactilities = SingletonMonobehaviour<CIGGameStats>.Instance.NumberOf(CachedName);

				// Cash-priced buildings show their cap. Other buildings show the built count, but
				// only once at least one exists.
				if (PurchasePrice.Contains("Cash")) {
					status += "\n" + string.Format(Localization.Get("building_max_facilities"), maxFacilities);
				} else if (numberOfFactilities > 0) {
					status += "\n" + string.Format(Localization.Get("building_costs_diamonds_max_facilities"), numberOfFactilities);
				}
			}

			return status;
		}

		if (state != BuildingState.Normal || IsUpgrading)
			return base.InfoText(out requireRefresh, out canSpeedup);

        requireRefresh = canSpeedup = false;

        // A missing road replaces every other stat line.
        if (checkForRoad && !CheckForRoad())
            return Localization.Get("building_needs_road");

		string info = string.Format(Localization.Get("happiness_points"), Happiness);
		if ( PowerNeeded > 0 ) {
			info += "\n" + string.Format( Localization.Get("power_points_consumption"), PowerConsumed, PowerNeeded );
		}

		info += "\n" + string.Format( Localization.Get("building_current_upgrade_level"), CurrentLevel, maximumLevel );

		if ( CanUpgrade ) {
			info += "\n" + string.Format( Localization.Get("building_upgrade_option"), CurrentLevel + 1,
					CIGUtilities.LocalizedString(UpgradeCost) );
			info += "\n" + string.Format(Localization.Get("building_upgrade_option_happiness"), UpgradeHappiness(CurrentLevel + 1));
		}

		return info;
	}

    public override Currencies PurchasePrice {
        get {
            Currencies price = base.PurchasePrice;
            // The multiplier depends only on whether the price contains Cash.
            if (price.Contains("Cash"))
                return price * SingletonMonobehaviour<CIGWebService>.Instance.Multipliers.CommunityBuildingCostCashMultiplier;

            return price * SingletonMonobehaviour<CIGWebService>.Instance.Multipliers.CommunityBuildingCostGoldMultiplier;
        }
    }

    public override Currencies UpgradeCost {
		get {
			CIGVariables variables = SingletonMonobehaviour<CIGVariables>.Instance;

			// Next-level happiness times the per-happiness rate and the level multiplier gives the
			// cost. For example, 3 × 2.5 × 1 is 7.5, which becomes 8 Cash if that exceeds the base
			// cash cost.
			decimal upgradeCost = UpgradeHappiness(CurrentLevel + 1);
			upgradeCost *= (decimal)variables.UpgradeCostPerHappiness;
			upgradeCost *= (decimal)variables.UpgradeEnvironmentalMultiplier( CurrentLevel );

			if ( upgradeCost > base.UpgradeCost.GetValue( "Cash" ) ) {
				return new Currencies( "Cash", Math.Ceiling( upgradeCost ) );
			}

			return base.UpgradeCost;
		}
	}

    protected override void OnDeserialized() {
        base.OnDeserialized();

        if (state == BuildingState.Normal) {
            // After loading, road status is recomputed for built buildings, and the setter adjusts
            // game happiness if it changed.
            HasRoad = !checkForRoad || CheckForRoad();
        }
    }

    protected override void OnUpgradeCompleted(double upgradedTime) {
        base.OnUpgradeCompleted(upgradedTime);

        // Upgrade availability is rechecked once the new level is applied.
        CheckUpgradePossible();
    }
}
