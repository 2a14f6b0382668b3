/*
 * Tracks whether the player counts as logged in and stores that flag in PlayerPrefs under a fixed
 * key, so it survives restarts. Start reads the stored value, and Login and Logout change both the
 * field and the stored integer. While the component is enabled it registers a handler table with
 * Extension_Responder. OnEnable builds that table before subscribing, and OnDisable unsubscribes.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using LitJson;
using System;
using System.Collections.Generic;
using Code.solnonia.Code.Network;
using UnityEngine;

namespace Code.solnonia.Code.Login.MVC
{
    public class Logging_User_Manager : MonoBehaviour, IResponse_Handler, ILoggingLogout
    {
        private bool _loggedIn = false;
        public bool LoggedIn { get { return _loggedIn; } }

        private Dictionary<string, Action<object>> _responseHandlers;

        const string LOGGED_IN_KEY = "logged";

        private void Start()
        {
            // GetInt returns 0 for a key that was never set, so a fresh install starts logged out;
            // only a stored 1 counts as logged in.
            _loggedIn = PlayerPrefs.GetInt(LOGGED_IN_KEY) == 1 ? true : false;
        }

        private void OnEnable()
        {
            // Handlers are built before subscribing so the responder sees a filled
            // ResponseHandlers table.
            InitializeHandlers();
            SubscribeToResponses();
        }

        private void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        public void InitializeHandlers()
        {
            // Maps the server command "logout" to OtherDeviceLoggedIn; each enable replaces the
            // dictionary with a new one.
            ResponseHandlers = new Dictionary<string, Action<object>>()
            {
                {"logout", OtherDeviceLoggedIn},
            };
        }

        /// <summary>
        /// Receives the payload of a "logout" response; any payload that is not JsonData is logged
        /// as an error and ignored.
        /// </summary>
        private void OtherDeviceLoggedIn(object jsonDataObject)
        {
            if (!(jsonDataObject is JsonData jsonData))
            {
                Debug.LogError(" >> Logging_User_Manager >>  OtherDeviceLoggedIn >> Wrong parameter type!");
                return;
            }

            // A "platform" field is parsed as an integer and ends the method, so "reason" is read
            // only when "platform" is absent.
            if (jsonData["platform"] != null)
            {
                int.TryParse((string)jsonData["platform"], out int platform);
                return;
            }

            if (jsonData["reason"] != null)
            {
                ((string)jsonData["reason"]).Equals("inactivity");
            }
        }

        public void SubscribeToResponses()
        {
            Extension_Responder.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Extension_Responder.Instance.Unsubscribe(this);
        }

        public void Logout()
        {
            _loggedIn = false;
            // Writes 0 instead of deleting the key, and Start reads that back as logged out.
            PlayerPrefs.SetInt(LOGGED_IN_KEY, 0);
        }

        public void Login()
        {
            _loggedIn = true;
            PlayerPrefs.SetInt(LOGGED_IN_KEY, 1);
        }

        public Dictionary<string, Action<object>> ResponseHandlers
        {
            get { return _responseHandlers; }
            set { _responseHandlers = value; }
        }
    }
}
