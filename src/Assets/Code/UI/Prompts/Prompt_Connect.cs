/*
 * Popup whose buttons start the disconnection flow through the scene's Disconnection_Handler, with
 * Register first setting the login state; DestroyMessage only hides the popup.
 */
using Assets.Code.Auxiliary;
using Assets.Code.UI.Disconnections;
using Code.solnonia.Code.Login;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Connect : Base_Popup
    {
        public void Connect()
        {
            Object_Mapper.FindObjectOfType<Disconnection_Handler>().InitiateDisconnection();
        }

        public void Register()
        {
            // Set before the disconnection begins, so the new state is already in place while it
            // runs.
            Globals.LoginState = global::Code.Managers.Login.Fast_Login.Register;
            Object_Mapper.FindObjectOfType<Disconnection_Handler>().InitiateDisconnection();
        }

        public void DestroyMessage()
        {
            Hide();
        }
    }
}
