/*
 * Instantiates the login canvas from an Addressables reference on Start and releases that
 * instantiation handle when this component is destroyed, tying the canvas to this object's
 * lifetime.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Code.Managers.Login
{
    public class Login_Asset_Manager : MonoBehaviour
    {
        [SerializeField]
        private AssetReference _loginCanvas;

        private GameObject _login;

        private AsyncOperationHandle<GameObject> _asyncOperationHandle;

        private void Start()
        {
            _asyncOperationHandle = Addressables.InstantiateAsync(_loginCanvas);
        }

        private void OnDestroy()
        {
            Addressables.Release(_asyncOperationHandle);
        }
    }
}
