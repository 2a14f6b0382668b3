/*
 * Error popup that shows the message passed to Setup; DestroyPopup hides the popup rather than
 * destroying it.
 */
using Code.solnonia.Code.Login;
using RTLTMPro;
using UnityEngine;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Server_Exception : Base_Popup
    {
        [SerializeField] private RTLTextMeshPro _errorMessage;

        //------------------------------------------------------------------ Setup
        public void Setup(string message)
        {
            _errorMessage.text = message;
            Show();
        }


        public void DestroyPopup()
        {
            Hide();
        }
    }
}
