/*
 * Plays a click or hover sound for a UI Button, then asks a scene Buttons_Manager to block
 * repeated clicks. Clicks and hovers on a non-interactable button are ignored. If an addressable
 * sound is assigned, a click loads that clip asynchronously in a coroutine before playing it;
 * otherwise the shared default click sound plays. The Button is cached in Start, so pointer events
 * that arrive before Start would find it null.
 */
using System.Collections;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Button))]
    public class Button_Controller : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// When false, the button stays non-interactable after its first click instead of being
        /// re-enabled after the delay.
        /// </summary>
        [SerializeField] private bool _enableFurtherClicks = true;
        [SerializeField] private AssetReference _sound;
        private Button _button;

        private void Start()
        {
            _button = GetComponent<Button>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!_button.interactable)
            {
                return;
            }

            if (_sound.RuntimeKeyIsValid())
            {
                StartCoroutine(PlayClickSound());
            }
            else
            {
                Sound_Manager.Instance.PlayClickSound();
            }

            Object_Mapper.FindObjectOfType<Buttons_Manager>().DelayDoubleClicks(_button, _enableFurtherClicks);
        }

        private IEnumerator PlayClickSound()
        {
            var operationHandle = Addressables.LoadAssetAsync<AudioClip>(_sound);
            yield return operationHandle;
            Sound_Manager.Instance.PlaySound(operationHandle.Result);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!_button.interactable)
            {
                return;
            }
            
            Sound_Manager.Instance.PlayHoverSound();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
