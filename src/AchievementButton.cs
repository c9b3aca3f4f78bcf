using UnityEngine;

/// <summary>
/// A HUD achievement button: which achievement it opens and the mark for a level not yet seen.
/// Its tap goes to HUDView.
/// </summary>
public class AchievementButton : MonoBehaviour
{
    public CIGEnums.AchievementType Achievement;

    [SerializeField] private GameObject _mark;
    [SerializeField] private TweenScale _markTween;

    #region Public API

    public GameObject LocalGO
    {
        get { return gameObject; }
    }

    /// <summary>Animated: the mark pops in (a live change rather than the start-up state).</summary>
    public void SetMark(bool mark, bool animated)
    {
        _mark.SetActive(mark);
        if (mark && animated)
            _markTween.PlayForward();
    }

    #endregion
}
