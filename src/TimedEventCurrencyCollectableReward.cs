/*
 * Gold reward tied to a click threshold. Collecting it earns the stored amount as "Gold" currency
 * and then completes the claim in the base class.
 */
using IXBERO.Core;
using IXBEROEngine;

public class TimedEventCurrencyCollectableReward : TimedEventCollectableReward
{
    private int _rewardValue;
    public int RewardValue { get { return _rewardValue; } }

    public TimedEventCurrencyCollectableReward(int clicks, int currentAmount, bool collected, int rewardValue, TimedEventCollectableItemManager collectableManager) : base(clicks, currentAmount, collected, collectableManager)
    {
        _rewardValue = rewardValue;
    }

    protected override void CollectReward()
    {
        SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().EarnCurrencies(new Currencies("Gold", _rewardValue));
        // Called after earning so that the claim is recorded and saved.
        CollectComplete();
    }
}
