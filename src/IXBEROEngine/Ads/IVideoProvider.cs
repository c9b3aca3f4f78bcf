namespace IXBEROEngine.Ads
{
	/// <summary>
	/// A source of reward videos; it reports to its IVideoManager.
	/// </summary>
	public interface IVideoProvider
	{
		void Init();

		int VideoWeight();

		bool IsVideoAvailable();

		string VideoRewardCurrency();

		void ShowVideo();

		void SetVideoManager(IVideoManager manager);
	}
}
