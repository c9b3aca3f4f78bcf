/*
 * Shows a building offered for purchase, with a title, body text and an icon fitted to the icon
 * slot's prefab size, and passes the build click to BuyBuildingPopupState. Init must run before
 * SetInfo, because SetInfo scales the icon against the size that Init records.
 */
using UnityEngine;

public class BuyBuildingPopupView : PopupBaseView
{
    public UILabel TitleLabel;

    public UILabel InfoLabel;

    public UI2DSprite BuildingSprite;

    public UICenteredContainer Container;

    public UIEncapsulate[] Scalers;

    private CIGBuilding building;

    private int iconWidth;

    private int iconHeight;

    public override void Init()
    {
        base.Init();
        this.iconWidth = this.BuildingSprite.width;
        this.iconHeight = this.BuildingSprite.height;
    }

    public void OnBuildClicked()
    {
        (base.State as BuyBuildingPopupState).BuyBuilding();
    }

    public void SetInfo(string title, string body, Sprite icon)
    {
        this.TitleLabel.text = title;
        this.InfoLabel.text = body;
        // The fit is computed from the recorded slot size, not from the widget's current size,
        // which an earlier SetInfo call may already have changed.
        Rect rect = CIGUtilities.ScaleSprite(new Rect(0f, 0f, this.iconWidth, this.iconHeight), icon);
        this.BuildingSprite.sprite2D = icon;
        this.BuildingSprite.width = Mathf.RoundToInt(rect.width);
        this.BuildingSprite.height = Mathf.RoundToInt(rect.height);
        // Layout is recomputed last, after the label texts and icon size are final.
        this.UpdateContainer();
    }

    private void UpdateContainer()
    {
        this.Container.enabled = true;
        this.Container.Reposition();
        for (int i = 0; i < this.Scalers.Length; i++)
        {
            this.Scalers[i].enabled = true;
            this.Scalers[i].Reposition();
        }
    }
}
