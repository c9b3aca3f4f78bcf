using IXBEROEngine;

/// <summary>
/// A park or ornament: it adds its happiness, with or without a road.
/// </summary>
public class CIGDecoration : CIGBuilding
{
	public CIGDecoration()
	{
		checkForRoad = false;
	}

	public override string InfoText(out bool requireRefresh, out bool canSpeedup)
	{
		string info = base.InfoText(out requireRefresh, out canSpeedup);
		if (state == BuildingState.Normal && !IsUpgrading)
		{
			info += "\n" + string.Format(Localization.Get("happiness_points"), HappinessAtLevel(CurrentLevel));
		}
		return info;
	}
}
