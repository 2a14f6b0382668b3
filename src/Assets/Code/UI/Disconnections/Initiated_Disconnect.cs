/*
 * Disconnect resets the local player by replacing Globals.Player.Myself with a new Player.Me; it
 * clears nothing else.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI.Prompts;
using Code.Auxiliary;
using Code.Managers;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.UI.Disconnections
{
    public class Initiated_Disconnect
    {
        public void Disconnect()
        {
            Globals.Player.Myself = new Player.Me();
        }
    }
}
