/*
 * UI row for one currency reward. Init sets the amount label, UpdateStepObject sets the collect
 * button, label, collected marker and attention tween from the reward's state, and the click
 * handler collects the reward and refreshes the row.
 */
using IXBEROEngine;
using Tweening;
using UnityEngine;

public class TimedEventRewardStep : MonoBehaviour
{
    [SerializeField] private UILabel _rewardText;
    [SerializeField] private UIButton _collectButton;
    [SerializeField] private GameObject _rewardCollectedSprite;
    [SerializeField] private Tweener _tweener;

    private TimedEventCurrencyCollectableReward _reward;

    public void Init(TimedEventCurrencyCollectableReward reward)
    {
        _reward = reward;
        _rewardText.text = Formatter.GameCurrency(reward.RewardValue);
    }

    public void OnCollectCurrencyClicked()
    {
        // Collect does nothing when the reward is locked or already collected, so the refresh then
        // only redraws the current state.
        _reward.Collect();
        UpdateStepObject();
    }

    public void UpdateStepObject()
    {
        var showCollectButton = _reward.Unlocked;
        var isAlreadyCollected = _reward.Collected;
        _collectButton.enabled = showCollectButton && !isAlreadyCollected;
        _rewardText.enabled = !isAlreadyCollected;
        _rewardCollectedSprite.SetActive(isAlreadyCollected);

        // The tween plays while the reward is waiting to be collected, and it is stopped and reset
        // once the reward has been collected.
        if (!_tweener.IsPlaying && showCollectButton && !isAlreadyCollected)
        {
            _tweener.Play();
        }
        else if (_tweener.IsPlaying && isAlreadyCollected)
        {
            _tweener.Stop();
            _tweener.Reset(false);
        }
    }
}
