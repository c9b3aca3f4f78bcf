using System.Collections.Generic;
using System.Reflection;
using IXBEROEngine.Tracking;

namespace IXBEROEngine
{
	/// <summary>
	/// Sends each tracked event to every tracker: a game event is converted into the tracker's
	/// event type (Convert and ConvertToMany), an event of the tracker's own type goes as it is.
	/// The analytics stand-in receives each result.
	/// </summary>
	public class Trackers
	{
		private readonly ITrackingEvent[] _trackerTypes =
		{
			new GoogleEvent(string.Empty, string.Empty, string.Empty, 0L),
			new AdWordsConversion()
		};

		#region Public API

		public void Track(ITrackingEvent trackingEvent)
		{
			IGameEvent gameEvent = trackingEvent as IGameEvent;
			foreach (ITrackingEvent type in _trackerTypes)
			{
				if (gameEvent != null)
				{
					Send(type, gameEvent.Convert(type));
					List<ITrackingEvent> many = gameEvent.ConvertToMany(type);
					if (many != null)
					{
						foreach (ITrackingEvent converted in many)
						{
							Send(type, converted);
						}
					}
				}
				else if (trackingEvent.GetType() == type.GetType())
				{
					Send(type, trackingEvent);
				}
			}
		}

		#endregion

		private static void Send(ITrackingEvent type, ITrackingEvent converted)
		{
			if (converted == null)
			{
				return;
			}
			Dictionary<string, object> fields = new Dictionary<string, object>();
			foreach (PropertyInfo property in converted.GetType().GetProperties())
			{
				fields[property.Name] = property.GetValue(converted);
			}
			AnalyticsSender.Send(type.GetType().Name, fields);
		}
	}
}
