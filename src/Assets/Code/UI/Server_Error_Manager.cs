/*
 * Routes server "popup" responses to PopupRecieved while the component is enabled. OnEnable builds
 * the handler map and then subscribes to Extension_Responder, and OnDisable unsubscribes.
 * Server_Exceptions_Listener registers the same "popup" key.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.UI
{
    public partial class Server_Error_Manager : MonoBehaviour, IResponse_Handler
    {
        private Dictionary<string, Action<object>> _responseHandlers;
        public Dictionary<string, Action<object>> ResponseHandlers
        {
            get { return _responseHandlers; }
            set { _responseHandlers = value; }
        }
        
        public void OnEnable()
        {
            InitializeHandlers();
            SubscribeToResponses();
        }

        public void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        public void SubscribeToResponses()
        {
            Extension_Responder.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Extension_Responder.Instance.Unsubscribe(this);
        }

        /// <summary>
        /// The map is rebuilt on every enable, replacing the previous one.
        /// </summary>
        public void InitializeHandlers()
        {
            // response handlers 
            ResponseHandlers = new Dictionary<string, Action<object>>
            {
                {"popup", PopupRecieved}
            };
        }
    }
}
