using IXBERO.Core;
using IXBEROEngine;

/// <summary>
/// Advises on the city's biggest shortage: housing (jobs left without workers), jobs (citizens
/// without work) or happiness (housing that happiness can't fill).
/// </summary>
public class CIGCityAdvisor : SingletonMonobehaviour<CIGCityAdvisor>
{
	#region Public API

	public void Show()
	{
		CIGGameState gameState = GameState.InstanceAs<CIGGameState>();
		float housingShortage = gameState.Jobs - gameState.Housing;
		float jobsShortage = gameState.Population - gameState.Jobs;
		float happinessShortage = gameState.Housing - gameState.Happiness;

		string key = "city_advisor_good";
		float shortage = 0f;
		if (housingShortage > shortage)
		{
			key = "city_advisor_housing";
			shortage = housingShortage;
		}
		if (jobsShortage > shortage)
		{
			key = "city_advisor_jobs";
			shortage = jobsShortage;
		}
		if (happinessShortage > shortage)
		{
			key = "city_advisor_happiness";
			shortage = happinessShortage;
		}
		SingletonMonobehaviour<PopupManager>.Instance.ShowInfoPopup(Localization.Get("city_advisor_title"), string.Format(Localization.Get(key), Formatter.Integer((int)shortage)));
	}

	#endregion
}
