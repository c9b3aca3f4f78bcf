using System;

namespace IXBEROEngine.Ads
{
	/// <summary>
	/// Decides whether a video reward may be offered: a video must be available and some time
	/// must have passed since the last reward.
	/// </summary>
	public class VideoRewards2Manager : Singleton<VideoRewards2Manager>
	{
		private static readonly TimeSpan TimeBetweenRewards = TimeSpan.FromMinutes(5);

		private DateTime _lastRewardTime = DateTime.MinValue;

		#region Public API

		public bool CanGetVideoRewardNow()
		{
			return Singleton<CrashWatchingVideoManager>.Instance.VideoAvailable && DateTime.UtcNow - _lastRewardTime >= TimeBetweenRewards;
		}

		public void VideoRewardGiven()
		{
			_lastRewardTime = DateTime.UtcNow;
		}

		#endregion
	}
}
