/*
 * Attaches itself to each definition on first use, so value, mark and active changes call back
 * into this manager. It then saves that definition's state into the in-memory Game storage, raises
 * its events, and keeps a sorted copy of the list current. Storage.SaveAll is what writes that
 * state to disk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXBERO.Storage;

namespace IXBEROEngine
{
	/// <summary>
	/// Holds the achievement definitions (set by the host), keeps their progress in Game storage and
	/// tells listeners when a level is reached, a mark changes, or the order or active set changes.
	/// </summary>
	public class AchievementManager : MonoBehaviour
	{
		private const string StorageKey = "Achievements";

		[SerializeField]
		private List<AchievementDefinition> _achievements = new List<AchievementDefinition>();

		public event Action AchievementOrderChanged;
		public event Action<AchievementDefinition> AchievementShownChanged;
		public event Action<IEnumerable<AchievementDefinition>> AchievementsActiveChanged;
		public event Action<AchievementDefinition, int> AchievementLevelReached;

		private List<AchievementDefinition> _sorted;

		#region Public API
		/// <summary>
		/// The definitions (set by the scene), with their saved progress.
		/// </summary>
		public List<AchievementDefinition> Achievements
		{
			get
			{
				// The first read loads saved progress and builds the sorted list; a null _sorted
				// means this has not happened yet.
				if (_sorted == null)
				{
					Load();
				}
				return _achievements;
			}
			set
			{
				_achievements = value;
				// Clearing _sorted makes the next read load saved progress into the new
				// definitions and attach this manager to them.
				_sorted = null;
			}
		}

		/// <summary>
		/// Active first, then unfinished ones, nearest to their next level first.
		/// </summary>
		public List<AchievementDefinition> SortedAchievements
		{
			get
			{
				if (_sorted == null)
				{
					Load();
				}
				return _sorted;
			}
		}
		#endregion

		private void Load()
		{
			Dictionary<string, object> saved = Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey);
			foreach (AchievementDefinition achievement in _achievements)
			{
				// Until this runs, a definition has no manager, so changing its Value raises no
				// events and saves nothing.
				achievement.manager = this;
				object values;
				if (saved.TryGetValue(achievement.Key, out values))
				{
					// A definition with no saved entry keeps the values it was set up with.
					achievement.Deserialize((Dictionary<string, object>)values);
				}
			}
			_sorted = Sort();
		}

		internal void OnValueChanged(AchievementDefinition achievement, List<int> reachedLevels)
		{
			Save(achievement);
			// One event for each level passed, lowest first. For example, with targets 100, 250
			// and 1000, a jump from 0 to 500 reports levels 0 and 1.
			foreach (int level in reachedLevels)
			{
				if (AchievementLevelReached != null)
				{
					AchievementLevelReached(achievement, level);
				}
			}
			// The definition set its own Shown mark to false when it reached a level, bypassing
			// the Shown setter, so the event is raised here.
			if (reachedLevels.Count > 0 && AchievementShownChanged != null)
			{
				AchievementShownChanged(achievement);
			}
			List<AchievementDefinition> sorted = Sort();
			bool changed = false;
			for (int i = 0; i < sorted.Count; i++)
			{
				// Compares the new order with the old one place by place; AchievementOrderChanged
				// fires only when some place holds a different definition.
				changed |= sorted[i] != _sorted[i];
			}
			_sorted = sorted;
			if (changed && AchievementOrderChanged != null)
			{
				AchievementOrderChanged();
			}
		}

		internal void OnShownChanged(AchievementDefinition achievement)
		{
			Save(achievement);
			if (AchievementShownChanged != null)
			{
				AchievementShownChanged(achievement);
			}
		}

		internal void FireAchievementsActiveChanged(IEnumerable<AchievementDefinition> changed)
		{
			foreach (AchievementDefinition achievement in changed)
			{
				Save(achievement);
			}
			// Re-sorts so active ones come first again, but does not raise
			// AchievementOrderChanged.
			_sorted = Sort();
			if (AchievementsActiveChanged != null)
			{
				AchievementsActiveChanged(changed);
			}
		}

		private void Save(AchievementDefinition achievement)
		{
			// Replaces that definition's whole entry; GetDictionary creates the "Achievements"
			// dictionary if it is missing.
			Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey)[achievement.Key] = achievement.Serialize();
		}

		private List<AchievementDefinition> Sort()
		{
			List<AchievementDefinition> sorted = new List<AchievementDefinition>(_achievements);
			sorted.Sort((a, b) =>
			{
				if (a.IsActive != b.IsActive)
				{
					return a.IsActive ? -1 : 1;
				}
				bool aDone = a.Level >= a.Levels.Count;
				bool bDone = b.Level >= b.Levels.Count;
				if (aDone != bDone)
				{
					return aDone ? 1 : -1;
				}
				int byProgress = b.Progress.CompareTo(a.Progress);
				// Definitions with equal progress keep their order in _achievements. For example,
				// at Progress 0.5 and 0.8 the 0.8 one comes first.
				return byProgress != 0 ? byProgress : _achievements.IndexOf(a).CompareTo(_achievements.IndexOf(b));
			});
			return sorted;
		}
	}
}
