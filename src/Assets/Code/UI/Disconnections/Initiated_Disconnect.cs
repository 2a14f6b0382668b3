using Assets.Code.Auxiliary;
using Assets.Code.Events;
using Assets.Code.Managers;
using Assets.Code.UI.Prompts;
using Code.Auxiliary;
using Code.Auxiliary.Enums;
using Code.Managers;
using Code.MyEvent;
using LitJson;
using UI;
using UI.Prompts;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.UI.Disconnections
{
    /// <summary>
    /// Clears only the local player. It does not touch the connection or the scene.
    /// </summary>
    public class Initiated_Disconnect
    {
        public void Disconnect()
        {
            Globals.Player.Myself = new Player.Me();
        }
    }
}
