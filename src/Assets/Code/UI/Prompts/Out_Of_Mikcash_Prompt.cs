/*
 * Pop-up shown when the player is out of mikcash; its action closes it and opens the lobby's
 * mikcash store.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using Assets.Code.Network;
using UnityEngine;

namespace Assets.Code.UI.Prompts
{
    public class Out_Of_Mikcash_Prompt : global::Code.solnonia.Code.Login.Base_Popup
    {

        public void OpenMikcashStore()
        {
            Hide();

            Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().OpenMikcashStore();
        }
    }
}
