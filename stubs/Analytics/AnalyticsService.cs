// Plain stand-in for the analytics service (not the service): it keeps and logs each event the game reports.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    public static class AnalyticsService
    {
        public static readonly List<string> Events = new List<string>();

        public static void Event(string eventId, string label)
        {
            string line = label == null ? eventId : eventId + ": " + label;
            Events.Add(line);
            Debug.Log("Analytics stand-in: " + line);
        }
    }
}
