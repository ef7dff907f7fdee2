// Stand-in for the Facebook Unity SDK (Facebook.Unity.FB): app events are only logged.
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string values = parameters == null || parameters.Count == 0 ? "" : " {" + string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value)) + "}";
            UnityEngine.Debug.Log("FB.LogAppEvent " + logEvent + (valueToSum.HasValue ? " valueToSum=" + valueToSum.Value : "") + values);
        }
    }
}
