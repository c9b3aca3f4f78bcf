using System.Collections.Generic;

namespace IXBEROEngine.Tracking
{
	/// <summary>
	/// A game happening that converts itself into each tracker's event type; null means "not
	/// sent to that tracker".
	/// </summary>
	public interface IGameEvent : ITrackingEvent
	{
		ITrackingEvent Convert(ITrackingEvent type);

		List<ITrackingEvent> ConvertToMany(ITrackingEvent type);
	}
}
