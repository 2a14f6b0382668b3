// Stand-in for the Unity Localization package's LocalizeStringEvent: a component that hands the
// string of its entry to OnUpdateString whenever the string is updated. There are no string tables
// here, so an update comes only from a caller.
using UnityEngine.Events;

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        public UnityEvent<string> OnUpdateString = new UnityEvent<string>();

        protected virtual void UpdateString(string value)
        {
            OnUpdateString.Invoke(value);
        }
    }
}
