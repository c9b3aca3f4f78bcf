/*
 * Records one player action on a building, with the player's level, and turns it into an analytics
 * event on request. Only a GoogleEvent target gives a result; any other target returns null, and
 * the list conversion always returns null.
 */
using UnityEngine;
using System.Collections.Generic;
using IXBERO.Core;
using IXBEROEngine;
using IXBEROEngine.Tracking;

/// <summary>
/// Game-event to track what actions the player took on buildings.
/// </summary>
public class BuildingAction : IGameEvent
{
    public enum Actions
    {
        Construction,
        Upgrade,
        Destroy,
        Activate
    }

    public Actions Action { get; protected set; }
    public long XPLevel { get; protected set; }
    public string BuildingKey { get; protected set; }

    public BuildingAction(Actions action, string buildingKey)
    {
        Action = action;
        BuildingKey = buildingKey;
        // The level is read once here, so the event reports the level at the time of the action,
        // not at the time of conversion.
        XPLevel = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Level;
    }

    public ITrackingEvent Convert (ITrackingEvent type)
	{
		if (type is GoogleEvent) {
			return new GoogleEvent ("Building events", Action.ToString (), BuildingKey, XPLevel);
		}
		return null;
	}
	public List<ITrackingEvent> ConvertToMany(ITrackingEvent type) {
		return null;
	}
}
