/*
 * Fills the level-up popup. It shows up to two buildings whose unlock level equals the new level,
 * or the currency reward when no building unlocks. The level is stored so that Leave can pass it
 * to CrashWatchingInterstitialManager.
 */
using UnityEngine;
using IXBERO.Core;

using IXBEROEngine;

public class LevelUpPopupState : PopupBaseState
{
    /// <summary>
    /// Level from the last UpdateElements call, passed on in Leave. It stays 0 if UpdateElements
    /// never ran.
    /// </summary>
    private int _level;

    public const int MAX_VISIBLE_NEWLY_UNLOCKED_BUILDINGS = 2;

    private const string ReachedLevelKey = "you_have_reached_level";
    private const string RewardReceivedKey = "reward_you_have_received";
    private const string CashKey = "cash";

    public override void Leave(State newState)
    {
        base.Leave(newState);

        Singleton<CrashWatchingInterstitialManager>.Instance.OnLevelUp(_level, false);
    }

    public void UpdateElements(int level, Currencies reward)
    {
        _level = level;

        CIGBuilding building1 = null;
        CIGBuilding building2 = null;

        var all = SingletonMonobehaviour<BuildingManager>.Instance.AllBuildings;
        var foundExceedingLevelUnlockCount = false;
        var n = all.Length;
        // Takes the first two buildings in AllBuildings order whose unlockLevel equals the level
        // and stops after the second. For example, if three buildings unlock at level 5, only the
        // first two are shown.
        for (var i = 0; i < n && !foundExceedingLevelUnlockCount; i++)
        {
            if (all[i].unlockLevel == level)
            {
                if (building1 == null)
                {
                    building1 = all[i];
                }
                else if (building2 == null)
                {
                    building2 = all[i];
                    foundExceedingLevelUnlockCount = true;
                }
            }
        }

        // building2 is set only after building1, so this branch means no building unlocks at this
        // level. Gold above 0 shows the diamond amount with "gold_pack1"; otherwise the cash
        // amount is shown, even when it is 0.
        if (building1 == null && building2 == null)
        {
            if (reward.GetValue("Gold") > 0)
            {
                ((LevelUpPopupView)View).ShowCurrency(
                    level.ToString(),
                    string.Format(Localization.Get(ReachedLevelKey), level),
                    Localization.Get(RewardReceivedKey),
                    string.Format("{0} {1}!", Formatter.GameCurrency(reward.GetValue("Gold")), Localization.Get("diamonds")),
                    "gold_pack1");
            }
            else
            {
                ((LevelUpPopupView)View).ShowCurrency(
                    level.ToString(),
                    string.Format(Localization.Get(ReachedLevelKey), level),
                    Localization.Get(RewardReceivedKey),
                    string.Format("{0} {1}!", Formatter.GameCurrency(reward.GetValue("Cash")), Localization.Get(CashKey)),
                    CashKey);
            }
        }
        else
        {
            ((LevelUpPopupView)View).ShowBuildings(
                level.ToString(),
                string.Format(Localization.Get(ReachedLevelKey), level),
                string.Format(Localization.Get("you_have_received"), CIGUtilities.LocalizedString(reward)),
                Localization.Get("you_have_unlocked"),
                building1.GetComponent<SpriteRenderer>().sprite,
                building1.LocalName,
                building2 != null ? building2.GetComponent<SpriteRenderer>().sprite : null,
                building2 != null ? building2.LocalName : null);
        }
    }
}
