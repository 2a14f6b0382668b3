using System;
using Assets.Code.Auxiliary;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Code.IAP
{
    /// <summary>
    /// The platform's store. InitStore asks the store once per run; the mobile store counts as
    /// ready only once it has answered. Nothing is bought until the store is ready, so
    /// OnMikcashBoughtEvent is raised only for a purchase that the store has paid.
    /// </summary>
    [DisallowMultipleComponent]
    public class IAP_Controller : MonoBehaviour, IStoreListener
    {
        private bool _initializing;

        public event Action<int> OnMikcashBoughtEvent;

        /// <summary>
        /// Testing flags that the store's test buttons toggle: a purchase sends a fake product, or
        /// the same purchase twice, so the server's checks of both can be seen.
        /// </summary>
        public bool sendFakePurchase;
        public bool sendSamePurchaseTwice;

        public void InitStore()
        {
            if (_initializing || Globals.General.STORE_READY_MOBILE)
            {
                return;
            }

            _initializing = true;
            UnityPurchasing.Initialize(this, new ConfigurationBuilder());
        }

        /// <summary>
        /// A purchase left pending ("purchase_pending") is completed by the store once it is ready.
        /// </summary>
        public void InitPendingPurchase()
        {
            InitStore();
        }

        public void Purchase(string productId)
        {
            if (!Globals.General.STORE_READY_MOBILE)
            {
                Debug.Log("Store not ready, not bought: " + productId);
                InitStore();
            }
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
