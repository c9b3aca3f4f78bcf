namespace IXBEROEngine.Tracking
{
	/// <summary>
	/// Something a tracker can send. Each tracker type is an ITrackingEvent class (GoogleEvent,
	/// AdWordsConversion).
	/// </summary>
	public interface ITrackingEvent
	{
	}
}
