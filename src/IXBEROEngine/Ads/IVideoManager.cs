namespace IXBEROEngine.Ads
{
	/// <summary>
	/// Receives the notices of the video providers.
	/// </summary>
	public interface IVideoManager
	{
		void OnVideoAvailabilityChanged(IVideoProvider provider, bool available);

		void OnVideoWillAppear(IVideoProvider provider);

		void OnVideoCompleted(IVideoProvider provider, bool success, string error);
	}
}
