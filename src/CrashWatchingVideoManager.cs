/*
 * Collects video providers, tracks which of them currently have a video, and shows one. The
 * constructor gives each provider this manager, and providers report changes back through
 * OnVideoAvailabilityChanged. That method keeps the available list and raises
 * VideoAvailabilityChanged only when the "any video available" answer flips. ShowVideo picks an
 * available provider at random, with odds in proportion to VideoWeight, and keeps the caller's
 * callback until OnVideoCompleted hands it the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXBEROEngine;
using IXBEROEngine.Ads;
using TestAds;

/// <summary>
/// The video manager of the video providers: knows which have a video and shows one from a
/// provider picked by VideoWeight, handing the completion to whoever asked.
/// </summary>
public class CrashWatchingVideoManager : Singleton<CrashWatchingVideoManager>, IVideoManager
{
	public delegate void VideoAvailabilityChangedHandler(bool available);
	public event VideoAvailabilityChangedHandler VideoAvailabilityChanged;

	private readonly List<IVideoProvider> _providers = new List<IVideoProvider>();
	private readonly List<IVideoProvider> _available = new List<IVideoProvider>();
	/// <summary>
	/// Holds only the latest caller, so a second ShowVideo before completion replaces the first
	/// callback.
	/// </summary>
	private Action<bool> _onComplete;

	public CrashWatchingVideoManager()
	{
		_providers.Add(Singleton<Test1VideoProvider>.Instance);
		_providers.Add(Singleton<Test2VideoProvider>.Instance);
		foreach (IVideoProvider provider in _providers)
		{
			provider.SetVideoManager(this);
			provider.Init();
		}
	}

	#region Public API

	public bool VideoAvailable
	{
		get { return _available.Count > 0; }
	}

	public void ShowVideo(Action<bool> onComplete)
	{
		int total = 0;
		foreach (IVideoProvider provider in _available)
		{
			total += provider.VideoWeight();
		}
		if (total <= 0)
		{
			onComplete(false);
			return;
		}
		// Example: weights 3 and 1 give a pick of 0 to 3. Picks 0 to 2 drop below zero at the
		// first provider and pick 3 at the second, giving 3:1 odds.
		int pick = UnityEngine.Random.Range(0, total);
		foreach (IVideoProvider provider in _available)
		{
			pick -= provider.VideoWeight();
			if (pick < 0)
			{
				_onComplete = onComplete;
				provider.ShowVideo();
				return;
			}
		}
	}

	#endregion

	#region IVideoManager

	public void OnVideoAvailabilityChanged(IVideoProvider provider, bool available)
	{
		bool wasAvailable = VideoAvailable;
		// Removing first keeps a provider listed only once, however many times it reports
		// available.
		_available.Remove(provider);
		if (available)
		{
			_available.Add(provider);
		}
		if (wasAvailable != VideoAvailable)
		{
			FireVideoAvailabilityChanged(VideoAvailable);
		}
	}

	public void OnVideoWillAppear(IVideoProvider provider)
	{
		Debug.Log("Video will appear");
	}

	public void OnVideoCompleted(IVideoProvider provider, bool success, string error)
	{
		if (!success)
		{
			Debug.LogWarning("Video failed: " + error);
		}
		// Cleared before the call, so each result is delivered once and a callback that starts
		// another video keeps its new callback.
		Action<bool> onComplete = _onComplete;
		_onComplete = null;
		if (onComplete != null)
		{
			onComplete(success);
		}
	}

	#endregion

	private void FireVideoAvailabilityChanged(bool available)
	{
		if (VideoAvailabilityChanged != null)
		{
			VideoAvailabilityChanged(available);
		}
	}
}
