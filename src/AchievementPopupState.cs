using IXBEROEngine;
using UnityEngine;

/// <summary>
/// One achievement's progress, target and rewards; opening it marks its new level as seen.
/// </summary>
public class AchievementPopupState : PopupBaseState
{
    private CIGEnums.AchievementType _achievement;

    #region Public API

    public CIGEnums.AchievementType Achievement
    {
        get { return _achievement; }
        set
        {
            _achievement = value;
            string key = value.ToString();
            foreach (AchievementDefinition definition in GameObject.Find("/Island").GetComponent<AchievementManager>().Achievements)
            {
                if (definition.Key == key)
                {
                    ((AchievementPopupView)View).UpdateValues(definition);
                    definition.Shown = true;
                    return;
                }
            }
            Debug.LogWarningFormat("No achievement {0}", key);
        }
    }

    #endregion
}
