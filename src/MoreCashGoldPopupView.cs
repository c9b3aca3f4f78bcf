/*
 * A singleton popup that offers extra currency. UpdateInfo replaces the grid's payment buttons
 * with one prefab instance per option, lays them out, and two frames later fits the background
 * around them. Button callbacks hand off to the linked state.
 */
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

public class MoreCashGoldPopupView : SingletonMonobehaviour<MoreCashGoldPopupView>
{
    public MoreCashGoldPopupState State;
    public UILabel TitleLabel;
    public UIGridPivot Grid;
    public UIEnvelopContent Background;
    public GameObject PaymentButtonPrefab;

    private BuyMoreCurrencyButton.BuyMoreCurrency[] paymentButtons;
    private List<GameObject> instances = new List<GameObject>();

    public void UpdateInfo(string title, string spriteName, string IAP, BuyMoreCurrencyButton.BuyMoreCurrency[] paymentOptions)
    {
        TitleLabel.text = title;
        paymentButtons = paymentOptions;

        // Old buttons are detached before Destroy because Unity destroys objects only at the end
        // of the frame, so Reposition would otherwise still lay them out.
        for (int i = instances.Count - 1; i > -1; i--)
        {
            instances[i].transform.parent = null;
            Destroy(instances[i]);
            instances.RemoveAt(i);
        }

        for (int i = 0; i < paymentButtons.Length; i++)
        {
            GameObject newButton = NGUITools.AddChild(Grid.gameObject, PaymentButtonPrefab);
            BuyMoreCurrencyButton currenyButton = newButton.GetComponent<BuyMoreCurrencyButton>();
            currenyButton.Data = paymentButtons[i];
            instances.Add(newButton);
        }

        Grid.enabled = true;
        Grid.Reposition();

        StartCoroutine(WaitOneFrame());
    }

    private IEnumerator WaitOneFrame()
    {
        // Two frames pass so the new buttons' layout settles before the background is wrapped
        // around it.
        yield return null;
        yield return null;
        Background.Execute();
    }

    public void OnBuyClicked()
    {
        State.BuyIAP();
    }

    public void OnGoToBankClicked()
    {
        State.OpenBank();
    }

    public void OnCloseClicked()
    {
        State.ClosePopup(false, false);
    }
}
