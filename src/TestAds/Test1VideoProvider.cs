/*
 * Test video-ad provider that plays no real video. Init makes it available, and ShowVideo then
 * logs its name and at once reports to its manager that the video appeared and completed
 * successfully. Until SetVideoManager is called, all events go to an IgnoringVideoManager.
 */
using IXBEROEngine;
using IXBEROEngine.Ads;
using UnityEngine;

namespace TestAds
{
    public sealed class Test1VideoProvider : Singleton<Test1VideoProvider>, IVideoProvider
    {
        private bool _isInitialized;
        private IVideoManager _videoManager = new IgnoringVideoManager();

        public void Init()
        {
            if (!_isInitialized)
            {
                _isInitialized = true;
                _videoManager.OnVideoAvailabilityChanged(this, IsVideoAvailable());
            }
        }

        /// <summary>
        /// Fixed weight of 2, against 1 for Test2VideoProvider.
        /// </summary>
        public int VideoWeight()
        {
            return 2;
        }

        public bool IsVideoAvailable()
        {
            return _isInitialized;
        }

        public string VideoRewardCurrency()
        {
            return "Gold";
        }

        /// <summary>
        /// Does nothing before Init.
        /// </summary>
        public void ShowVideo()
        {
            if (_isInitialized)
            {
                _videoManager.OnVideoWillAppear(this);
                Debug.Log("Video: Test1");
                _videoManager.OnVideoCompleted(this, true, string.Empty);
            }
        }

        public void SetVideoManager(IVideoManager manager)
        {
            // A null manager falls back to the ignoring one, and the current availability is
            // pushed at once so the new manager starts with the right state.
            _videoManager = manager ?? new IgnoringVideoManager();
            _videoManager.OnVideoAvailabilityChanged(this, IsVideoAvailable());
        }
    }
}
