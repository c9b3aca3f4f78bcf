/*
 * Manages the grid of the player's city. Placing, road building and moving each find a free cell,
 * show the tile there, and hand OK, cancel and flip handlers to HUDConfirmState, whose OK commits
 * the tile to the grid. Taps on tiles go to OnTileClicked, which handles demolish mode, rocks and
 * building clicks. Every grid change sets a dirty flag that LateUpdate turns into a Save into the
 * Island dictionary of Game storage, and pausing or quitting also flushes all storage. Load
 * rebuilds the grid from that dictionary on Start, and a coroutine drives the timewarp through a
 * static multiplier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IXBERO.Core;
using IXBERO.Storage;
using IXBEROEngine;
using IXBEROEngine.Tracking;

/// <summary>
/// The player's city on the island: placing, moving and removing buildings and roads through
/// HUDConfirmState, taps on tiles, expansions, the timewarp, and saving the tiles in Game storage.
/// </summary>
public class CityIsland : IsometricIsland
{
	private const string StorageKey = "Island";

	public int expansionSize = 2;
	public int maxExpansions = 5;
	public float TimewarpHours = 1f;
	public decimal timewarpGold = 10;
	public float timewarpDuration = 10f;

	public event Action TimewarpStart;
	public event Action TimewarpEnd;
	public event Action<CIGBuilding> BuildingPlaced;

	/// <summary>
	/// Static, so TimeMultiplier can be read without an island. OnDestroy resets it to 1 so that a
	/// destroyed island cannot leave time sped up.
	/// </summary>
	private static float _timewarpMultiplier = 1f;
	/// <summary>
	/// Tiles that were already in the scene at Load. Save writes only their names, under Scenery,
	/// not full tile data.
	/// </summary>
	private readonly HashSet<GridTile> _sceneTiles = new HashSet<GridTile>();
	private bool _destroying;
	private bool _dirty;
	private bool _loading;

	#region Public API
	public static string VersionString
	{
		get { return "1.0"; }
	}

	/// <summary>
	/// How many city seconds pass in one second (timewarp and video boost).
	/// </summary>
	public static float TimeMultiplier
	{
		// Example: a 1-hour timewarp over 10 seconds gives 360, which is then multiplied by the
		// boost manager's own factor.
		get { return _timewarpMultiplier * CIGTimeBoostManager.TimeMultiplier; }
	}

	public static new CityIsland Current(Component component)
	{
		return IsometricIsland.Current(component) as CityIsland;
	}

	public bool IsTimeSpeedupActive { get; private set; }

	public Currencies TimewarpCost
	{
		get { return new Currencies("Gold", timewarpGold); }
	}

	public int Expansions
	{
		get { return Data.GetInt("Expansions"); }
	}

	public void StartBuilding(GameObject prefab)
	{
		// The building is instantiated before a spot is known. FindSpot destroys it again when the
		// grid has no room.
		CIGBuilding building = Create(prefab).GetComponent<CIGBuilding>();
		int u, v;
		if (!FindSpot(building, null, out u, out v))
		{
			return;
		}
		// OK returns true at once, so the confirm state ends while payment is still pending. The
		// grid add happens later, in the payment callback.
		Confirm(null, () =>
		{
			gameState.SpendCurrencies(building.PurchasePrice, true, (success, spent) =>
			{
				// A failed payment, or a building destroyed while waiting, removes the object
				// instead of placing it.
				if (!success || building == null)
				{
					Remove(building);
					return;
				}
				grid.Add(building, u, v);
				building.StartConstruction();
				Singleton<Trackers>.Instance.Track(new BuildingAction(BuildingAction.Actions.Construction, building.CachedName));
				if (BuildingPlaced != null)
				{
					BuildingPlaced(building);
				}
			});
			return true;
		}, () => Remove(building), () => Flip(building));
	}

	public void StartBuildingRoad(GameObject prefab)
	{
		GridTile road = Create(prefab).GetComponent<GridTile>();
		int u = -1, v = -1;
		bool found = false;
		// Scans from the last tile backwards and stops at the first building that needs a road,
		// has none, and has a free 1x1 cell near it, so the new road is offered beside that
		// building.
		for (int i = grid.Tiles.Count - 1; i >= 0 && !found; i--)
		{
			CIGBuilding building = grid.Tiles[i] as CIGBuilding;
			found = building != null && building.checkForRoad && !building.CheckForRoad() && grid.FindFree(1, 1, building, out u, out v);
		}
		// With no such building, any free spot is used. Either way the next line positions the
		// road at the chosen cell.
		if (!found && !FindSpot(road, null, out u, out v))
		{
			return;
		}
		road.transform.localPosition = grid.CellPosition(u, v);
		Confirm(Localization.Get("confirm_road_hint"), () =>
		{
			grid.Add(road, u, v);
			return true;
		}, () => Remove(road), null);
	}

	public void StartMoving(CIGBuilding building)
	{
		// The old cell is kept so that cancel can put the building back.
		int oldU = building.u, oldV = building.v;
		int u, v;
		if (!FindSpot(building, null, out u, out v))
		{
			return;
		}
		// The building is off the grid while the confirm is open. OK adds it at the found cell and
		// cancel at the old one.
		grid.Remove(building);
		Confirm(Localization.Get("confirm_move_hint"), () =>
		{
			grid.Add(building, u, v);
			return true;
		}, () => grid.Add(building, oldU, oldV), () => Flip(building));
	}

	/// <summary>
	/// The next tap on a building asks to demolish it.
	/// </summary>
	public void StartDestroying()
	{
		_destroying = true;
	}

	public void AskDestroy(CIGBuilding building)
	{
		SingletonMonobehaviour<PopupManager>.Instance.ShowOkCancelPopup("option_demolish", Localization.Get("demolish_building"),
			string.Format(Localization.Get("demolish_building_confirm"), building.LocalName), () =>
			{
				if (building != null)
				{
					Singleton<Trackers>.Instance.Track(new BuildingAction(BuildingAction.Actions.Destroy, building.CachedName));
					building.Demolish();
					Remove(building);
				}
			}, null);
	}

	/// <summary>
	/// Runs TimewarpHours of city time in timewarpDuration seconds. The caller pays TimewarpCost.
	/// </summary>
	public void StartTimewarp()
	{
		if (!IsTimeSpeedupActive)
		{
			StartCoroutine(Timewarp());
		}
	}

	public void BuyExpansion()
	{
		// The count is stored first, so that Load can regrow the grid by Expansions times
		// expansionSize.
		Data["Expansions"] = Expansions + 1;
		grid.Grow(expansionSize);
		GetComponent<CIGAchievementManager>().Expansions.Add(1);
	}

	public void MarkDirty()
	{
		_dirty = true;
	}
	#endregion

	private Dictionary<string, object> Data
	{
		get { return Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey); }
	}

	private void Start()
	{
		grid.TileClicked += OnTileClicked;
		grid.Changed += OnGridChanged;
		Load();
	}

	private void OnDestroy()
	{
		_timewarpMultiplier = 1f;
	}

	/// <summary>
	/// Saves at most once per frame, however many changes set _dirty.
	/// </summary>
	private void LateUpdate()
	{
		if (_dirty)
		{
			Save();
		}
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			Save();
			Storage.SaveAll(false);
		}
	}

	private void OnApplicationQuit()
	{
		Save();
		Storage.SaveAll(false);
	}

	private GameObject Create(GameObject prefab)
	{
		// Starting any new placement cancels a pending demolish tap.
		_destroying = false;
		GameObject instance = (GameObject)Instantiate(prefab, grid.transform);
		instance.name = prefab.name;
		return instance;
	}

	private bool FindSpot(GridTile tile, GridTile near, out int u, out int v)
	{
		if (grid.FindFree(tile.width, tile.height, near, out u, out v))
		{
			tile.transform.localPosition = grid.CellPosition(u, v);
			return true;
		}
		// Only a tile that is not yet on the grid is destroyed, so a building being moved survives
		// a full grid.
		if (!tile.IsOnGrid)
		{
			Destroy(tile.gameObject);
		}
		SingletonMonobehaviour<PopupManager>.Instance.ShowInfoPopup(Localization.Get("no_space_title"), Localization.Get("no_space_message"));
		return false;
	}

	private void Confirm(string hint, Func<bool> onOk, Action onCancel, Action onFlip)
	{
		((HUDConfirmState)SingletonMonobehaviour<PopupManager>.Instance.fsm.GetState<HUDConfirmState>()).Begin(hint, onOk, onCancel, onFlip);
	}

	private static void Flip(GridTile tile)
	{
		Vector3 scale = tile.transform.localScale;
		scale.x = -scale.x;
		tile.transform.localScale = scale;
	}

	private void Remove(GridTile tile)
	{
		if (tile != null)
		{
			grid.Remove(tile);
			Destroy(tile.gameObject);
		}
	}

	private void OnTileClicked(GridTile tile)
	{
		// Taps are ignored unless the current state is a HUDState.
		if (!(SingletonMonobehaviour<PopupManager>.Instance.fsm.CurrentState is HUDState))
		{
			return;
		}
		CIGBuilding building = tile as CIGBuilding;
		// Any tap uses up demolish mode. A non-destructible building, or a tile that is not a
		// building, just ends it.
		if (_destroying)
		{
			_destroying = false;
			if (building != null && building.destructible)
			{
				AskDestroy(building);
			}
			return;
		}
		CIGScenery rock = tile as CIGScenery;
		if (rock != null && rock.state == BuildingState.Normal)
		{
			Currencies cost = rock.getDemolishCost();
			SingletonMonobehaviour<PopupManager>.Instance.ShowOkCancelPopup("option_demolish", Localization.Get("remove_rock"),
				string.Format(Localization.Get("remove_rock_confirm"), cost.LocalizedString()), () =>
				gameState.SpendCurrencies(cost, true, (success, spent) =>
				{
					// The null check catches a rock destroyed while the payment was pending.
					if (success && rock != null)
					{
						rock.StartDemolishing();
					}
				}), null);
		}
		else if (building != null)
		{
			building.OnClicked();
		}
	}

	private void OnGridChanged()
	{
		_dirty = true;
		// During Load every Add fires this handler. Road updates and builder.Apply are left to the
		// single call at the end of Load.
		if (_loading)
		{
			return;
		}
		// Loops over a copy of the tile list rather than the live list.
		foreach (GridTile tile in grid.Tiles.ToArray())
		{
			CIGBuilding building = tile as CIGBuilding;
			if (building != null)
			{
				building.UpdateRoad();
			}
		}
		builder.Apply();
	}

	private IEnumerator Timewarp()
	{
		IsTimeSpeedupActive = true;
		// Example: TimewarpHours 1 and timewarpDuration 10 give 3600 / 10 = 360 city seconds per
		// real second.
		_timewarpMultiplier = TimewarpHours * 3600f / timewarpDuration;
		if (TimewarpStart != null)
		{
			TimewarpStart();
		}
		// A scaled WaitForSeconds, so Time.timeScale affects the timewarp's length.
		yield return new WaitForSeconds(timewarpDuration);
		_timewarpMultiplier = 1f;
		IsTimeSpeedupActive = false;
		if (TimewarpEnd != null)
		{
			TimewarpEnd();
		}
	}

	private void Load()
	{
		_loading = true;
		Dictionary<string, object> data = Data;
		grid.Grow(Expansions * expansionSize);
		object kept;
		// Without a Scenery entry every scene tile is kept. With one, only the named tiles
		// survive, so removed rocks stay removed.
		List<object> keptScenery = data.TryGetValue("Scenery", out kept) ? (List<object>)kept : null;
		foreach (GridTile tile in grid.GetComponentsInChildren<GridTile>(true))
		{
			if (keptScenery != null && !keptScenery.Contains(tile.name))
			{
				Destroy(tile.gameObject);
				continue;
			}
			_sceneTiles.Add(tile);
			grid.Add(tile, tile.u, tile.v);
		}
		object saved;
		if (data.TryGetValue("Tiles", out saved))
		{
			foreach (object entry in (List<object>)saved)
			{
				Dictionary<string, object> values = (Dictionary<string, object>)entry;
				GameObject prefab = SingletonMonobehaviour<BuildingManager>.Instance.GetBuilding((string)values["prefab"]);
				if (prefab == null)
				{
					// A saved prefab name that BuildingManager does not know is skipped, and it
					// drops out on the next save.
					continue;
				}
				GridTile tile = Create(prefab).GetComponent<GridTile>();
				grid.Add(tile, values.GetInt("u"), values.GetInt("v"));
				// Deserialize runs after Add, so the tile is already on the grid when it restores
				// its state.
				tile.Deserialize(values);
			}
		}
		_loading = false;
		OnGridChanged();
	}

	/// <summary>
	/// Roads are saved first so that buildings find them when they load.
	/// </summary>
	private void Save()
	{
		_dirty = false;
		List<object> tiles = new List<object>();
		List<object> scenery = new List<object>();
		foreach (GridTile tile in grid.Tiles)
		{
			if (_sceneTiles.Contains(tile))
			{
				// A scene tile that is being demolished is left out, so it is gone at the next
				// Load.
				if (tile.state != BuildingState.Demolishing)
				{
					scenery.Add(tile.name);
				}
				continue;
			}
			Dictionary<string, object> values = new Dictionary<string, object>();
			values["prefab"] = tile.name;
			values["u"] = tile.u;
			values["v"] = tile.v;
			tile.Serialize(values);
			// Non-buildings go to the front and buildings to the end, e.g. road, house, road saves
			// as road, road, house.
			tiles.Insert(tile is CIGBuilding ? tiles.Count : 0, values);
		}
		Data["Tiles"] = tiles;
		Data["Scenery"] = scenery;
	}
}
