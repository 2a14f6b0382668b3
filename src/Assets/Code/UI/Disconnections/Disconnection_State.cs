/*
 * Abstract base for disconnection states: each subclass must override ShowPopup and ExecuteAction.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI;
using Code.Auxiliary;
using Code.Managers;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.UI.Disconnections
{
    public abstract class Disconnection_State
    {
        public abstract void ShowPopup();
        public abstract void ExecuteAction();
    }
}
