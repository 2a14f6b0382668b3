using Assets.Code.Auxiliary;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Code.IAP
{
    /// <summary>
    /// The platform's store. InitStore asks the store once per run; the mobile store counts as
    /// ready only once it has answered.
    /// </summary>
    [DisallowMultipleComponent]
    public class IAP_Controller : MonoBehaviour, IStoreListener
    {
        private bool _initializing;

        public void InitStore()
        {
            if (_initializing || Globals.General.STORE_READY_MOBILE)
            {
                return;
            }

            _initializing = true;
            UnityPurchasing.Initialize(this, new ConfigurationBuilder());
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _initializing = false;
            Globals.General.STORE_READY_MOBILE = true;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            _initializing = false;
            Debug.Log("Store not ready: " + error);
        }
    }
}
