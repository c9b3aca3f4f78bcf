/*
 * Reusable popup whose UpdateInfo fills a title, a body, an optional icon and up to two buttons,
 * hiding every part whose input is empty. The icon is either an atlas sprite name or a Sprite, and
 * either one is fitted to 220×220. Green and red clicks reach GenericPopupState only while the
 * popup is open. A click on the overlay closes the popup only when the state's overlayDismisses
 * allows it.
 */
using UnityEngine;

public class GenericPopupView : PopupBaseView
{
    public UIButton greenButton;

    public UIButton redButton;

    public UILabel bodyLabel;

    public UILabel titleLabel;

    public UI2DSprite iconSprite;

    public UISprite nguiSprite;

    public UIGridPivot Grid;

    public UICenteredContainer BodyContainer;

    public UIEncapsulate BackgroundScaler;

    /// <summary>
    /// Bounds that both kinds of icon are fitted into.
    /// </summary>
    private Rect maxSize = new Rect(0f, 0f, 220f, 220f);

    public override void OnBlackOverlayClicked()
    {
        // When overlayDismisses is false, the overlay click is swallowed and the popup stays open.
        if ((this.State as GenericPopupState).overlayDismisses)
        {
            base.OnBlackOverlayClicked();
        }
    }

    public void OnGreenButtonClicked()
    {
        if (!base.PopupState.Closed)
        {
            (base.State as GenericPopupState).GreenButton();
        }
    }

    public void OnRedButtonClicked()
    {
        if (!base.PopupState.Closed)
        {
            (base.State as GenericPopupState).RedButton();
        }
    }

    public void UpdateInfo(string nguiIcon, Sprite icon, string title, string bodytext, string greentext, string redtext)
    {
        this.titleLabel.cachedGameObject.SetActive(!string.IsNullOrEmpty(title));
        this.titleLabel.text = title;
        this.bodyLabel.text = bodytext;
        // The body is left-pivoted when it sits beside either kind of icon and centered when
        // neither icon is given.
        this.bodyLabel.pivot = (!string.IsNullOrEmpty(nguiIcon) || icon != null ? UIWidget.Pivot.Left : UIWidget.Pivot.Center);
        if (!string.IsNullOrEmpty(nguiIcon))
        {
            this.nguiSprite.spriteName = nguiIcon;
            UISpriteData atlasSprite = this.nguiSprite.GetAtlasSprite();
            if (atlasSprite != null)
            {
                // The fitted size includes the padding on all four sides. For example, a 100×50
                // sprite with 10 padding on each side is fitted as 120×70 inside the 220 bounds,
                // keeping its aspect ratio. If the atlas has no sprite of that name, the widget
                // size is left as it was.
                Rect rect = CIGUtilities.KeepRectInsideBoundsWhileKeepingAspectRatio(this.maxSize, new Rect(0f, 0f, atlasSprite.width + atlasSprite.paddingLeft + atlasSprite.paddingRight, atlasSprite.height + atlasSprite.paddingBottom + atlasSprite.paddingTop));
                // The int cast truncates, unlike the rounding used for the Sprite icon.
                this.nguiSprite.width = (int)rect.width;
                this.nguiSprite.height = (int)rect.height;
            }
        }
        this.nguiSprite.cachedGameObject.SetActive(!string.IsNullOrEmpty(nguiIcon));
        if (icon != null)
        {
            this.iconSprite.sprite2D = icon;
            Rect iconRect = CIGUtilities.ScaleSprite(this.maxSize, icon);
            this.iconSprite.width = Mathf.RoundToInt(iconRect.width);
            this.iconSprite.height = Mathf.RoundToInt(iconRect.height);
        }
        this.iconSprite.cachedGameObject.SetActive(icon != null);
        this.greenButton.gameObject.SetActive(!string.IsNullOrEmpty(greentext));
        // The label is set only when the button is shown, so a hidden button keeps its previous
        // text.
        if (!string.IsNullOrEmpty(greentext))
        {
            this.greenButton.GetComponentInChildren<UILabel>().text = greentext;
        }
        this.redButton.gameObject.SetActive(!string.IsNullOrEmpty(redtext));
        if (!string.IsNullOrEmpty(redtext))
        {
            this.redButton.GetComponentInChildren<UILabel>().text = redtext;
        }
        // Layout runs last, after all visibility and sizes above are set: the grid first, then the
        // body container, then the background scaler.
        this.Grid.enabled = true;
        this.Grid.Reposition();
        this.BodyContainer.enabled = true;
        this.BodyContainer.Reposition();
        this.BackgroundScaler.Reposition();
    }
}
