// Stand-in for UnityEngine.Analytics (Unity Analytics): custom events are only logged.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            Debug.Log("Analytics.CustomEvent " + customEventName);
            // This stub always returns Ok, unlike Unity, whose result can report a disabled or
            // uninitialized service.
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics.CustomEvent " + customEventName + EventLog.Format(eventData));
            return AnalyticsResult.Ok;
        }
    }

    internal static class EventLog
    {
        internal static string Format(IDictionary<string, object> data)
        {
            if (data == null || data.Count == 0) return "";
            return " {" + string.Join(", ", data.Select(kv => kv.Key + "=" + kv.Value)) + "}";
        }
    }
}
