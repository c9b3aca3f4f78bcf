/*
 * Fills one list row from an achievement definition, showing either a maxed-out state or the
 * progress toward the current level's target and that level's reward.
 */
using IXBEROEngine;
using UnityEngine;

/// <summary>
/// One row of the achievements list: icon, title for the next target, progress and its reward.
/// </summary>
public class AchievementItem : MonoBehaviour
{
    public UILabel TitleLabel;
    public UISprite IconSprite;
    public UIProgressBar ProgressBar;
    public UILabel ProgressLabel;
    public UILabel RewardLabel;

    #region Public API

    public void UpdateValues(AchievementDefinition achievement)
    {
        IconSprite.spriteName = achievement.SpriteName;
        // Once Level reaches Levels.Count there is no next target: the plural title is formatted
        // with an empty argument and no reward shows.
        if (achievement.Level >= achievement.Levels.Count)
        {
            TitleLabel.text = string.Format(Localization.Get(achievement.TitlePlural), string.Empty);
            ProgressBar.value = 1f;
            ProgressLabel.text = Localization.Get("maxed_out");
            RewardLabel.text = string.Empty;
            return;
        }
        float value = achievement.ScaledValue;
        float target = achievement.ScaledTarget(achievement.Level);
        TitleLabel.text = string.Format(Localization.Get(CIGUtilities.IsSingular(target) ? achievement.TitleSingular : achievement.TitlePlural), target);
        ProgressBar.value = value / target;
        // Both numbers are floored. For example, a value of 7.5 against a target of 10 gives a bar
        // at 0.75 and the label 7/10.
        ProgressLabel.text = string.Format("{0}/{1}", Mathf.Floor(value), Mathf.Floor(target));
        // The same Level index chooses both the target and the reward, so the reward shown is the
        // one for reaching that target.
        RewardLabel.text = achievement.Levels[achievement.Level].Reward.LocalizedString();
    }

    #endregion
}
