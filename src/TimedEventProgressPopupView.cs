using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// The timed event's progress: a bar with a gold reward step at each step's share of the clicks,
/// and the special building at its end with its collect button.
/// </summary>
public class TimedEventProgressPopupView : PopupBaseView
{
    [SerializeField] private UIProgressBar _progressBar;
    [SerializeField] private float _barLength = 600f;
    [SerializeField] private GameObject _rewardStepPrefab;
    [SerializeField] private GameObject _rewardStepParent;
    [SerializeField] private UISprite _giftIcon;
    [SerializeField] private UI2DSprite _specialBuildingSprite;
    [SerializeField] private UIButton _collectSpecialBuildingButton;
    [SerializeField] private GameObject _buildingCollectedSprite;

    private readonly List<TimedEventRewardStep> _steps = new List<TimedEventRewardStep>();

    #region Public API

    public override void Open()
    {
        base.Open();
        foreach (TimedEventRewardStep step in _steps)
            step.UpdateStepObject();
    }

    public void SetGiftIconSprite(UIAtlas atlas, string spriteName)
    {
        _giftIcon.atlas = atlas;
        _giftIcon.spriteName = spriteName;
    }

    public void SetSpecialBuildingSprite(Sprite sprite)
    {
        _specialBuildingSprite.sprite2D = sprite;
    }

    public void DisableCollectSpecialBuildingButton()
    {
        SetBuildingRewardButtonActive(false);
    }

    public void DisableBuildingCollectedSprite()
    {
        SetBuildingCollectedSpriteActive(false);
    }

    /// <summary>The look before any progress: an empty bar.</summary>
    public void SetOriginalView()
    {
        _progressBar.value = 0f;
    }

    public void UpdateProgressBar(float value)
    {
        _progressBar.value = Mathf.Clamp01(value);
    }

    public void SetBuildingRewardButtonActive(bool active)
    {
        _collectSpecialBuildingButton.gameObject.SetActive(active);
    }

    public void SetBuildingCollectedSpriteActive(bool active)
    {
        _buildingCollectedSprite.SetActive(active);
    }

    /// <summary>Places a step on the bar at barPercentage (0 = start, 1 = the building).</summary>
    public void CreateRewardStep(float barPercentage, TimedEventCurrencyCollectableReward reward)
    {
        GameObject stepObject = NGUITools.AddChild(_rewardStepParent, _rewardStepPrefab);
        stepObject.name = "Step" + _steps.Count;
        stepObject.transform.localPosition = new Vector3(Mathf.Clamp01(barPercentage) * _barLength, 0f, 0f);
        TimedEventRewardStep step = stepObject.GetComponent<TimedEventRewardStep>();
        step.Init(reward);
        step.UpdateStepObject();
        _steps.Add(step);
    }

    /// <summary>The popup closes first; then the building is placed (confirmed with OK on the island).</summary>
    public void OnCollectSpecialBuildingClicked()
    {
        if (PopupState.Closed)
            return;
        PopupState.ClosePopup(() => SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.BuildingCollectableReward.Collect());
    }

    #endregion
}
