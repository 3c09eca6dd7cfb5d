// Stand-in for Unity Analytics (UnityEngine.Analytics), a service: each event and user id is printed as one line
// ("analytics: Name key=value ...") and kept for the tests. Nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        /// <summary>Stand-in: the events sent, in order.</summary>
        public static List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        /// <summary>Stand-in: the user id set last.</summary>
        public static string UserId;

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData ?? new Dictionary<string, object>();
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, data));
            Console.WriteLine("analytics: " + string.Join(" ", new[] { customEventName }.Concat(data.Select(p => p.Key + "=" + p.Value))));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult SetUserId(string userId)
        {
            UserId = userId;
            Console.WriteLine("analytics: SetUserId " + userId);
            return AnalyticsResult.Ok;
        }
    }
}
