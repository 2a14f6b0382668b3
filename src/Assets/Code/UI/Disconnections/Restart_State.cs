using Assets.Code.Auxiliary;
using Assets.Code.Events;
using Assets.Code.Managers;
using Assets.Code.UI;
using Code.Auxiliary.Enums;
using Code.Managers;
using DG.Tweening;
using LitJson;
using UI;
using UI.Prompts;
using UnityEngine;
using UnityEngine.Events;
using Code.MyEvent;

namespace Assets.Code.UI.Disconnections
{
    /// <summary>
    /// Both overrides do nothing, so using this state has no effect.
    /// </summary>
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
