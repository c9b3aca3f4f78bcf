/*
 * Fills a level-up popup either with up to two building rewards or with a currency reward, and
 * plays its star and ray tweens while it is open. Init must run before either Show method, because
 * it records the first icon's size as the box that every building icon is later scaled into.
 * ShowBuildings and ShowCurrency each overwrite the level and title labels and blank whatever the
 * other mode set, so one instance can switch between modes. Only ShowBuildings re-lays the grid.
 */
using UnityEngine;

public class LevelUpPopupView : PopupBaseView
{
    [SerializeField]
    private UILabel _levelStarLabel;
    [SerializeField]
    private Tweening.Tweener _starTweener;
    [SerializeField]
    private Tweening.Tweener _rayTweener;

    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private UILabel _subtitleLabel;

    [SerializeField]
    private UI2DSprite _buildingIcon1;
    [SerializeField]
    private UILabel _buildingLabel1;
    [SerializeField]
    private UI2DSprite _buildingIcon2;
    [SerializeField]
    private UILabel _buildingLabel2;

    [SerializeField]
    private UIGridPivot _grid;

    [SerializeField]
    private UILabel _currencyLabel;
    [SerializeField]
    private UISprite _currencyIcon;
    [SerializeField]
    private UILabel _availableLabel;

    /// <summary>
    /// Bounding size for all building icons, read from the first icon in Init before PrepareIcon
    /// ever resizes that widget.
    /// </summary>
    private Vector2 _iconCanvas;

    #region Public API
    public override void Init()
    {
        base.Init();
        _iconCanvas = new Vector2(_buildingIcon1.width, _buildingIcon1.height);
    }

    public override void Open()
    {
        base.Open();
        _starTweener.Play();
        _rayTweener.Play();
    }

    public override void Close()
    {
        if (_starTweener.IsPlaying)
        {
            _starTweener.Stop();
        }
        _rayTweener.Stop();
        base.Close();
    }

    public void ShowBuildings(string level, string title, string subtitle, string available,
        Sprite sprite1, string text1,
        Sprite sprite2, string text2)
    {
        _levelStarLabel.text = level;

        _titleLabel.text = title;
        _subtitleLabel.text = subtitle;

        PrepareIcon(_buildingLabel1, _buildingIcon1, text1, sprite1);
        PrepareIcon(_buildingLabel2, _buildingIcon2, text2, sprite2);

        _currencyLabel.text = string.Empty;
        _currencyIcon.spriteName = string.Empty;

        _availableLabel.text = available;

        // Enabling the grid and calling Reposition lays out only the building slots that
        // PrepareIcon left active.
        _grid.enabled = true;
        _grid.Reposition();
    }

    public void ShowCurrency(string level, string title, string available, string reward, string currency)
    {
        _levelStarLabel.text = level;
        _titleLabel.text = title;
        _subtitleLabel.text = string.Empty;
        _availableLabel.text = available;

        PrepareIcon(_buildingLabel1, _buildingIcon1, null, null);
        PrepareIcon(_buildingLabel2, _buildingIcon2, null, null);

        _currencyLabel.text = reward;
        _currencyIcon.spriteName = currency;
        _currencyIcon.MakePixelPerfect();
    } 
    #endregion

    private void PrepareIcon(UILabel uilabel, UI2DSprite uisprite, string text, Sprite icon)
    {
        //set the active state
        bool controlActive = !(icon == null || string.IsNullOrEmpty(text));
        // A slot is shown only when it has both a sprite and non-empty text. Otherwise its whole
        // parent object is hidden, and the label and sprite keep their old values.
        uisprite.cachedTransform.parent.gameObject.SetActive(controlActive);
        if (controlActive)
        {
            uilabel.text = text;
            uisprite.sprite2D = icon;

            // The icon is fitted into the canvas box and its float size is rounded, so a 99.6 by
            // 60.2 rect becomes 100 by 60.
            Rect iconRect = CIGUtilities.ScaleSprite(new Rect(0, 0, _iconCanvas.x, _iconCanvas.y), icon);

            uisprite.width = Mathf.RoundToInt(iconRect.width);
            uisprite.height = Mathf.RoundToInt(iconRect.height);
        }
    }
}
