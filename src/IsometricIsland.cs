/*
 * Holds the island's grid, camera, city state and Builder on one object. gameState and builder are
 * looked up or created on first access and then cached.
 */
using System;
using UnityEngine;
using IXBEROEngine;

/// <summary>
/// The island: its grid, its camera and the city state on the same object (/Island).
/// </summary>
public class IsometricIsland : MonoBehaviour
{
	/// <summary>
	/// Shows or hides what has been built (every tile but scenery).
	/// </summary>
	public class Builder
	{
		private readonly IsometricIsland _island;
		private bool _tilesHidden;

		public Builder(IsometricIsland island)
		{
			_island = island;
		}

		public bool tilesHidden
		{
			get { return _tilesHidden; }
			set
			{
				_tilesHidden = value;
				// Tiles added later keep their renderer state until Apply runs again.
				Apply();
			}
		}

		public void Apply()
		{
			foreach (GridTile tile in _island.grid.Tiles)
			{
				SpriteRenderer sprite = tile.GetComponent<SpriteRenderer>();
				// Scenery and tiles without a SpriteRenderer are left alone.
				if (sprite != null && !(tile is Scenery))
				{
					sprite.enabled = !_tilesHidden;
				}
			}
		}
	}

	public IXBEROEngine.Grid grid;
	public Camera islandCamera;

	private CIGGameState _gameState;
	private Builder _builder;

	#region Public API
	/// <summary>
	/// Looks on the caller's own object first, then on the root object named Island. Returns null
	/// when neither has the component.
	/// </summary>
	public static IsometricIsland Current(Component component)
	{
		IsometricIsland island = component.GetComponent<IsometricIsland>();
		if (island == null)
		{
			GameObject islandObject = GameObject.Find("/Island");
			island = islandObject != null ? islandObject.GetComponent<IsometricIsland>() : null;
		}
		return island;
	}

	public CIGGameState gameState
	{
		get
		{
			if (_gameState == null)
			{
				_gameState = GetComponent<CIGGameState>();
			}
			return _gameState;
		}
	}

	public Builder builder
	{
		get
		{
			if (_builder == null)
			{
				_builder = new Builder(this);
			}
			return _builder;
		}
	}

	public Bounds islandWorldBounds
	{
		get { return grid.WorldBounds; }
	}
	#endregion
}
