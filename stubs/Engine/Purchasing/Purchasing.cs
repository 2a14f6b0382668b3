// Stand-in for UnityEngine.Purchasing (the platform's app store): the store is never available, so
// initialising it fails and nothing is ever paid. Only a test's own call may set another answer.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class Product
    {
        public string id;
        public override string ToString() => id;
    }

    public interface IStoreController { }
    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
    }

    public class ConfigurationBuilder
    {
        public readonly Dictionary<string, ProductType> Products = new Dictionary<string, ProductType>();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { Products[id] = type; return this; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Why initialising fails; a test may set it to null to have a store.</summary>
        public static InitializationFailureReason? Refusal = InitializationFailureReason.PurchasingUnavailable;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (Refusal.HasValue) listener.OnInitializeFailed(Refusal.Value);
            else listener.OnInitialized(null, null);
        }
    }
}
