/*
 * Shows a one-button message popup whose accept button and surrounding frame each run an optional
 * caller action and then hide the popup. Setup clears old listeners, fills in the message and the
 * button label, wires both buttons and calls Show, so the same instance can be reused for the next
 * message.
 */
using RTLTMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Code.solnonia.Code.Login;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Action : Base_Popup
    {
        [SerializeField] private RTLTextMeshPro _messageBody;
        [SerializeField] private RTLTextMeshPro _buttonText;
        [SerializeField] private Button _acceptButton;
        [SerializeField] private Button _ousideFrameButton;
        [SerializeField] private Image errorType;

        //------------------------------------------------------------------ setup
        public void Setup(string message, UnityAction acceptAction = null, UnityAction ousideFrameAction = null, string buttonText = "אישור")
        {
            // An explicit null label falls back to the same default as the parameter default.
            if (buttonText == null)
                buttonText = "אישור";
            _messageBody.text = message;
            _buttonText.text = buttonText;
            // Clearing first keeps listeners from an earlier Setup call from firing again when the
            // popup is reused.
            _acceptButton.onClick.RemoveAllListeners();
            _ousideFrameButton.onClick.RemoveAllListeners();
            if (acceptAction != null)
            {
                _acceptButton.onClick.AddListener(acceptAction);
                _acceptButton.onClick.AddListener(DestroyMessage);
            }
            else
            {
                _acceptButton.onClick.AddListener(DestroyMessage);
            }

            if (ousideFrameAction == null)
                _ousideFrameButton.onClick.AddListener(DestroyMessage);
            else
            {
                _ousideFrameButton.onClick.AddListener(ousideFrameAction);
                _ousideFrameButton.onClick.AddListener(DestroyMessage);
            }
            Show();
        }

        /// <summary>
        /// Hides rather than destroys, so the instance stays available for the next Setup.
        /// </summary>
        public void DestroyMessage()
        {
            Hide();
        }
    }
}
