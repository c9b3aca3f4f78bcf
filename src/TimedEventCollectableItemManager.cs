/*
 * Counts collected event pickups, remembers which reward thresholds were claimed, and saves both
 * through the attached Serializing component while a timed event is active. After loading,
 * OnDeserialized builds one currency reward per event reward plus one building reward, each
 * starting from the loaded total and claimed state. CollectedItem raises the count, notifies the
 * rewards through RewardStepUpdated so they can unlock, and then saves. Rewards call
 * AddToClaimedList when they are collected, and every reward unlock is forwarded as this manager's
 * RewardUnlocked.
 */
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using IXBEROEngine;
using UnityEngine;

[RequireComponent(typeof(Serializing))]
public class TimedEventCollectableItemManager : SingletonMonobehaviour<TimedEventCollectableItemManager>
{
    public delegate void DeserializedEventHandler(List<TimedEventCurrencyCollectableReward> currencyCollectableRewards, TimedEventBuildingCollectableReward buildingCollectableReward);
    public DeserializedEventHandler Deserialized;

    public delegate void RewardUnlockedHandler();
    public event RewardUnlockedHandler RewardUnlocked;

    public delegate void UpdateRewardStepHandler(int amountCollected);
    public UpdateRewardStepHandler RewardStepUpdated;

    /// <summary>
    /// Claims are stored as click thresholds rather than reward indices, so rewards that share a
    /// threshold also share one claimed flag.
    /// </summary>
    public class RewardsClaimedList : StorableList<int> {}

    [SerializeField] private Serializing _serializing;

    private RewardsClaimedList _rewardsClaimedList = new RewardsClaimedList();

    private const string ExpirationDateKey = "expirationDate";
    private const string RewardsClaimedListKey = "rewardsClaimed";
    private const string CollectedEventItemsCountKey = "collectedEventItemsCount";
    private const string MaximumLevelReachedKey = "eventProgressMaximumLevelReached";

    private List<TimedEventCurrencyCollectableReward> _currencyCollectableRewards = new List<TimedEventCurrencyCollectableReward>();

    private TimedEventBuildingCollectableReward _buildingCollectableReward;

    private int _totalCollected;

    private void FireDeserialized(List<TimedEventCurrencyCollectableReward> currencyCollectableRewards, TimedEventBuildingCollectableReward buildingCollectableReward)
    {
        if (Deserialized != null)
        {
            Deserialized(currencyCollectableRewards, buildingCollectableReward);
        }
    }

    private void FireRewardStepUpdated(int amountCollected)
    {
        if (RewardStepUpdated != null)
        {
            RewardStepUpdated(amountCollected);
        }
    }

    private void FireRewardUnlocked()
    {
        if (RewardUnlocked != null)
        {
            RewardUnlocked();
        }
    }

    public bool ProgressMaximumLevelReached { get; set; }
    public int TotalCollected
    {
        get { return _totalCollected; }
    }

    public List<TimedEventCurrencyCollectableReward> CurrencyCollectableRewards
    {
        get
        {
            return _currencyCollectableRewards;
        }
    }

    public TimedEventBuildingCollectableReward BuildingCollectableReward
    {
        get
        {
            return _buildingCollectableReward;
        }
    }

    private void OnSerialize(Dictionary<string, object> values)
    {
        if (!SingletonMonobehaviour<TimedEventManager>.Instance.EventIsActive)
        {
            return;
        }

        // The event end is stored as ticks so that a later load can tell whether the saved
        // progress belongs to an event that has already ended.
        values[ExpirationDateKey] = SingletonMonobehaviour<TimedEventManager>.Instance.ActiveEvent.EndTime.Ticks;
        // This key is filled from the building reward's collected flag (the loaded flag while the
        // reward is not built yet), and on load it sets ProgressMaximumLevelReached.
        values[MaximumLevelReachedKey] = _buildingCollectableReward != null ? _buildingCollectableReward.Collected : ProgressMaximumLevelReached;
        values[CollectedEventItemsCountKey] = _totalCollected;
        values[RewardsClaimedListKey] = _rewardsClaimedList.ToStorage();
    }

    private void OnDeserialize(Dictionary<string, object> values)
    {
        var expDate = new System.DateTime(values.GetLong(ExpirationDateKey));
        // Saved progress is dropped when the stored end time has passed (compared with local time)
        // or no event is active. In that case a save is requested at once and none of the stored
        // values are loaded.
        if (expDate < System.DateTime.Now || !SingletonMonobehaviour<TimedEventManager>.Instance.EventIsActive)
        {
            _serializing.Serialize();
            return;
        }
        // The stored count is added to the current total rather than replacing it.
        _totalCollected += values.GetInt(CollectedEventItemsCountKey);

        object obj;
        if (values.TryGetValue(RewardsClaimedListKey, out obj) && obj is Dictionary<string, object>)
        {
            _rewardsClaimedList.FromStorage((Dictionary<string, object>)obj);
        }

        if (values.TryGetValue(MaximumLevelReachedKey, out obj) && obj is bool)
        {
            ProgressMaximumLevelReached = (bool)obj;
        }
    }

    private void OnDeserialized()
    {
        if (!SingletonMonobehaviour<TimedEventManager>.Instance.EventIsActive)
        {
            return;
        }

        var rewards = SingletonMonobehaviour<TimedEventManager>.Instance.ActiveEvent.Rewards;
        var rewardClicks = SingletonMonobehaviour<TimedEventManager>.Instance.ActiveEvent.RewardClicks;
        // Rewards and RewardClicks are paired by index, so RewardClicks must be at least as long
        // as Rewards. For example, clicks 10 and reward 500 give a 500 gold reward that unlocks
        // once the total reaches 10.
        for (int index = 0, length = rewards.Length; index < length; index++)
        {
            var reward = rewards[index];
            var rewardClick = rewardClicks[index];
            var collectableReward = new TimedEventCurrencyCollectableReward(rewardClick, _totalCollected, _rewardsClaimedList.Contains(rewardClick), reward, this);
            collectableReward.RewardUnlocked += OnRewardUnlocked;
            _currencyCollectableRewards.Add(collectableReward);
        }

        var rewardBuildingClicks = SingletonMonobehaviour<TimedEventManager>.Instance.ActiveEvent.RewardsBuildingClicks;
        // The building reward has its own threshold but checks the same claimed list.
        _buildingCollectableReward = new TimedEventBuildingCollectableReward(rewardBuildingClicks, _totalCollected, _rewardsClaimedList.Contains(rewardBuildingClicks), SingletonMonobehaviour<TimedEventManager>.Instance.ActiveEvent.RewardsBuilding, this);
        _buildingCollectableReward.RewardUnlocked += OnRewardUnlocked;

        FireDeserialized(_currencyCollectableRewards, _buildingCollectableReward);
    }

    public void CollectedItem()
    {
        // Each pickup adds one to the total. Every reward built in OnDeserialized recomputes its
        // unlock state from the new total before the save.
        _totalCollected++;
        FireRewardStepUpdated(_totalCollected);
        _serializing.Serialize();
    }

    public void AddToClaimedList(TimedEventCollectableReward reward)
    {
        // Duplicate claims are ignored, and a save happens only when the list actually changes.
        if (!_rewardsClaimedList.Contains(reward.Clicks))
        {
            _rewardsClaimedList.Add(reward.Clicks);
            _serializing.Serialize();
        }
    }

    private void OnRewardUnlocked()
    {
        FireRewardUnlocked();
    }
}
