/*
 * Forced-update popup: Setup only shows it, and the accept button, wired once in Start, opens
 * Globals.General.WINDOWS_URL and then quits the application.
 */
using Assets.Code.Auxiliary;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;
using Code.solnonia.Code.Login;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Update_Version : Base_Popup
    {
        [SerializeField] private RTLTextMeshPro _buttonText;
        [SerializeField] private Button _acceptButton;

        private void Start()
        {
            _acceptButton.onClick.AddListener(DownloadNewVersion);
        }

        //------------------------------------------------------------------ setup
        public void Setup()
        {
            Show();
        }

        public void DownloadNewVersion()
        {
            // The URL is opened before quitting, so the request is made while the app is still
            // running.
            Application.OpenURL(Globals.General.WINDOWS_URL);
            Application.Quit();
        }
    }
}
