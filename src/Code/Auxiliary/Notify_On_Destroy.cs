/*
 * Carries an asset reference and two load handles. When its object is destroyed, it raises one
 * event per field, each passing the stored value together with itself so listeners can tell which
 * holder went away.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Code.Auxiliary
{
    public class Notify_On_Destroy : MonoBehaviour
    {

        public AssetReference Reference;
        public AsyncOperationHandle<Sprite> Sprite;
        public AsyncOperationHandle<GameObject> GO;
        
        public event Action<AssetReference, Notify_On_Destroy> Destroyed;
        public event Action<AsyncOperationHandle<Sprite>, Notify_On_Destroy> DestroyedSprite;
        public event Action<AsyncOperationHandle<GameObject>, Notify_On_Destroy> DestroyedGO;

        private void OnDestroy()
        {
            // All three events fire whether or not their field was assigned; unassigned handles
            // are passed as their default value.
            Destroyed?.Invoke(Reference, this);
            DestroyedSprite?.Invoke(Sprite, this);
            DestroyedGO?.Invoke(GO, this);
        }
    }
}
