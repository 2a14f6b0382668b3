using System;
using UnityEngine;

namespace Assets.Code.Managers
{
    /// <summary>
    /// Tells whether the device has a microphone for the voice answers.
    /// </summary>
    public class Microphone_Manager : MonoBehaviour
    {
        /// <summary>
        /// With no microphone, onNotConnected (when given) is called before false is returned.
        /// </summary>
        public bool MicrophoneConnected(Action onNotConnected = null)
        {
            if (Microphone.devices.Length > 0)
            {
                return true;
            }
            onNotConnected?.Invoke();
            return false;
        }
    }
}
