/*
 * Shows the instructions for either the London or the New York competition. ShowInstructions
 * toggles the matching panel and loads the presenter and flag sprites through Addressables,
 * assigning each sprite when its load completes.
 */
namespace Assets.Code.Managers.Lobby_Managers
{
    using UnityEngine;
    using UnityEngine.AddressableAssets;
    using UnityEngine.ResourceManagement.AsyncOperations;
    using UnityEngine.ResourceManagement.ResourceProviders;
    using UnityEngine.SceneManagement;
    using UnityEngine.Serialization;
    using UnityEngine.UI;

    public class Instructions_Manager : MonoBehaviour, UI_Behaviour
    {

        [SerializeField]
        private GameObject _newYorkInstructions;
        [SerializeField]
        private GameObject _londonInstructions;
        
        [SerializeField]
        private AssetReferenceSprite _bennySprite;
        [SerializeField]
        private AssetReferenceSprite _pattySprite;
        
        [SerializeField]
        private AssetReferenceSprite _usSprite;
        [SerializeField]
        private AssetReferenceSprite _ukSprite;

        [SerializeField]
        private Image _presentor;
        [SerializeField]
        private Image _flag;

        private AsyncOperationHandle<GameObject> _asyncOperationHandle;
        
        public void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Destroys the whole object rather than deactivating it, so this instance cannot be shown
        /// again.
        /// </summary>
        public void Hide()
        {
            Destroy(gameObject);
        }
        
        public void ShowInstructions(string type)
        {
            // Only the exact string london selects London. Any other value, including a different
            // letter case, shows New York.
            if (type.Equals("london"))
            {
                _newYorkInstructions.SetActive(false);
                _londonInstructions.SetActive(true);
                // Each call starts a load, or reuses one a reference already holds, and the handles
                // are not released. The sprites are assigned
                // only when the loads complete, so repeated calls can finish in any order.
                LoadSprite(_bennySprite, ChangePresentor);
                LoadSprite(_ukSprite, ChangeFlag);
            }
            else
            {
                _newYorkInstructions.SetActive(true);
                _londonInstructions.SetActive(false);
                LoadSprite(_pattySprite, ChangePresentor);
                LoadSprite(_usSprite, ChangeFlag);
            }
        }

        private void ChangePresentor(AsyncOperationHandle<Sprite> obj)
        {
            _presentor.sprite = obj.Result;
            // Resizes the image to the loaded sprite's native size.
            _presentor.SetNativeSize();
        }
        
        private void ChangeFlag(AsyncOperationHandle<Sprite> obj)
        {
            _flag.sprite = obj.Result;
        }

        /// <summary>
        /// Reuses the reference's existing operation when it is valid, converted to a typed Sprite
        /// handle, so a second call does not start another load of the same asset. Otherwise it
        /// starts a new load.
        /// </summary>
        private static void LoadSprite(AssetReferenceSprite reference, System.Action<AsyncOperationHandle<Sprite>> onLoaded)
        {
            AsyncOperationHandle<Sprite> handle = reference.OperationHandle.IsValid()
                ? reference.OperationHandle.Convert<Sprite>()
                : reference.LoadAssetAsync<Sprite>();
            handle.Completed += onLoaded;
        }
    }
}
