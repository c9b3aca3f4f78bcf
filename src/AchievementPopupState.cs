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
            AchievementDefinition definition = GameObject.Find("/Island").GetComponent<CIGAchievementManager>().Get(value);
            if (definition == null)
            {
                Debug.LogWarningFormat("No achievement {0}", value);
                return;
            }
            ((AchievementPopupView)View).UpdateValues(definition);
            definition.Shown = true;
        }
    }

    #endregion
}
