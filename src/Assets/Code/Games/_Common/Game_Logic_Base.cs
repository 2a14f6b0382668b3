/*
 * Serves as a shared base for game components that talk to a server extension. On enable it has
 * the subclass build its response handler table and then subscribes to Extension_Responder, and on
 * disable it unsubscribes.
 */
using Assets.Code.Auxiliary;
using LitJson;
using Assets.Code.Managers;
using Assets.Code.UI;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using System;

namespace Assets.Code.Games._Common
{
    public abstract class Game_Logic_Base : MonoBehaviour, IResponse_Handler
    {
        /// <summary>
        /// Set in the inspector.
        /// </summary>
        [SerializeField]
        protected string ExtensionName;
        protected int Score;
        private Dictionary<string, Action<object>> _responseHandlers;

        /// <summary>
        /// Subclasses must fill ResponseHandlers here, because OnEnable subscribes immediately
        /// afterwards.
        /// </summary>
        public abstract void InitializeHandlers();

        /// <summary>
        /// An override that skips the base call loses both the handler setup and the subscription.
        /// </summary>
        protected virtual void OnEnable()
        {
            InitializeHandlers();
            SubscribeToResponses();
        }

        protected virtual void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        /// <summary>
        /// Does nothing by default, and subclasses override it to end the game.
        /// </summary>
        public virtual void ExitGame(bool updateProgress = true, string room = "l")
        {
        }

        public Dictionary<string, Action<object>> ResponseHandlers { get => _responseHandlers; set => _responseHandlers = value; }

        public void SubscribeToResponses()
        {
            Extension_Responder.Instance.Subscribe(this);
        }
        public void UnsubscribeFromResponses()
        {
            Extension_Responder.Instance.Unsubscribe(this);
        }
    }
}
