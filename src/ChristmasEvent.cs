/*
 * Christmas event that is active from 18 December of the current clock year up to, but not
 * including, 1 January of the following year.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "ChristmasEvent", menuName = "Timed Events/Christmas", order = 100)]
public class ChristmasEvent : TimedEvent
{
    /// <summary>
    /// Both bounds are built from DateTime.Now.Year, not from the date being tested, so in early
    /// January the window has already moved to the coming December.
    /// </summary>
    public override bool ActiveAtDateTime(DateTime date)
    {
        return date >= StartTime && date < EndTime;
    }

    public override DateTime StartTime
    {
        get { return new DateTime(DateTime.Now.Year, 12, 18); }
    }

    public override DateTime EndTime
    {
        get { return new DateTime(DateTime.Now.Year + 1, 1, 1); }
    }
}
