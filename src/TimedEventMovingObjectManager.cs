/*
 * Schedules repeated flights of the active event's moving object over one island. When an event is
 * active, it creates the object once and then loops StartMoving. Each pass waits a random
 * interval, optionally plays an announcement before the flight, starts the flight, and restarts
 * itself from the flight's completion callback.
 */
using UnityEngine;
using System.Collections;
using IXBERO.Core;

public class TimedEventMovingObjectManager : MonoBehaviour
{
    [SerializeField] private IsometricIsland _island;
    [Tooltip("Will play random clip [x] seconds before appearance of moving object. Set to zero if there is no anouncement sound.")]
    [SerializeField] private float _anouncementTimeForObject = 3f;

    private TimedEventMovingObject _movingObjectGO;

    private float _appearanceInterval;
    private float _appearanceIntervalMinValue;
    private float _appearanceIntervalMaxValue;
    private float _maxLevelReachedAppearanceIntervalMinValue;
    private float _maxLevelReachedAppearanceIntervalMaxValue;


    private void Start()
    {
        if (!SingletonMonobehaviour<TimedEventManager>.Instance.EventIsActive)
        {
            return;
        }

        var timedEvent = SingletonMonobehaviour<TimedEventManager>.Instance.ActiveEvent;
        _movingObjectGO = Instantiate(timedEvent.MovingObject);
        _movingObjectGO.Initialize(_island);
        _appearanceIntervalMinValue = timedEvent.MovingObjectMinSpawnTimeSeconds;
        _appearanceIntervalMaxValue = timedEvent.MovingObjectMaxSpawnTimeSeconds;
        _maxLevelReachedAppearanceIntervalMinValue = timedEvent.MovingObjectMaxLevelReachedMinSpawnTimeInSeconds;
        _maxLevelReachedAppearanceIntervalMaxValue = timedEvent.MovingObjectMaxLevelReachedMaxSpawnTimeInSeconds;

        StartCoroutine(StartMoving());
    }

    private IEnumerator StartMoving()
    {
        // The max-level flag is read again on each cycle. Reaching maximum progress therefore
        // switches to the other interval range and stops item drops from the next flight on.
        var maxLevel = SingletonMonobehaviour<TimedEventCollectableItemManager>.Instance.ProgressMaximumLevelReached;
        if (maxLevel)
        {
            _appearanceInterval = Random.Range(_maxLevelReachedAppearanceIntervalMinValue, _maxLevelReachedAppearanceIntervalMaxValue);
        }
        else
        {
            _appearanceInterval = Random.Range(_appearanceIntervalMinValue, _appearanceIntervalMaxValue);
        }

        if (_anouncementTimeForObject > 0)
        {
            // The announcement falls inside the interval. For example, an interval of 60 s with a
            // 3 s announcement waits 57 s, plays a clip, then waits 3 s.
            var anouncementWaitTime = _appearanceInterval - _anouncementTimeForObject;
            yield return new WaitForSecondsRealtime(anouncementWaitTime);

            _movingObjectGO.PlayRandomAnounceClip();
            yield return new WaitForSecondsRealtime(_anouncementTimeForObject);
        }
        else
        {
            yield return new WaitForSecondsRealtime(_appearanceInterval);
        }
        

        // Restarting only from the callback keeps at most one wait or flight running at a time.
        _movingObjectGO.Move(() => StartCoroutine(StartMoving()), maxLevel);
    }
}
