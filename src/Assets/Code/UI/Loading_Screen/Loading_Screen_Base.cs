/*
 * Base for loading screens that ties a GameObject's lifetime to an Addressables operation handle.
 * SetupHandle stores the handle, and OnDestroy releases it if it is still valid. Clear destroys
 * the object, so it also frees the loaded asset. Show and Hide only toggle the object's active
 * state.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Assets.Code.UI.Loading_Screen
{
    public abstract class Loading_Screen_Base : MonoBehaviour, UI_Behaviour
    {
        [SerializeField]
        private AsyncOperationHandle _handle;

        public void SetupHandle(AsyncOperationHandle handle)
        {
            _handle = handle;
        }

        public virtual void Clear()
        {
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            // IsValid stops a release of a handle that was never set or has already been released.
            if (_handle.IsValid())
            {
                Addressables.Release(_handle);
            }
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
