/*
 * Disconnect confirmation popup: Setup sets the message, rewires the three buttons and shows the
 * popup. Cancel and the outside frame hide it, while the disconnect button runs only the caller's
 * action and does not hide the popup itself.
 */
using Code.solnonia.Code.Login;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_User_Exit : Base_Popup
    {
        [SerializeField] private Button _disconnectButton;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _ousideFrameButton;

        //------------------------------------------------------------------ setup
        public void Setup(string message, UnityAction action)
        {
            _message.text = message;
            // Cleared first, so reusing the instance does not stack actions from earlier calls.
            _disconnectButton.onClick.RemoveAllListeners();
            _cancelButton.onClick.RemoveAllListeners();
            _ousideFrameButton.onClick.RemoveAllListeners();
            _disconnectButton.onClick.AddListener(action);
            _cancelButton.onClick.AddListener(DestroyMessage);
            _ousideFrameButton.onClick.AddListener(DestroyMessage);
            Show();
        }

        public void DestroyMessage()
        {
            Hide();
        }
    }
}
