/// <summary>
/// A speed-up confirmation popup that shows cost and time texts. Confirm and cancel reach the
/// speed-up state only while the popup state is not closed, so taps that arrive later do nothing.
/// </summary>
public class SpeedupPopupView : PopupBaseView
{
    public UILabel CostLabel;
    public UILabel TimeLabel;

    #region Public API

    public void OnConfirmClicked()
    {
        if(!this.PopupState.Closed)
            ((SpeedupPopupState)State).Confirm();
    }

    public void OnCancelClicked()
    {
        if (!this.PopupState.Closed)
            ((SpeedupPopupState)State).Cancel();
    }

    public void UpdateInfo(string cost, string time)
    {
        CostLabel.text = cost;
        TimeLabel.text = time;
    }

    #endregion
}
