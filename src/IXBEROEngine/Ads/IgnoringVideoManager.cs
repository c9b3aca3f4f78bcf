namespace IXBEROEngine.Ads
{
	/// <summary>
	/// The providers' manager until a real one is set: it ignores every notice.
	/// </summary>
	public class IgnoringVideoManager : IVideoManager
	{
		public void OnVideoAvailabilityChanged(IVideoProvider provider, bool available)
		{
		}

		public void OnVideoWillAppear(IVideoProvider provider)
		{
		}

		public void OnVideoCompleted(IVideoProvider provider, bool success, string error)
		{
		}
	}
}
