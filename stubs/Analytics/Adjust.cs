// Stand-in for the Adjust SDK (com.adjust.sdk): tracked events are only logged.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public string eventToken { get; private set; }
        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }
    }

    public static class Adjust
    {
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            UnityEngine.Debug.Log("Adjust.trackEvent " + (adjustEvent == null ? "(null)" : adjustEvent.eventToken));
        }
    }
}
