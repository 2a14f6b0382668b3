/*
 * Reusable message pop-up with an accept button and a full-frame outside button. Setup fills the
 * texts, rewires both buttons from scratch and shows the pop-up. A click runs the caller's action
 * first and then closes the pop-up through DestroyMessage.
 */
using Code.solnonia.Code.Login;
using RTLTMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Accept : Base_Popup
    {
        [SerializeField]
        private RTLTextMeshPro _messageBody;
        [SerializeField]
        private RTLTextMeshPro _buttonText;
        [SerializeField]
        private Button _acceptButton;
        [SerializeField]
        private Button _ousideFrameButton;
        [SerializeField]
        private Image errorType;
        [SerializeField]
        private Sprite _errorIcon;

        [SerializeField]
        private GameObject _xButton;

        public void Setup(string message, UnityAction acceptAction = null, UnityAction outsideFrameAction = null, string buttonText = "אישור", bool includeX = true, bool generalErrorIcon = false)
        {
            // An explicit null would bypass the default parameter, so it is mapped back to the
            // same default label.
            if (buttonText == null)
            {
                buttonText = "אישור";
            }
            // When false the icon is left untouched, so a sprite set by an earlier Setup on this
            // object stays.
            if (generalErrorIcon)
            {
                errorType.sprite = _errorIcon;
            }

            _messageBody.text = message;
            _buttonText.text = buttonText;
            _xButton.SetActive(includeX);

            // RemoveAllListeners drops only listeners added from code. This clears what the
            // previous Setup added, while calls wired in the inspector remain.
            _acceptButton.onClick.RemoveAllListeners();
            _ousideFrameButton.onClick.RemoveAllListeners();
            // Re-enables both buttons, because a previous click may have left them
            // non-interactable.
            _acceptButton.interactable = true;
            _ousideFrameButton.interactable = true;

            // Listener order matters: the caller's action runs before the pop-up hides, and the
            // button is then disabled so a second click cannot repeat the action.
            if (acceptAction != null)
            {
                _acceptButton.onClick.AddListener(acceptAction);
                _acceptButton.onClick.AddListener(DestroyMessage);
                _acceptButton.onClick.AddListener(() =>
                {
                    _acceptButton.interactable = false;
                    return;
                });
            }
            else
            {
                // Without an accept action the button only closes the pop-up and stays
                // interactable.
                _acceptButton.onClick.AddListener(DestroyMessage);
            }


            if (outsideFrameAction == null)
            {
                _ousideFrameButton.onClick.AddListener(DestroyMessage);
                _ousideFrameButton.onClick.AddListener(() =>
                {
                    _ousideFrameButton.interactable = false;
                    return;
                });
            }
            else
            {
                _ousideFrameButton.onClick.AddListener(outsideFrameAction);
                _ousideFrameButton.onClick.AddListener(DestroyMessage);
                _ousideFrameButton.onClick.AddListener(() =>
                {
                    _ousideFrameButton.interactable = false;
                    return;
                });
            }

            Show();
        }


        /// <summary>
        /// Closing goes through Hide, not Destroy, so the object and its listeners remain; each
        /// Setup call replaces them.
        /// </summary>
        public void DestroyMessage()
        {
            Hide();
        }


    }
}
