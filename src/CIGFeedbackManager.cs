/*
 * Runs a coroutine that ticks once a second, ends vehicle missions past their end time and, every
 * _secondsBetweenMissions, puts one balloon on a free vehicle. Vehicles add themselves to the
 * shared _vehicles list on Start and leave it when destroyed. A click on a vehicle passes it to
 * its balloon's OnIconClicked. The diamond balloon's timer is restarted on Start, on its clicks,
 * and when its mission expires unclicked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IXBERO.Core;

/// <summary>
/// Gives the island's vehicles balloon missions: now and then a free vehicle carries one of the
/// available balloons; a click on it runs the balloon's reward, and an unclicked one flies off.
/// </summary>
public class CIGFeedbackManager : SingletonMonobehaviour<CIGFeedbackManager>
{
	/// <summary>
	/// A vehicle on the island that can carry a balloon.
	/// </summary>
	public class VehicleWithMission : MonoBehaviour
	{
		[SerializeField]
		private GameObject _balloon;

		public GameObject Vehicle
		{
			get { return gameObject; }
		}

		public CIGSpeechBalloon Mission { get; private set; }

		public float MissionEndTime { get; private set; }

		public void SetMission(CIGSpeechBalloon mission, float endTime)
		{
			Mission = mission;
			MissionEndTime = endTime;
			_balloon.SetActive(mission != null);
		}

		private void Start()
		{
			// Registration runs in the vehicle's Start, so the manager instance must already exist
			// by then.
			CIGFeedbackManager.Instance._vehicles.Add(this);
		}

		private void OnDestroy()
		{
			if (CIGFeedbackManager.IsAvailable)
			{
				CIGFeedbackManager.Instance._vehicles.Remove(this);
			}
		}

		private void OnMouseUpAsButton()
		{
			if (Mission != null)
			{
				Mission.OnIconClicked(this);
			}
		}
	}

	[SerializeField]
	private CIGSmileBalloon _smileBalloon = new CIGSmileBalloon();

	[SerializeField]
	private CIGXPBalloon _xpBalloon = new CIGXPBalloon();

	[SerializeField]
	private CIGGiftBalloon _giftBalloon = new CIGGiftBalloon();

	[SerializeField]
	private CIGCashBalloon _cashBalloon = new CIGCashBalloon();

	[SerializeField]
	private CIGDiamondBalloon _diamondBalloon = new CIGDiamondBalloon();

	[SerializeField]
	private float _secondsBetweenMissions = 15f;

	[SerializeField]
	private float _missionSeconds = 60f;

	[SerializeField]
	private int _maxMissions = 3;

	private readonly List<VehicleWithMission> _vehicles = new List<VehicleWithMission>();
	private CIGSpeechBalloon[] _balloons;

	#region Public API

	public void EndMission(VehicleWithMission mission)
	{
		mission.SetMission(null, 0f);
	}

	public void OnDiamondBalloonClicked()
	{
		_diamondBalloon.StartTimer(true);
	}

	#endregion

	private void Start()
	{
		_balloons = new CIGSpeechBalloon[] { _smileBalloon, _xpBalloon, _giftBalloon, _cashBalloon, _diamondBalloon };
		foreach (CIGSpeechBalloon balloon in _balloons)
		{
			balloon.Start(this);
		}
		_diamondBalloon.StartTimer(false);
		StartCoroutine(MissionLoop());
	}

	private IEnumerator MissionLoop()
	{
		float nextMission = Time.time + _secondsBetweenMissions;
		while (true)
		{
			yield return new WaitForSeconds(1f);
			EndExpiredMissions();
			// The time is checked only on whole one-second ticks, so with 15 seconds between
			// missions a mission starts on the first tick at or after 15 s, and the next interval
			// counts from that tick.
			if (Time.time >= nextMission)
			{
				nextMission = Time.time + _secondsBetweenMissions;
				StartMission();
			}
		}
	}

	private void EndExpiredMissions()
	{
		// ToArray iterates over a copy, so the list can change without breaking the loop.
		foreach (VehicleWithMission vehicle in _vehicles.ToArray())
		{
			if (vehicle.Mission != null && Time.time >= vehicle.MissionEndTime)
			{
				// An expired diamond mission clears CanShowDiamond before its timer restarts.
				if (vehicle.Mission == _diamondBalloon)
				{
					_diamondBalloon.CanShowDiamond = false;
					_diamondBalloon.StartTimer(false);
				}
				EndMission(vehicle);
			}
		}
	}

	private void StartMission()
	{
		List<VehicleWithMission> free = new List<VehicleWithMission>();
		List<CIGSpeechBalloon> candidates = new List<CIGSpeechBalloon>(_balloons);
		foreach (VehicleWithMission vehicle in _vehicles)
		{
			if (vehicle.Mission == null)
			{
				free.Add(vehicle);
			}
			else
			{
				// A balloon already on a vehicle is dropped from the candidates, so the same
				// balloon never rides two vehicles at once.
				candidates.Remove(vehicle.Mission);
			}
		}
		candidates.RemoveAll(balloon => !balloon.IsAvailable);
		// Busy vehicles are _vehicles.Count - free.Count: with 5 vehicles and 2 free, 3 are busy,
		// which reaches the default _maxMissions of 3, so nothing starts.
		if (free.Count == 0 || candidates.Count == 0 || _vehicles.Count - free.Count >= _maxMissions)
		{
			return;
		}
		// Integer Random.Range excludes its upper bound, so any index from 0 to Count - 1 can be
		// picked.
		VehicleWithMission chosen = free[Random.Range(0, free.Count)];
		CIGSpeechBalloon mission = candidates[Random.Range(0, candidates.Count)];
		chosen.SetMission(mission, Time.time + _missionSeconds);
		Debug.Log(string.Format("Balloon {0} on {1}", mission.MissionType, chosen.name));
	}
}
