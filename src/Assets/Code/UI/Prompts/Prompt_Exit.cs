/*
 * Quit confirmation popup: Setup wires cancel and the outside frame to hide the popup, wires the
 * quit button to Application.Quit, and then shows it.
 */
using Code.solnonia.Code.Login;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Exit : Base_Popup
    {
        [SerializeField] private Button _quitButton;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _ousideFrameButton;

        //------------------------------------------------------------------ setup
        public void Setup()
        {
            _cancelButton.onClick.AddListener(DestroyMessage);
            _quitButton.onClick.AddListener(QuitApp);
            _ousideFrameButton.onClick.AddListener(DestroyMessage);
            Show();
        }

        private void QuitApp()
        {
            // Ignored when running inside the Unity editor.
            Application.Quit();
        }

        public void DestroyMessage()
        {
            Hide();
        }
    }
}
