/*
 * Connects without credentials and runs a stored action once the connection can be used.
 * ConnectToTempUser stores the action and asks Connect_To_Server to connect with a null username
 * and password. The next room-list update from Comm marks the handler as connected and runs the
 * action once, and a lost connection clears the flag that IsLoggedIn reports. The event and
 * response subscriptions last only while the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.Network;
using Code.solnonia.Code.Login.MVC;
using Code.solnonia.Code.Network;
using LitJson;
using UnityEngine;

namespace Code.solnonia.Code.Login
{
    public class Temp_Connection_Handler : MonoBehaviour, IResponse_Handler
    {
        /// <summary>
        /// Only the latest action is kept, so a second ConnectToTempUser before a room-list update
        /// replaces the first.
        /// </summary>
        System.Action _pendingAction = null;
        /// <summary>
        /// Set by a room-list update, not by the connect call itself, and cleared when the
        /// connection is lost.
        /// </summary>
        private bool _connected;

        private Dictionary<string, Action<object>> _responseHandlers;

        public Dictionary<string, Action<object>> ResponseHandlers
        {
            get { return _responseHandlers; }
            set { _responseHandlers = value; }
        }

        public void SubscribeToResponses()
        {
            Extension_Responder.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Extension_Responder.Instance.Unsubscribe(this);
        }

        public void OnDisable()
        {
            // Removes the same handlers OnEnable added, so repeated enable and disable cycles do
            // not stack subscriptions.
            Comm.Get.OnRoomListUpdateEvent -= OnRoomListUpdate;
            Comm.Get.OnConnectionLostEvent -= OnConnectionLost;
            UnsubscribeFromResponses();
        }

        void OnRoomListUpdate(System.Collections.Hashtable roomlist)
        {
            _connected = true;
            // The action is cleared before it runs, so later room-list updates do not run it again.
            var action = _pendingAction;
            _pendingAction = null;
            action?.Invoke();
        }

        public void OnEnable()
        {
            Comm.Get.OnRoomListUpdateEvent += OnRoomListUpdate;
            Comm.Get.OnConnectionLostEvent += OnConnectionLost;
            InitializeHandlers();
            SubscribeToResponses();
        }

        void OnConnectionLost()
        {
            _connected = false;
        }


        public void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, Action<object>>()
            {
                {"temp_ok", TempResponse},
            };
        }

        public bool IsLoggedIn()
        {
            // True after a room-list update has arrived since the last lost connection.
            return _connected;
        }

        public void ConnectToTempUser(System.Action pendingAction)
        {
            _pendingAction = pendingAction;
            // Returns at once; the action runs later from OnRoomListUpdate, and only if this
            // component is enabled when the event arrives.
            Object_Mapper.FindObjectOfType<Connect_To_Server>().ConnectToServer(null, null, false, true);
        }
        private void TempResponse(object jsonDataObject)
        {
            // Payloads that are not JsonData are logged as errors.
            if (!(jsonDataObject is JsonData jsonData))
            {
                Debug.LogError($"Wrong parameter type for TempResponse!");
                return;
            }
        }
    }
}
