/*
 * Lists currency exchange deals as buttons in a grid and rebuilds the whole list on each
 * DisplayDeals call. Open pushes an unlimited-FPS request to FPSLimiter and Close pops it, both
 * keyed by this view, so the two calls must come in pairs.
 */
using IXBERO.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CurrencyExchangeOfficePopupView : PopupBaseView
{
    public UIGrid Grid;

    public GameObject ExchangeCurrencyButtonPrefab;

    /// <summary>
    /// Buttons created by the last DisplayDeals call, kept so the next call can destroy them before
    /// building new ones.
    /// </summary>
    private List<GameObject> instantiatedObjects = new List<GameObject>();

    public override void Close()
    {
        SingletonMonobehaviour<FPSLimiter>.Instance.PopUnlimitedFPSRequest(this);
        base.Close();
    }

    public void DisplayDeals(CIGCurrencyExchangeOffice.ExchangeDeal[] deals)
    {
        foreach (GameObject instantiatedObject in this.instantiatedObjects)
        {
            UnityEngine.Object.Destroy(instantiatedObject);
        }
        this.instantiatedObjects.Clear();
        for (int i = 0; i < deals.Length; i++)
        {
            GameObject buttonObject = NGUITools.AddChild(this.Grid.gameObject, this.ExchangeCurrencyButtonPrefab);
            this.instantiatedObjects.Add(buttonObject);
            // Prefixes the deal index to the object name, so the third deal's button gets "2" in
            // front.
            buttonObject.name = string.Concat(i, buttonObject.name);
            ExchangeButton exchangeButton = buttonObject.GetComponent<ExchangeButton>();
            // The last argument is true for the first deal, and for every later deal it is whether
            // the previous deal is active. For example, deals[2] receives deals[1].Active.
            exchangeButton.SetExchangeDeal(deals[i], base.State as PopupBaseState, (i <= 0 ? true : deals[i - 1].Active));
            exchangeButton.Panel.depth = 101;
        }
        // Grid layout is deferred by one frame because Object.Destroy only takes effect at the end
        // of the frame. Repositioning now would still count the old buttons.
        base.StartCoroutine(this.WaitOneFrame());
    }

    public override void Open()
    {
        base.Open();
        SingletonMonobehaviour<FPSLimiter>.Instance.PushUnlimitedFPSRequest(this);
    }

    private IEnumerator WaitOneFrame()
    {
        yield return null;
        this.Grid.enabled = true;
        this.Grid.Reposition();
    }
}
