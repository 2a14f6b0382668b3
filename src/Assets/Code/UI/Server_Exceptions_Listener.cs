/*
 * Turns server popups that carry the exception code into a Prompt_Server_Exception. OnEnable
 * builds the handler map before subscribing, so the map exists by the time Extension_Responder
 * holds this listener. OnDisable unsubscribes, which stops popups from reaching it while the
 * object is inactive.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Games._Common;
using Assets.Code.Managers;
using Assets.Code.UI.Prompts;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.UI
{
    [DisallowMultipleComponent]
    public class Server_Exceptions_Listener : MonoBehaviour, IResponse_Handler
    {
        /// <summary>
        /// Popup id that marks a server exception; popups with other ids are ignored here.
        /// </summary>
        private const int SERVER_EXCEPTION_CODE = 1003;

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

        public void InitializeHandlers()
        {
            // response handlers 
            ResponseHandlers = new Dictionary<string, Action<object>>
            {
                {"popup", PopupRecieved}
            };
        }

        /// <summary>
        /// A payload that is not JsonData is logged as an error. A popup with id 1003 shows its
        /// "str1" text in the exception prompt, and a missing or different id does nothing.
        /// </summary>
        private void PopupRecieved(object jsonDataObject)
        {
            if (!(jsonDataObject is JsonData jsonData))
            {
                Debug.LogError(" >> Server_Exceptions_Listener >>  PopupRecieved >> Wrong parameter type!");
                return;
            }

            if(jsonData["id"] != null && (int)jsonData["id"] == SERVER_EXCEPTION_CODE)
            {
                string message = (string)jsonData["str1"];

                UI_Manager.Instance.GetPrompt<Prompt_Server_Exception>(n => n.Setup(message));
            }
            
        }
    }
}
