using System;
using UnityEngine;

/// <summary>
/// One row of the shop's list: a building or a currency pack. A tap runs its action.
/// </summary>
public class ShopItem : MonoBehaviour
{
    public UILabel TitleLabel;
    public UILabel PriceLabel;
    public UI2DSprite Icon;
    public UISprite IconSprite;

    private Action _onClick;

    #region Public API

    public void SetInfo(string title, string price, Sprite sprite, string spriteName, Action onClick)
    {
        TitleLabel.text = title;
        PriceLabel.text = price;
        Icon.sprite2D = sprite;
        Icon.gameObject.SetActive(sprite != null);
        IconSprite.spriteName = spriteName;
        IconSprite.gameObject.SetActive(!string.IsNullOrEmpty(spriteName));
        _onClick = onClick;
    }

    public void OnClicked()
    {
        if (_onClick != null)
            _onClick();
    }

    #endregion
}
