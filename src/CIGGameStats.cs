using IXBERO.Core;
using IXBEROEngine;

/// <summary>
/// Counts over the island's buildings.
/// </summary>
public class CIGGameStats : SingletonMonobehaviour<CIGGameStats>
{
	#region Public API
	/// <summary>
	/// How many buildings made from the prefab buildingName stand on the island.
	/// </summary>
	public int NumberOf(string buildingName)
	{
		int count = 0;
		foreach (GridTile tile in IsometricIsland.Current(this).grid.Tiles)
		{
			CIGBuilding building = tile as CIGBuilding;
			if (building != null && building.CachedName == buildingName)
			{
				count++;
			}
		}
		return count;
	}
	#endregion
}
