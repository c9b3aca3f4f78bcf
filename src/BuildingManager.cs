using System.Collections.Generic;
using UnityEngine;
using IXBERO.Core;

/// <summary>
/// The prefabs of everything that can be built (buildings and road tiles), set by the scene.
/// </summary>
public class BuildingManager : SingletonMonobehaviour<BuildingManager>
{
	public GameObject[] buildings = new GameObject[0];

	#region Public API
	public CIGBuilding[] AllBuildings
	{
		get
		{
			List<CIGBuilding> all = new List<CIGBuilding>();
			foreach (GameObject prefab in buildings)
			{
				CIGBuilding building = prefab.GetComponent<CIGBuilding>();
				if (building != null)
				{
					all.Add(building);
				}
			}
			return all.ToArray();
		}
	}

	public GameObject GetBuilding(string name, bool warnIfMissing = true)
	{
		foreach (GameObject prefab in buildings)
		{
			if (prefab.name == name)
			{
				return prefab;
			}
		}
		if (warnIfMissing)
		{
			Debug.LogWarning(string.Format("No building named {0}", name));
		}
		return null;
	}
	#endregion
}
