/// <summary>
/// Immutable description of a notification to fire after a delay in seconds, with its text and an
/// optional sound flag.
/// </summary>
public class PlannedNotification
{
    public PlannedNotification(int seconds, string description, bool sound = false)
    {
        Seconds = seconds;
        Description = description;
        Sound = sound;
    }

    public int Seconds
    {
        get;
        private set;
    }

    public string Description
    {
        get;
        private set;
    }

    public bool Sound
    {
        get;
        private set;
    }

    /// <summary>
    /// Only a positive delay counts as valid, so Empty, which has zero seconds, never does.
    /// </summary>
    public bool IsValid
    {
        get { return Seconds > 0; }
    }

    /// <summary>
    /// Builds a new instance on each read.
    /// </summary>
    public static PlannedNotification Empty
    {
        get { return new PlannedNotification(0, string.Empty, false); }
    }
}
