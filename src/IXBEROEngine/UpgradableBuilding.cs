/*
 * A grid tile that gains levels through timed upgrades. BeginUpgrade sets the timer to
 * UpgradeDuration, and Update subtracts ElapsedTime each frame. CompleteUpgrade then passes
 * control to OnUpgradeCompleted, which raises the level and refreshes CanUpgrade and the level
 * icon. The level, the upgrade flag and the remaining time round-trip through OnSerialize and
 * OnDeserialize.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IXBEROEngine
{
	/// <summary>
	/// A tile with levels 0..maximumLevel. An upgrade takes UpgradeDuration seconds of city time
	/// (ElapsedTime), then OnUpgradeCompleted raises CurrentLevel. levelIcon shows unless hidden.
	/// </summary>
	public class UpgradableBuilding : GridTile
	{
		public int maximumLevel = 5;
		public double upgradeTime = 60;
		public GameObject levelIcon;

		/// <summary>
		/// Static, so one setting covers all buildings; SetLevelIconsHidden refreshes only the
		/// buildings in the grid it is given.
		/// </summary>
		private static bool _levelIconsHidden;
		private double _upgradeTimeLeft;

		#region Public API
		public static bool LevelIconsHidden
		{
			get { return _levelIconsHidden; }
		}

		public static void SetLevelIconsHidden(bool hidden, Grid grid)
		{
			_levelIconsHidden = hidden;
			foreach (GridTile tile in grid.Tiles)
			{
				UpgradableBuilding building = tile as UpgradableBuilding;
				if (building != null)
				{
					building.UpdateLevelIcon();
				}
			}
		}

		public int CurrentLevel { get; protected set; }

		public bool IsUpgrading { get; private set; }

		public bool CanUpgrade { get; private set; }

		public double UpgradeTimeLeft
		{
			get { return IsUpgrading ? _upgradeTimeLeft : 0; }
		}

		public virtual double UpgradeDuration
		{
			// Grows linearly with the level: with upgradeTime 60, level 0 takes 60 seconds and
			// level 2 takes 180.
			get { return upgradeTime * (CurrentLevel + 1); }
		}

		public virtual Currencies UpgradeCost
		{
			get { return Currencies.Zero; }
		}

		public void CheckUpgradePossible()
		{
			// CanUpgrade is a cached copy and changes only through this call.
			CanUpgrade = UpgradePossible;
			UpdateLevelIcon();
		}

		public void FinishUpgradeNow()
		{
			if (IsUpgrading)
			{
				_upgradeTimeLeft = 0;
				CompleteUpgrade();
			}
		}
		#endregion

		protected virtual bool UpgradePossible
		{
			get { return state == BuildingState.Normal && !IsUpgrading && CurrentLevel < maximumLevel; }
		}

		/// <summary>
		/// City seconds that passed this frame.
		/// </summary>
		protected virtual float ElapsedTime
		{
			get { return Time.deltaTime; }
		}

		protected void BeginUpgrade()
		{
			IsUpgrading = true;
			_upgradeTimeLeft = UpgradeDuration;
			CheckUpgradePossible();
		}

		protected virtual void Update()
		{
			// A building that is off the grid keeps its remaining time frozen.
			if (IsUpgrading && grid != null)
			{
				_upgradeTimeLeft -= ElapsedTime;
				if (_upgradeTimeLeft <= 0)
				{
					CompleteUpgrade();
				}
			}
		}

		protected virtual void OnUpgradeCompleted(double upgradedTime)
		{
			CurrentLevel++;
			CheckUpgradePossible();
		}

		protected void UpdateLevelIcon()
		{
			if (levelIcon != null)
			{
				levelIcon.SetActive(!_levelIconsHidden && state == BuildingState.Normal);
			}
		}

		protected override void OnSerialize(Dictionary<string, object> values)
		{
			base.OnSerialize(values);
			values["level"] = CurrentLevel;
			values["upgrading"] = IsUpgrading;
			values["upgradeTimeLeft"] = (decimal)_upgradeTimeLeft;
		}

		protected override void OnDeserialize(Dictionary<string, object> values)
		{
			base.OnDeserialize(values);
			CurrentLevel = System.Convert.ToInt32(values["level"]);
			// Every key must be present, and upgrading must be a boxed bool. Convert accepts any
			// numeric type for the other two values, such as the decimal that OnSerialize writes.
			IsUpgrading = (bool)values["upgrading"];
			_upgradeTimeLeft = System.Convert.ToDouble(values["upgradeTimeLeft"]);
		}

		private void CompleteUpgrade()
		{
			IsUpgrading = false;
			// The remaining time is zero or negative here, so the argument is the moment the timer
			// ran out: Time.time 100 with -0.02 left gives 99.98.
			OnUpgradeCompleted(Time.time + _upgradeTimeLeft);
		}
	}
}
