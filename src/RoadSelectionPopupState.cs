/*
 * Popup for choosing what kind of path to lay: each button closes the popup and then starts road
 * building on the island with the matching prefab. Init finds the island and logs warnings if it
 * or its CityIsland component is missing.
 */
using UnityEngine;

public class RoadSelectionPopupState : PopupBaseState
{
    public GameObject roadPrefab;
    public GameObject walkwayPrefab;
    public GameObject riverPrefab;
    public GameObject railPrefab;

    CityIsland Island;

    public override void Init()
    {
        base.Init();
        GameObject island = GameObject.Find("/Island");
        // If either lookup fails, Island stays null and only a warning is logged.
        if (island != null)
        {
            Island = island.GetComponent<CityIsland>();
            if (Island == null)
            {
                Debug.LogWarning(string.Format("{0} has no CityIsland", island.name));
            }
        }
        else
        {
            Debug.LogWarning(string.Format("/Island not found"));
        }
    }

    public void RoadClicked()
    {
        // A button with no prefab assigned does nothing.
        if (roadPrefab != null)
        {
            // Building starts in the close callback, so the popup has finished closing first.
            ClosePopup(() =>
            {
                Island.StartBuildingRoad(roadPrefab);
            });
        }
    }

    public void WalkwayClicked()
    {
        if (walkwayPrefab != null)
        {
            ClosePopup(() =>
            {
                Island.StartBuildingRoad(walkwayPrefab);
            });
        }
    }

    public void RiverClicked()
    {
        if (riverPrefab != null)
        {
            ClosePopup(() =>
            {
                Island.StartBuildingRoad(riverPrefab);
            });
        }
    }
    public void RailClicked()
    {
        if (railPrefab != null)
        {
            ClosePopup(() =>
            {
                Island.StartBuildingRoad(railPrefab);
            });
        }
    }
}
