using UnityEngine;
using IXBEROEngine;

/// <summary>
/// Shows an interstitial ad on every second level up from level 5 on, unless forced.
/// </summary>
public class CrashWatchingInterstitialManager : Singleton<CrashWatchingInterstitialManager>
{
	private const int FirstLevel = 5;
	private const int LevelUpsBetweenAds = 2;

	private int _levelUps;

	#region Public API

	public void OnLevelUp(int level, bool forceShow)
	{
		if (level < FirstLevel && !forceShow)
		{
			return;
		}
		_levelUps++;
		if (forceShow || _levelUps % LevelUpsBetweenAds == 0)
		{
			InterstitialAdNetwork.ShowInterstitial("level_up_" + level);
		}
	}

	#endregion
}
