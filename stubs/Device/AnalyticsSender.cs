// Stand-in for the analytics service's sender: prints one line per event
using System;
using System.Collections.Generic;
using System.Linq;

public static class AnalyticsSender
{
    public static void Send(string eventType, IDictionary<string, object> fields)
    {
        Console.WriteLine("[analytics] " + eventType + (fields == null ? string.Empty : " " + string.Join(" ", fields.Select(f => f.Key + "=" + f.Value))));
    }
}
