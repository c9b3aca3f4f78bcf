namespace IXBEROEngine
{
	public interface IRatingRequestManager
	{
		/// <summary>
		/// Something worth asking for a rating happened; the manager decides whether to ask.
		/// </summary>
		void NotifyInterestingEvent();
	}
}
