/// <summary>
/// Base for a reward that unlocks when a click threshold is reached. Its constructor subscribes to
/// the manager's step updates; each update recomputes the unlock state, and RewardUnlocked is
/// raised on the first unlock. Collect runs the subclass payout only when the reward is unlocked
/// and not yet collected. The subclass must then call CollectComplete, which marks the reward
/// collected and records the claim with the manager.
/// </summary>
public abstract class TimedEventCollectableReward
{
    public delegate void RewardUnlockedHandler();
    public event RewardUnlockedHandler RewardUnlocked;

    private void FireRewardUnlocked()
    {
        if (RewardUnlocked != null)
        {
            RewardUnlocked();
        }
    }

    private TimedEventCollectableItemManager _collectableManager;

    private int _clicks;
    public int Clicks { get { return _clicks; } }

    private bool _unlocked;
    public bool Unlocked { get { return _unlocked; } }

    private bool _collected;
    public bool Collected { get { return _collected; } }

    private bool _rewardUnlockedEventFired;

    public TimedEventCollectableReward(int clicks, int currentAmount, bool collected, TimedEventCollectableItemManager collectableManager)
    {
        _clicks = clicks;
        // For example, a threshold of 50 with 50 items already collected starts unlocked, and no
        // unlock event will follow.
        _unlocked = currentAmount >= clicks;
        _collected = collected;
        _rewardUnlockedEventFired = _unlocked;
        _collectableManager = collectableManager;
        _collectableManager.RewardStepUpdated += OnRewardStepUpdated;
    }

    private void OnRewardStepUpdated(int currentAmount)
    {
        _unlocked = currentAmount >= _clicks;
        // The unlock event fires at most once per instance; a reward that was already unlocked at
        // creation does not fire it.
        if (_unlocked && !_rewardUnlockedEventFired)
        {
            FireRewardUnlocked();
            _rewardUnlockedEventFired = true;
        }
    }

    public void Collect()
    {
        if (_unlocked && !_collected)
        {
            CollectReward();
        }
    }

    protected abstract void CollectReward();

    protected void CollectComplete()
    {
        _collected = true;
        _collectableManager.AddToClaimedList(this);
    }
}
