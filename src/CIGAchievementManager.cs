/*
 * Extends the base achievement manager with lookups by enum, a counter of played minutes and the
 * handling of each reached level. Start subscribes to AchievementLevelReached and starts the
 * counter. On each reached level, that level's reward is paid through the game state and a reward
 * popup is requested for the definition and level.
 */
using System.Collections;
using UnityEngine;
using IXBERO.Core;
using IXBEROEngine;

/// <summary>
/// The game's achievements: typed access to each definition, the reward and the reward popup when
/// a level is reached, and the played minutes.
/// </summary>
public class CIGAchievementManager : AchievementManager
{
	/// <summary>
	/// Keeps the level that was reached when the event fired, together with its definition, for the
	/// reward popup.
	/// </summary>
	public class UnlockedAchievement
	{
		public AchievementDefinition Definition { get; private set; }
		public int Level { get; private set; }

		public UnlockedAchievement(AchievementDefinition definition, int level)
		{
			Definition = definition;
			Level = level;
		}
	}

	#region Public API

	public AchievementDefinition Buildings { get { return Get(CIGEnums.AchievementType.Buildings); } }
	public AchievementDefinition Population { get { return Get(CIGEnums.AchievementType.Population); } }
	public AchievementDefinition Employees { get { return Get(CIGEnums.AchievementType.Employees); } }
	public AchievementDefinition Expansions { get { return Get(CIGEnums.AchievementType.Expansions); } }
	public AchievementDefinition CitizenGifts { get { return Get(CIGEnums.AchievementType.CitizenGifts); } }
	public AchievementDefinition CitizenSmiles { get { return Get(CIGEnums.AchievementType.CitizenSmiles); } }
	public AchievementDefinition MinutesPlayed { get { return Get(CIGEnums.AchievementType.MinutesPlayed); } }
	public AchievementDefinition Remove_Rocks { get { return Get(CIGEnums.AchievementType.Remove_Rocks); } }
	public AchievementDefinition Speedups { get { return Get(CIGEnums.AchievementType.Speedups); } }
	public AchievementDefinition Upgrades { get { return Get(CIGEnums.AchievementType.Upgrades); } }

	public AchievementDefinition Get(CIGEnums.AchievementType type)
	{
		// The lookup matches the enum member's name against each definition's Key, so keys must
		// spell the member exactly. With no match it returns null, which the typed properties pass
		// on.
		string key = type.ToString();
		foreach (AchievementDefinition achievement in Achievements)
		{
			if (achievement.Key == key)
			{
				return achievement;
			}
		}
		return null;
	}

	#endregion

	protected virtual void Start()
	{
		AchievementLevelReached += OnAchievementLevelReached;
		StartCoroutine(CountMinutesPlayed());
	}

	private IEnumerator CountMinutesPlayed()
	{
		while (true)
		{
			// WaitForSeconds uses scaled time, so a time scale of zero stops the count. The loop
			// also stops if this component's object is deactivated.
			yield return new WaitForSeconds(60f);
			MinutesPlayed.Add(1);
		}
	}

	private void OnAchievementLevelReached(AchievementDefinition achievement, int level)
	{
		UnlockedAchievement unlocked = new UnlockedAchievement(achievement, level);
		AchievementLevel reached = achievement.GetLevel(level);
		// A level the definition doesn't return pays nothing, but the popup is still requested.
		if (reached != null)
		{
			GameState.InstanceAs<CIGGameState>().EarnCurrencies(reached.Reward);
		}
		// The callback receives the popup's state and hands it the reached achievement and level.
		SingletonMonobehaviour<PopupManager>.Instance.RequestPopup<ReceiveRewardPopupState>(state => ((ReceiveRewardPopupState)state).Achievement = unlocked);
	}
}
