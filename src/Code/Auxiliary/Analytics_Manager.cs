/*
 * Forwards custom event names to Unity Analytics through a scene singleton, and flushes any queued
 * events when that object is destroyed.
 */
using Assets.Code.Auxiliary;
using Analytics = UnityEngine.Analytics.Analytics;

namespace Code.Auxiliary
{
    public class Analytics_Manager : Mono_Singleton<Analytics_Manager>
    {
        public void SendCustomEvent(string message)
        {
            Analytics.CustomEvent(message);
        }
        
        private void OnDestroy()
        {
            Analytics.FlushEvents();
        }
    }
}
