namespace IXBEROEngine.Tracking
{
	/// <summary>
	/// An analytics event: category, action, label and value.
	/// </summary>
	public class GoogleEvent : ITrackingEvent
	{
		public GoogleEvent(string category, string action, string label, long value)
		{
			Category = category;
			Action = action;
			Label = label;
			Value = value;
		}

		public string Category { get; private set; }

		public string Action { get; private set; }

		public string Label { get; private set; }

		public long Value { get; private set; }
	}
}
