/*
 * Drives the progress popup of the active timed event. Init adds reward step markers along the
 * progress bar from the collectable manager's rewards. If those rewards are not loaded yet, it
 * waits for the manager's Deserialized event instead. Init also sets the gift and special-building
 * images and resets the buttons. Enter refreshes the bar fill and the building reward's button and
 * collected marker. Init does nothing when no event is active.
 */
using IXBERO.Core;
using IXBERO.Storage;
using IXBEROEngine;
using System.Collections.Generic;
using UnityEngine;

public class TimedEventProgressPopupState : PopupBaseState
{
	[SerializeField]
	private TimedEventMovingObjectManager _movingObjectManager;

	private TimedEventProgressPopupView _popupView;

	private GameObject _specialBuildingReward;

	private void OnDestroy()
	{
		if (SingletonMonobehaviour<TimedEventCollectableItemManager>.IsAvailable)
		{
			// Removes the handler Init may have added; the IsAvailable check avoids touching a
			// manager that is already gone.
			SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.Deserialized -= CreateRewardSteps;
		}
	}

	public override void Init()
	{
		base.Init();
		if (!SingletonMonobehaviour<TimedEventManager>.Instance.EventIsActive)
		{
			return;
		}
		// Rewards count as not loaded when the currency list is empty or the building reward is
		// null. The handler then stays attached until OnDestroy.
		if (SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.CurrencyCollectableRewards.Count == 0 || SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.BuildingCollectableReward == null)
		{
			SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.Deserialized += CreateRewardSteps;
		}
		else
		{
			CreateRewardSteps(SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.CurrencyCollectableRewards, SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.BuildingCollectableReward);
		}
		_popupView = (TimedEventProgressPopupView)View;
		// The reward building's SpriteRenderer sprite becomes the special-building image.
		_specialBuildingReward = SingletonMonobehaviour<BuildingManager>.Instance.GetBuilding(SingletonMonobehaviour<TimedEventManager>.Instance.ActiveEvent.RewardsBuilding);
		_popupView.SetGiftIconSprite(SingletonMonobehaviour<TimedEventManager>.Instance.ActiveEvent.UIAtlas, SingletonMonobehaviour<TimedEventManager>.Instance.ActiveEvent.GiftIconSprite);
		_popupView.SetSpecialBuildingSprite(_specialBuildingReward.GetComponent<SpriteRenderer>().sprite);
		// Starts from the disabled look; Enter sets the real state each time the popup opens.
		_popupView.DisableCollectSpecialBuildingButton();
		_popupView.DisableBuildingCollectedSprite();
		_popupView.SetOriginalView();
	}

	public override void Enter(State oldState, bool openView)
	{
		base.Enter(oldState, openView);
		TimedEventBuildingCollectableReward buildingCollectableReward = SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.BuildingCollectableReward;
		// The float cast keeps the fraction, so 45 collected of 150 required clicks fills 0.3 of
		// the bar.
		float barPercentage = (float)SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.TotalCollected / buildingCollectableReward.Clicks;
		// The manager's maximum-level flag is refreshed from the building reward's unlocked state
		// on each entry.
		SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.ProgressMaximumLevelReached = buildingCollectableReward.Unlocked;
		_popupView.UpdateProgressBar(barPercentage);
		// The collect button shows only while the building is unlocked but not yet collected;
		// after collection the collected sprite shows instead.
		_popupView.SetBuildingRewardButtonActive(buildingCollectableReward.Unlocked && !buildingCollectableReward.Collected);
		_popupView.SetBuildingCollectedSpriteActive(buildingCollectableReward.Collected);
	}

	private void CreateRewardSteps(List<TimedEventCurrencyCollectableReward> currencyRewards, TimedEventBuildingCollectableReward buildingReward)
	{
		foreach (TimedEventCurrencyCollectableReward currencyReward in currencyRewards)
		{
			// Each currency reward is placed by its clicks relative to the building's, so 50 of
			// 200 clicks puts the step a quarter along the bar.
			float barPercentage = (float)currencyReward.Clicks / buildingReward.Clicks;
			((TimedEventProgressPopupView)View).CreateRewardStep(barPercentage, currencyReward);
		}
	}
}
