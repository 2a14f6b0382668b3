/*
 * Sends a keep-alive ping to the server after a long quiet period, but only if the user has
 * pressed a key meanwhile. Any extension reported as sent, or a lost connection, restarts the
 * count.
 */
using Assets.Code.Network;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Auxiliary
{
    public class Ping_Server_On_Focus : MonoBehaviour
    {
        private float _time;
        private const int TIMEOUT_TIME_THRESHOLD = 540;
        private bool _sendPing;

        private void OnEnable()
        {
            // Subscriptions are paired with the removals in OnDisable, so a disabled object
            // receives no network callbacks.
            Comm.Get.OnExtensionSent += ExtensionSent;
            Comm.Get.OnConnectionLostEvent += ConnectionLost;
        }

        private void ConnectionLost()
        {
            _time = 0;
            _sendPing = false;
        }

        private void OnDisable()
        {
            Comm.Get.OnExtensionSent -= ExtensionSent;
            Comm.Get.OnConnectionLostEvent -= ConnectionLost;
        }

        private void Update()
        {
            // Time counts only while connected.
            if(!Comm.Get.IsConnected()) return;
            
            _time += Time.deltaTime;
            if (Input.anyKeyDown)
            {
                _sendPing = true;
            }

            // Both conditions are needed: 540 seconds since the last reported send and a key press
            // since then, so an idle user sends nothing.
            if (_time > TIMEOUT_TIME_THRESHOLD && _sendPing)
            {
                Comm.Get.SendExtension("ping", null, "ExtManager", "json");
            }
        }

        private void ExtensionSent()
        {
            // Any extension reported as sent restarts the wait and clears the key flag.
            _time = 0;
            _sendPing = false;
        }
    }
}
