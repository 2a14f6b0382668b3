// Stand-in for Unity Analytics (UnityEngine.Analytics), an outside service: events are written to
// the log and nothing is sent.
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0 }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            Debug.Log("analytics: " + customEventName);
            return AnalyticsResult.Ok;
        }

        public static void FlushEvents()
        {
        }
    }
}
