/*
 * Popup state that passes an unlocked achievement or a currency reward on to its view for display.
 */
using UnityEngine;
using IXBEROEngine;

public class ReceiveRewardPopupState : PopupBaseState
{
    private CIGAchievementManager.UnlockedAchievement achievement;

    public CIGAchievementManager.UnlockedAchievement Achievement
    {
        get
        {
            return achievement;
        }
        set
        {
            achievement = value;
            // A null value is still stored but only logs a warning; the view is updated only for
            // non-null values.
            if (value != null)
            {
                ((ReceiveRewardPopupView)View).UpdateValues(value);
            }
            else
            {
                Debug.LogWarning("AchievementDefinition is null");
            }
        }
    }

    public void SetCurrencyReward(Currencies currencies)
    {
        ((ReceiveRewardPopupView)View).SetCurrencyReward(currencies);
    }
}
