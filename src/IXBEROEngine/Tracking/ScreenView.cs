/*
 * Converts only for GoogleEvent trackers, as category "Screen view" with the screen name as action
 * and value 0; every other tracker gets null.
 */
using System.Collections.Generic;

namespace IXBEROEngine.Tracking
{
	/// <summary>
	/// A screen the player opened.
	/// </summary>
	public class ScreenView : IGameEvent
	{
		public ScreenView(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		public ITrackingEvent Convert(ITrackingEvent type)
		{
			return type is GoogleEvent ? new GoogleEvent("Screen view", Name, string.Empty, 0L) : null;
		}

		public List<ITrackingEvent> ConvertToMany(ITrackingEvent type)
		{
			return null;
		}
	}
}
