/*
 * Steps through CIGTutorialState and stores the current step by name under "State" in Game
 * storage; no entry means BuildHouse. Each BuildingPlaced event from the CityIsland on the same
 * object advances the step when the building's type matches. The park step and QuitTutorial both
 * finish the tutorial and raise TutorialFinishedEvent. Update shows the shop arrow each time
 * HUDState is entered while the tutorial is unfinished.
 */
using System;
using UnityEngine;
using IXBERO.Core;
using IXBERO.Storage;

/// <summary>
/// OnBuildingPlaced advances with step + 1, so the steps must stay in sequence with Finished last.
/// </summary>
public enum CIGTutorialState
{
	BuildHouse,
	BuildFarm,
	BuildPark,
	Finished
}

/// <summary>
/// A new city's first steps: build a house, a farm, a park. Each step ends when a building of its
/// kind is placed; meanwhile the HUD arrow points at the shop button.
/// </summary>
public class CIGTutorialManager : MonoBehaviour
{
	public int shopButtonIndex;

	public event Action TutorialFinishedEvent;

	private bool _wasInHud;

	#region Public API
	public CIGTutorialState state
	{
		get
		{
			object value;
			// The step is stored by name, so a reordered enum still reads old saves. A stored name
			// that is not in the enum makes Enum.Parse throw.
			return Data.TryGetValue("State", out value) ? (CIGTutorialState)Enum.Parse(typeof(CIGTutorialState), (string)value) : CIGTutorialState.BuildHouse;
		}
		private set { Data["State"] = value.ToString(); }
	}

	public bool IsFinished
	{
		get { return state == CIGTutorialState.Finished; }
	}

	public void QuitTutorial()
	{
		if (!IsFinished)
		{
			Finish();
		}
	}
	#endregion

	private static System.Collections.Generic.Dictionary<string, object> Data
	{
		get { return Storage.Get(StorageLifecycle.Game).GetDictionary("Tutorial"); }
	}

	private void Start()
	{
		GetComponent<CityIsland>().BuildingPlaced += OnBuildingPlaced;
	}

	private void Update()
	{
		State current = SingletonMonobehaviour<PopupManager>.Instance.fsm.CurrentState;
		bool inHud = current is HUDState;
		// The arrow is shown only on the frame the HUD is entered, tracked by _wasInHud, so it
		// isn't requested again every frame.
		if (inHud && !_wasInHud && !IsFinished)
		{
			((HUDState)current).ShowArrowAboveButtonIndex(shopButtonIndex);
		}
		_wasInHud = inHud;
	}

	private void OnBuildingPlaced(CIGBuilding building)
	{
		CIGTutorialState step = state;
		if ((step == CIGTutorialState.BuildHouse && building is CIGResidentialBuilding) ||
			(step == CIGTutorialState.BuildFarm && building is CIGCommercialBuilding) ||
			(step == CIGTutorialState.BuildPark && building is CIGDecoration))
		{
			if (step == CIGTutorialState.BuildPark)
			{
				Finish();
			}
			else
			{
				state = step + 1;
			}
		}
	}

	private void Finish()
	{
		state = CIGTutorialState.Finished;
		if (TutorialFinishedEvent != null)
		{
			TutorialFinishedEvent();
		}
	}
}
