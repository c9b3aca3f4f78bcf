/*
 * A popup whose scroll view is drawn one depth above the popup panel. It keeps an unlimited
 * frame-rate request while open and rewinds scrolling whenever it is enabled.
 */
using UnityEngine;

public class OtherGamesPopupView : PopupBaseView
{
	public UIScrollView Scrollview;

	public override void Open ()
	{
		base.Open ();
        Scrollview.panel.depth = popupPanel.depth + 1;
        IXBERO.Core.SingletonMonobehaviour<FPSLimiter>.Instance.PushUnlimitedFPSRequest(this);
	}

	public override void Close ()
    {
        IXBERO.Core.SingletonMonobehaviour<FPSLimiter>.Instance.PopUnlimitedFPSRequest(this);
        base.Close();
	}

	#region Monobehaviour

	void OnEnable ()
	{
		Scrollview.ResetPosition ();
	}

	#endregion
}
