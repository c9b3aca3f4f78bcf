/*
 * Fills a scrolling grid with other games: Init sets up SparkSocGames with the platform's
 * store-opening and installed-check bindings, requests the game list, and PopulateGrid adds one
 * item per game that is not already installed, then resets the scroll view.
 */
using IXBERO.Core;
using IXBERO.Promo;
using IXBEROEngine;
using UnityEngine;

public class OtherGamesPopupState : PopupBaseState
{
	[SerializeField] private SparkSocGames       ssGames;
	[SerializeField] private GameObject          OtherGameItemPrefab;
	[SerializeField] private UIGrid              Grid;

	public override void Init()
	{
		base.Init();

		INativeBindings native = Singleton<MultiplatformManager>.Instance.NativeBindings;
		ssGames.Initialise("YOUR_APP_BUNDLE_ID", native.OpenAppInStore, native.IsAppInstalled);

		ssGames.GetMoreGamesList(false, moreGames => { PopulateGrid(moreGames); }, true);
	}

	private void PopulateGrid(SparkSocGame[] games)
	{
		for (int i = 0; i < games.Length; i++)
		{
			if (games[i].IsInstalled)
				continue;

			GameObject obj = GameObject.Instantiate(OtherGameItemPrefab);
			// Names keep the list index zero-padded to two digits, so skipping installed games
			// leaves gaps, e.g. "00", "02".
			obj.name = i.ToString("D2");
			obj.transform.SetParent(Grid.transform);
			// The scale is reset after reparenting under the grid.
			obj.transform.localScale = Vector3.one;
			OtherGameItem otherGameItem = obj.GetComponent<OtherGameItem>();
			otherGameItem.Init(games[i]);
		}
		((OtherGamesPopupView)View).Scrollview.ResetPosition();
	}
}
