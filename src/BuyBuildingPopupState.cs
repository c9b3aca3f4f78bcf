using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Offers one building from the shop: name, price, what it gives and its picture. Building it
/// closes the popups and starts placement on the island.
/// </summary>
public class BuyBuildingPopupState : PopupBaseState
{
    private CIGBuilding _building;

    #region Public API

    public CIGBuilding Building
    {
        get { return _building; }
        set
        {
            _building = value;
            bool requireRefresh, canSpeedup;
            string info = string.Format(Localization.Get("building_price"), value.PurchasePrice.LocalizedString()) + "\n" + value.InfoText(out requireRefresh, out canSpeedup);
            ((BuyBuildingPopupView)View).SetInfo(value.LocalName, info, value.Icon);
        }
    }

    public void BuyBuilding()
    {
        if (Closed || _building == null)
            return;
        GameObject prefab = _building.gameObject;
        SingletonMonobehaviour<PopupManager>.Instance.CloseRecursive(false);
        GameObject.Find("/Island").GetComponent<CityIsland>().StartBuilding(prefab);
    }

    #endregion
}
