/*
 * Shows a scrollable grid of achievement items. Populate creates one prefab item per definition
 * under the grid and keeps it in items. UpdateValues then refreshes those same items by index, so
 * it needs the same order and no more entries than Populate received. While the popup is open it
 * asks the FPS limiter for unlimited frame rate and releases that request on close.
 */
using IXBERO.Core;
using IXBEROEngine;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsListPopupView : PopupBaseView
{
	public UIScrollView Scrollview;

	public UIGrid Grid;

	public GameObject AchievementItemPrefab;

	[SerializeField]
	private UIPanel _clippingPanel;

	private List<AchievementItem> items = new List<AchievementItem>();

	public override void Open()
	{
		base.Open();
		// One depth above the popup panel so the clipped scroll content draws over the popup's own
		// widgets.
		_clippingPanel.depth = popupPanel.depth + 1;
		// Keyed by this instance and released by the matching Pop in Close.
		SingletonMonobehaviour<FPSLimiter>.Instance.PushUnlimitedFPSRequest(this);
	}

	public override void Close()
	{
		SingletonMonobehaviour<FPSLimiter>.Instance.PopUnlimitedFPSRequest(this);
		base.Close();
	}

	public void Populate(List<AchievementDefinition> achievements)
	{
		Scrollview.ResetPosition();
		for (int i = 0; i < achievements.Count; i++)
		{
			// Each call creates new items and appends them; items added earlier stay in the list
			// and under the grid.
			GameObject achievementItemObject = UnityEngine.Object.Instantiate(AchievementItemPrefab);
			AchievementItem item = achievementItemObject.GetComponent<AchievementItem>();
			item.UpdateValues(achievements[i]);
			achievementItemObject.transform.parent = Grid.transform;
			// Reparenting can change the scale, so it is reset to one.
			achievementItemObject.transform.localScale = Vector3.one;
			if (achievements[i].IsActive != achievementItemObject.activeSelf)
			{
				achievementItemObject.SetActive(achievements[i].IsActive);
			}
			items.Add(item);
		}
		// The grid is laid out after all children exist, then the scroll view is reset again so
		// its bounds match the new layout.
		Grid.enabled = true;
		Grid.Reposition();
		Scrollview.ResetPosition();
	}

	public void UpdateValues(List<AchievementDefinition> achievements)
	{
		Scrollview.ResetPosition();
		for (int i = 0; i < achievements.Count; i++)
		{
			AchievementItem item = items[i];
			item.UpdateValues(achievements[i]);
			if (achievements[i].IsActive != item.gameObject.activeSelf)
			{
				item.gameObject.SetActive(achievements[i].IsActive);
			}
		}
		Grid.enabled = true;
		Grid.Reposition();
		Scrollview.ResetPosition();
	}
}
