/*
 * Closing this popup marks the free present as seen for the current user, returns the lobby to
 * game selection and hides the popup.
 */
using Assets.Code.Auxiliary;
using Assets.Code.UI;
using Assets.Code.UI.Prompts;
using Code.IAP;
using Code.solnonia.Code.Login;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Store
{
	public class Free_Present_View : Base_Popup
	{
		public void ClosePopup()
		{
            // Adding the user name to the key gives each account on the device its own flag.
            PlayerPrefs.SetString("free_present" + Globals.Player.Myself.UserName, "true");
            Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().OpenGameSelection();
            Hide();
        }
	}
}
