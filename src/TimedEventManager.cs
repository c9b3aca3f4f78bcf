/*
 * Persistent singleton that picks the currently running timed event from its serialized list and
 * exposes it as ActiveEvent. The choice is made on the first valid Awake and again whenever the
 * events setting is switched on. Switching the setting off clears the event.
 */
using IXBERO.Core;
using UnityEngine;

public class TimedEventManager : SingletonMonobehaviour<TimedEventManager>
{
    [SerializeField] private TimedEvent[] _timedEvents;

    public TimedEvent ActiveEvent { get; private set; }

    /// <summary>
    /// Only reports whether an event was selected; it does not recheck the event's time window.
    /// </summary>
    public bool EventIsActive
    {
        get
        {
            return ActiveEvent != null;
        }
    }

    /// <summary>
    /// Uses local time, as the deserializer does when it checks expiry.
    /// </summary>
    public bool EventIsActiveAtThisMoment
    {
        get
        {
            return EventIsActive && ActiveEvent.ActiveAtDateTime(System.DateTime.Now);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (!_isValidNewInstance)
        {
            return;
        }
        DontDestroyOnLoad(gameObject);

        if (CIGSettings.Instance.TimedEventsEnabled)
        {
            FindActiveEvent();
        }

        CIGSettings.Instance.EventsSettingChanged += OnEventsSettingChanged;
    }

    protected override void OnDestroy()
    {
        CIGSettings.Instance.EventsSettingChanged -= OnEventsSettingChanged;
        base.OnDestroy();
    }

    private void OnEventsSettingChanged(bool active)
    {
        if (active)
        {
            FindActiveEvent();
        }
        else
        {
            ActiveEvent = null;
        }
    }

    private void FindActiveEvent()
    {
        foreach (var timedEvent in _timedEvents)
        {
            if (timedEvent.ActiveAtDateTime(System.DateTime.Now))
            {
                // Among the events active now, the one with the higher Priority wins. The
                // comparison is strict, so on a tie the earlier array entry stays.
                if (ActiveEvent == null || timedEvent.Priority > ActiveEvent.Priority)
                {
                    ActiveEvent = timedEvent;
                }
            }
        }

        // Initialization runs once per event object, guarded by its Initialized flag.
        if (ActiveEvent != null && !ActiveEvent.Initialized)
        {
            ActiveEvent.Initialize();
        }
    }
}
