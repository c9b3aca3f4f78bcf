using System.Collections.Generic;
using UnityEngine;
using IXBERO.Core;

/// <summary>
/// Floats plings (a reward amount with its icon) where something was clicked; keeps the recent ones.
/// </summary>
public class IconManager : SingletonMonobehaviour<IconManager>
{
	private const int MaxPlings = 10;

	/// <summary>
	/// The recent plings, oldest first, as "Type text"; the host's show prints and clears them.
	/// </summary>
	public static readonly List<string> RecentPlings = new List<string>();

	#region Public API

	public void Show(CIGEnums.PlingType type, string text, Vector3 position)
	{
		string pling = type + " " + text;
		RecentPlings.Add(pling);
		if (RecentPlings.Count > MaxPlings)
		{
			RecentPlings.RemoveAt(0);
		}
		Debug.Log(string.Format("Pling {0} at ({1}, {2})", pling, position.x, position.y));
	}

	#endregion
}
