/*
 * Back button that hides itself when Comm reports a lost connection. It subscribes on enable and
 * unsubscribes on disable, and the overload that takes a reason only adapts the event signature.
 */
using Assets.Code.Network;
using Code.solnonia.Code.Network;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.solnonia.Code.Login.MVC
{
    public class Users_Back_Button : MonoBehaviour, UI_Behaviour
    {
        private void OnEnable()
        {
            Comm.Get.OnConnectionLostEvent += Hide;
        }
        
        private void OnDisable()
        {
            Comm.Get.OnConnectionLostEvent -= Hide;
        }

        void Hide(Connection_Lost_Reason reason)
        {
            Hide();
        }
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
