/// <summary>
/// A road selection popup whose four click handlers each cast the view's state to the road
/// selection state and forward the click to the matching method.
/// </summary>
public class RoadSelectionPopupView : PopupBaseView
{
    #region Public API

    public void OnRoadClicked()
    {
        ((RoadSelectionPopupState)State).RoadClicked();
    }

    public void OnWalkwayClicked()
    {
        ((RoadSelectionPopupState) State).WalkwayClicked();
    }

    public void OnRiverClicked()
    {
        ((RoadSelectionPopupState)State).RiverClicked();
    }

    public void OnRailClicked()
    {
        ((RoadSelectionPopupState)State).RailClicked();
    }

    #endregion
}
