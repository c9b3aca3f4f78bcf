/*
 * A singleton component that holds the economy tuning values: cash costs, the gold-to-cash ratio
 * and per-level upgrade factors. The speedup factor is read from CIGWebService each time it is
 * requested.
 */
using System;
using UnityEngine;
using IXBERO.Core;

public class CIGVariables : IXBERO.Core.SingletonMonobehaviour<CIGVariables>
{
    // Expansion cost factors
    public decimal FactorForExpansionCostsCash
    {
        get { return 1.25m; }
    }

    public bool AllowDifferentTimewarpSettings
    {
        get { return true; }
    }

    public decimal ConstructionCostGoldPenalty
    {
        get { return 2; }
    }

    // 1 gold is for how many cash
    public decimal GoldToCashRatio
    {
        get { return 20000; }
    }

    public decimal TranslateCashToGold(decimal cash)
    {
        if (cash == 0) return 0;

        // Any nonzero amount costs at least 1 gold. For example, 50000 cash gives floor(2.5) = 2
        // gold, and 100 cash gives 1.
        return Math.Max(1, Math.Floor(cash / GoldToCashRatio));
    }

    // Citizens Info
    public decimal CitizenCostCash
    {
        get { return 1000; }
    }

    public decimal HappinessCostCash
    {
        get { return 750; }
    }

    public double FactorForUpLevellingSpeed
    {
        get { return 1.0; }
    }

    // 	Precio especial cuando estén utilizando el Fast Jobs (speedup_cash_factor = 50%|150%)
    // 	(speedup_cash_factor WS Variable)
    public float FactorForSpeedupCostCash()
    {
        // The "succf" API property chooses the factor. Only the exact strings "50%" and "150%"
        // change it, and any other value, including a missing one, gives 1.0.
        string speedupFactor = CIGWebService.Instance.GetApiProperty("succf");

        if (string.IsNullOrEmpty(speedupFactor))
        {
            return 1.0f;
        }

        if (speedupFactor == "50%")
        {
            return 0.5f;
        }

        if (speedupFactor == "150%")
        {
            return 1.5f;
        }

        return 1.0f;
    }

    public float UpgradeCommercialROI(int level)
    {
        // Each value is rounded to two decimals. For example, level 1 gives 6 + 1.5^2 = 8.25.
        return (float)Math.Round(6 + Mathf.Pow(1.5f, (level + 1)), 2);
    }

    public float UpgradeResidentialMultiplier(int level)
    {
        return (float)Math.Round(Mathf.Pow(1.5f, (level + 1)), 2);
    }

    public float UpgradeEnvironmentalMultiplier(int level)
    {
        // Environmental upgrades grow more slowly than residential ones. For example, level 1
        // gives 1.3^2 = 1.69, against 2.25 for residential.
        return (float)Math.Round(Mathf.Pow(1.3f, (level + 1)), 2);
    }

    public float UpgradeCostFactorPowerBuilding(int level)
    {
        float[] powerFactors = new float[13] { 1.1f, 1.2f, 1.3f, 1.45f, 1.6f, 1.75f, 1.9f, 2.1f, 2.3f, 2.5f, 2.7f, 2.8f, 3.0f };
        // Levels 0 through 12 are read from the table. Higher levels continue linearly from 3.0 in
        // steps of 0.2, so level 14 gives 3.4.
        if (level <= 12)
        {
            return powerFactors[level];
        }
        else
        {
            level -= 12;
            return 0.2f * level + 3.0f;
        }
    }

    public float UpgradeCostFactorGoldBuildings
    {
        get { return 0.55f; }
    }

    public float UpgradeCostPerCitizen
    {
        get { return 1000; }
    }

    public float UpgradeCostPerHappiness
    {
        get { return 1000; }
    }
}
