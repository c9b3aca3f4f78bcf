using System.Collections.Generic;
using UnityEngine;

namespace IXBEROEngine.Tracking
{
	/// <summary>
	/// A click on a control, with the seconds since the start of the session as value.
	/// </summary>
	public class TimedClick : IGameEvent
	{
		public TimedClick(string category, string label)
		{
			Category = category;
			Label = label;
			Seconds = (long)Time.realtimeSinceStartup;
		}

		public string Category { get; private set; }

		public string Label { get; private set; }

		public long Seconds { get; private set; }

		public ITrackingEvent Convert(ITrackingEvent type)
		{
			return type is GoogleEvent ? new GoogleEvent(Category, "Click", Label, Seconds) : null;
		}

		public List<ITrackingEvent> ConvertToMany(ITrackingEvent type)
		{
			return null;
		}
	}
}
