/*
 * Turns the different ways a session can end into a player reset, a popup and a return to the
 * login scene. Server responses named restart, logout and censor_ban arrive through
 * Extension_Responder. Admin messages and connection loss arrive as Comm events. OnEnable
 * subscribes to both sources and OnDisable removes the subscriptions. The handlers call ResetUser,
 * which replaces Globals.Player.Myself and stops all sounds, and then either call MoveToLogin
 * directly or pass it as the follow-up action of a prompt.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.Network;
using Assets.Code.UI.Prompts;
using Code.Auxiliary;
using Code.Managers;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace Assets.Code.UI.Disconnections
{
    public class Disconnection_Handler : MonoBehaviour, IResponse_Handler
    {
        public delegate void ServerDisconnected(string error);
        /// <summary>
        /// When a subscriber is set, a lost connection hands it the error text instead of opening
        /// the default prompt.
        /// </summary>
        public ServerDisconnected onServerDisconnected;

        // admin messages to end connection
        private AdminMessage _adminMessage = new AdminMessage();
        private Server_Restart _serverRestart = new Server_Restart();
        private Initiated_Disconnect _initiatedDisconnect = new Initiated_Disconnect();
        private Logged_Out _loggedOut = new Logged_Out();

        // Functionality variables
        private Dictionary<string, Action<object>> _responseHandlers;
        public Dictionary<string, Action<object>> ResponseHandlers
        {
            get
            {
                return _responseHandlers;
            }
            set
            {
                _responseHandlers = value;
            }
        }

        /// <summary>
        /// Maps response names to their handlers. OnEnable rebuilds this table every time, before
        /// subscribing.
        /// </summary>
        public void InitializeHandlers()
        {
            _responseHandlers = new Dictionary<string, Action<object>>
            {
                {"restart", ServerRestart},
                {"logout", LoggedOut },
                { "censor_ban", GuestBanned }
            };
        }

        private void GuestBanned(object obj)
        {
            ResetUser();

            UI_Manager.Instance.GetPrompt<Prompt_Accept>(n => n.Setup("נותקת מהשרת בשל שימוש בשפה לא נעימה", MoveToLogin, MoveToLogin, "אישור"));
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
        /// The handlers are created before subscribing, so the table exists when this object
        /// registers with Extension_Responder.
        /// </summary>
        public void OnEnable()
        {
            InitializeHandlers();
            SubscribeToResponses();

            Comm.Get.OnAdminMessageEvent += OnAdminMessage;
            Comm.Get.OnConnectionLostEvent += OnConnectionLost;
        }

        public void OnDisable()
        {
            UnsubscribeFromResponses();

            Comm.Get.OnAdminMessageEvent -= OnAdminMessage;
            Comm.Get.OnConnectionLostEvent -= OnConnectionLost;
        }

        /// <summary>
        /// The user is reset and the connection closed before the scene switch to login.
        /// </summary>
        public void InitiateDisconnection()
        {
            ResetUser();
            Comm.Get.Disconnect();

            MoveToLogin();

            RemoveAutoLogin();
        }

        private void RemoveAutoLogin()
        {
        }

        private void OnConnectionLost()
        {
            Executor.QueueExecution(ConnectionLostResolve);
        }

        private void ConnectionLostResolve()
        {
            // Nothing is done when Globals.Player.Myself.User is null: no reset, no prompt and no
            // callback.
            if (Globals.Player.Myself.User == null)
            {
                return;
            }

            ResetUser();

            // Chooses between two Hebrew messages depending on whether Internet_Connectivity
            // reports internet access.
            var hasInternet = Object_Mapper.FindObjectOfType<global::Code.Auxiliary.Internet_Connectivity>().CheckInternetAvailability();
            var errorMessage = hasInternet ? "נותקת מהשרת בשל חוסר פעילות" : "או או.. לא קולטים אתכם \n בדקו את החיבור שלכם ל- WIFI ";

            if (onServerDisconnected != null)
            {
                onServerDisconnected(errorMessage);
            }
            else
            {
                UI_Manager.Instance.GetPrompt<Prompt_Accept>(n => n.Setup(errorMessage, MoveToLogin, MoveToLogin, "אוקיי"));
            }   
        }

        private void ServerRestart(object jsonDataObject)
        {
            ResetUser();
            _serverRestart.ServerRestart(jsonDataObject, MoveToLogin);
        }

        private void LoggedOut(object jsonDataObject)
        {
            ResetUser();
            _loggedOut.UserLoggedOut(jsonDataObject, MoveToLogin);
        }

        private void OnAdminMessage(string message)
        {
            // ResetUser runs only when AdminMessage recognises the text as a kick, and the popup
            // has already been queued by then.
            if (_adminMessage.MessageReceived(message, MoveToLogin))
            {
                ResetUser();
            }
        }

        /// <summary>
        /// Replacing Globals.Player.Myself with a new Player.Me discards the current player's data.
        /// The restart, logout, ban, connection-loss and initiated paths call this before their
        /// popup or scene switch.
        /// </summary>
        private void ResetUser()
        {
            Globals.Player.Myself = new Player.Me();
            Sound_Manager.Instance.StopAllSounds();
        }

        private void MoveToLogin()
        {
            Object_Mapper.FindObjectOfType<Managers.Scene_Traversal>().ClearAndSwitchToLogin();
        }

    }
}
