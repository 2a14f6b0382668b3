/*
 * Subclass of Disconnection_State whose ShowPopup and ExecuteAction overrides have empty bodies,
 * so calling either has no effect.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI;
using Code.Managers;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.UI.Disconnections
{
    public class Restart_State : Disconnection_State
    {
        public override void ShowPopup()
        {
        }

        public override void ExecuteAction()
        {
        }
    }
}
