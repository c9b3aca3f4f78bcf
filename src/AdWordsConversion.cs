/*
 * Tracking event holding a single settable conversion value in euros.
 */
using IXBEROEngine.Tracking;

class AdWordsConversion : ITrackingEvent
{
    public decimal EuroValue { get; set; }
}
