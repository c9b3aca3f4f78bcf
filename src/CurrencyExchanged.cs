/*
 * Captures an amount of gold bought and the player's level at that moment, and turns them into a
 * GoogleEvent. Any other target type, and every list conversion, returns null.
 */
using System.Collections.Generic;
using IXBERO.Core;
using IXBEROEngine;
using IXBEROEngine.Tracking;

/// <summary>
/// Game-event to track the amount of gold bought.
/// </summary>
public class CurrencyExchanged : IGameEvent
{
    public long Gold { get; protected set; }
    public int XPLevel { get; protected set; }

    public CurrencyExchanged(long gold)
    {
        Gold = gold;
        XPLevel = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Level;
    }

    public ITrackingEvent Convert(ITrackingEvent type)
	{
		if (type is GoogleEvent) {
			// The level goes into the label text, for example level 12 gives "XP Level 12", and
			// the gold amount becomes the integer value.
			return new GoogleEvent ("Gold plus", "Exchange office",  string.Format("XP Level {0}", XPLevel), (int)Gold);
		}
		return null;
	}
	public List<ITrackingEvent> ConvertToMany(ITrackingEvent type) {
		return null;
	}
}
