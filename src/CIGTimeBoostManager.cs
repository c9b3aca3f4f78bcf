/*
 * Holds a boost timer in seconds that Update counts down by Time.deltaTime. Each successful video
 * adds _boostSecondsPerVideo, capped at _maxBoostSeconds. TimeMultiplier returns
 * _boostTimeMultiplier while time remains and 1 otherwise. BoostStart and BoostEnd mark a boost
 * beginning and running out. BoostIncreaseAvailable fires only when the cached availability of
 * another video flips.
 */
using UnityEngine;
using IXBERO.Core;
using IXBEROEngine;
using IXBEROEngine.Ads;

/// <summary>
/// A watched video speeds up the city's time for a while; another video extends the boost up to
/// its maximum.
/// </summary>
public class CIGTimeBoostManager : SingletonMonobehaviour<CIGTimeBoostManager>
{
	public delegate void BoostStartHandler();
	public event BoostStartHandler BoostStart;

	public delegate void BoostEndHandler();
	public event BoostEndHandler BoostEnd;

	public delegate void BoostIncreaseAvailableHandler(bool available);
	public event BoostIncreaseAvailableHandler BoostIncreaseAvailable;

	[SerializeField]
	private float _boostSecondsPerVideo = 900f;

	[SerializeField]
	private float _maxBoostSeconds = 3600f;

	[SerializeField]
	private float _boostTimeMultiplier = 2f;

	private float _boostTime;
	private bool _increaseAvailable;

	#region Public API

	/// <summary>
	/// The factor the city's elapsed time is multiplied by: above 1 while a boost runs.
	/// </summary>
	public static float TimeMultiplier
	{
		// Static and guarded by IsAvailable, so callers get 1 when no manager exists.
		get { return IsAvailable && Instance.BoostIsActive ? Instance._boostTimeMultiplier : 1f; }
	}

	public bool BoostIsActive
	{
		get { return _boostTime > 0f; }
	}

	public float BoostTime
	{
		get { return _boostTime; }
	}

	public bool BoostIncreaseIsAvailable
	{
		// Another video counts only if it fits in full: with 900 s per video and a 3600 s cap, at
		// 2800 s left the sum 3700 is over the cap, so no increase is offered until the timer
		// falls to 2700.
		get { return Singleton<CrashWatchingVideoManager>.Instance.VideoAvailable && _boostTime + _boostSecondsPerVideo <= _maxBoostSeconds; }
	}

	public void AskPlayerToWatchVideo()
	{
		PopupManager popups = SingletonMonobehaviour<PopupManager>.Instance;
		if (!BoostIncreaseIsAvailable)
		{
			popups.ShowOkPopup(string.Empty, Localization.Get("time_boost_title"), Localization.Get("time_boost_unavailable"), null);
			return;
		}
		string text = string.Format(Localization.Get("time_boost_ask"), _boostTimeMultiplier, Formatter.FormatTimeLeft((int)_boostSecondsPerVideo));
		popups.ShowOkCancelPopup(string.Empty, Localization.Get("time_boost_title"), text, WatchVideo, null);
	}

	#endregion

	private void Start()
	{
		Singleton<CrashWatchingVideoManager>.Instance.VideoAvailabilityChanged += OnVideoAvailabilityChanged;
		// CheckIncreaseAvailable fires only on changes from this cached starting value.
		_increaseAvailable = BoostIncreaseIsAvailable;
	}

	protected override void OnDestroy()
	{
		Singleton<CrashWatchingVideoManager>.Instance.VideoAvailabilityChanged -= OnVideoAvailabilityChanged;
		base.OnDestroy();
	}

	private void Update()
	{
		if (BoostIsActive)
		{
			// Clamping at 0 makes BoostIsActive turn false on one frame only, so BoostEnd fires
			// once.
			_boostTime = Mathf.Max(0f, _boostTime - Time.deltaTime);
			if (!BoostIsActive)
			{
				FireBoostEnd();
			}
			// Availability depends on the remaining time, so it is rechecked each frame while the
			// boost counts down.
			CheckIncreaseAvailable();
		}
	}

	private void WatchVideo()
	{
		Singleton<CrashWatchingVideoManager>.Instance.ShowVideo(success =>
		{
			if (!success)
			{
				return;
			}
			Singleton<VideoRewards2Manager>.Instance.VideoRewardGiven();
			// Read before adding, so BoostStart fires only when a boost begins from zero, not when
			// one is extended.
			bool wasActive = BoostIsActive;
			// Mathf.Min caps the total, so a video watched near the cap adds less than a full
			// period.
			_boostTime = Mathf.Min(_maxBoostSeconds, _boostTime + _boostSecondsPerVideo);
			if (!wasActive)
			{
				FireBoostStart();
			}
			CheckIncreaseAvailable();
		});
	}

	private void OnVideoAvailabilityChanged(bool available)
	{
		CheckIncreaseAvailable();
	}

	private void CheckIncreaseAvailable()
	{
		bool available = BoostIncreaseIsAvailable;
		if (available != _increaseAvailable)
		{
			_increaseAvailable = available;
			FireBoostIncreaseAvailable(available);
		}
	}

	private void FireBoostStart()
	{
		if (BoostStart != null)
		{
			BoostStart();
		}
	}

	private void FireBoostEnd()
	{
		if (BoostEnd != null)
		{
			BoostEnd();
		}
	}

	private void FireBoostIncreaseAvailable(bool available)
	{
		if (BoostIncreaseAvailable != null)
		{
			BoostIncreaseAvailable(available);
		}
	}
}
