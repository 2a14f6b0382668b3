/*
 * Logs the player into the server with the given credentials or as a guest. ConnectToServer stores
 * trimmed credentials and logs in at once if a connection and random key already exist. Otherwise
 * a coroutine disconnects, waits half a second and reconnects; the connection event requests a
 * key, and the key event queues ServerConnection to send the login. The "login_res" reply caches
 * successful credentials and then clears them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.Network;
using Assets.Code.Player;
using Assets.Code.UI.Loading_Screen;
using LitJson;
using UnityEngine;
using Code.solnonia.Code.Login.MVC;
using Code.solnonia.Code.Cache.Users;
using static Assets.Code.Auxiliary.Util;

namespace Code.solnonia.Code.Login
{
    public class Connect_To_Server : MonoBehaviour, IResponse_Handler
    {
        public delegate void OnClusterLogin();

        /// <summary>
        /// These credentials are held between ConnectToServer and the login reply; when both are
        /// null, the next login is a guest login.
        /// </summary>
        private string _username;
        private string _password;
        private bool _savePassword;
        [SerializeField]
        private Loading_Screen_Infinite _loading;

        public string _autoRoomConnect = null;

        private Dictionary<string, Action<object>> _responseHandlers;

        private bool _changeUsername;
        private bool _changePassword;
        private bool _fullScreenLoading;

        public OnClusterLogin OnClusterLoginEvent;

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
        /// Handlers are rebuilt and subscribed on every enable. The random key listener is attached
        /// here and detached in OnDisable, together with the connection listener, so a disabled
        /// instance does not react to either event.
        /// </summary>
        private void OnEnable()
        {
            InitializeHandlers();
            SubscribeToResponses();

            Comm.Get.OnRandomKeyEvent += RandomKey;
        }

        private void OnDisable()
        {
            UnsubscribeFromResponses();

            Comm.Get.OnRandomKeyEvent -= RandomKey;
        }

        public void SubscribeToResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            RemoveConnectionEventListener();

            Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this);
        }

        public void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, Action<object>>()
            {
                {"login_res", LoginResolutionCommand },
            };
        }

        private void ServerConnectionEvent()
        {
            Comm.Get.GetRandomKey();
        }

        private void RandomKey(string key)
        {
            Executor.QueueExecution(ServerConnection);
        }

        private void ServerConnection()
        {
            if (_username != null && _password!=null)
            {
                // The hash input is the server's current random key followed by the lower-cased
                // password after Text.FixHebrewCharacters, hashed with SHA-256.
                var hashedPassword = Crypto.GetSHA256HashString(Comm.Get.RandomKey + Text.FixHebrewCharacters(_password.ToLower()));

                Comm.Get.Login(_username, Text.FixHebrewCharacters(_password), false, hashedPassword);
            }
            else
            {
                //room name is hard coded in servers side as "temp_room"
                Comm.Get.Login("temp_room", string.Empty, true);
            }

            // Detaching here stops later connection events from requesting a new key through this
            // component.
            RemoveConnectionEventListener();
        }

        public void TryAgain()
        {
            Debug.LogError("implement TryAgain");
        }

        private void StartReconnection()
        {
            StartCoroutine(CommitActualConnection());
        }

        public IEnumerator CommitActualConnection(string username = null, string password = null, bool savePassword = false)
        {
            Comm.Get.Disconnect();

            yield return new WaitForSeconds(.5f);
            
            // The handler is added only when the event has no subscribers at all, so repeated
            // calls do not stack it. If any other subscriber is already present, it is not added.
            if (Comm.Get.OnConnectionEvent == null || Comm.Get.OnConnectionEvent.GetInvocationList().Length == 0)
            {
                Comm.Get.OnConnectionEvent += ServerConnectionEvent;
            }

            Comm.Get.Connect();            
        }

        public void ConnectToServer(string username = null, string password = null, bool savePassword = false, bool fullScreenLoading = true)
        {
            // Trimming removes surrounding spaces. A null username or password leaves the field
            // null, which selects the guest login in ServerConnection.
            _username = username?.Trim();
            _password = password?.Trim();
            _savePassword = savePassword;
            _fullScreenLoading = fullScreenLoading;

            if (Comm.Get.IsConnected()
                && Comm.Get.RandomKey != null)
            {
                if (Comm.Get.RandomKey != null)
                {
                    ServerConnection();
                }
                else
                {
                    ServerConnectionEvent();
                }
            }
            else
            {
                StartCoroutine(CommitActualConnection());
            }
        }

        public void RemoveConnectionEventListener()
        {
            Comm.Get.OnConnectionEvent -= ServerConnectionEvent;
        }

        #region Responses

        private void LoginResolutionCommand(object dataObject)
        {
            //this response also returns after a reconnectToLobby
            //so it means that we are already registered
            Globals.Player.Myself.UserName = Globals.Player.Myself.TempUsername;

            // TempUsername is copied to UserName before the payload is checked, so even a reply
            // that is not JsonData updates it.
            var receiveData = dataObject as JsonData;

            if (receiveData == null)
            {
                Debug.LogError("Wrong parameter type for LoginResolutionCommand!");
                return;
            }

            // Any non-null res value, alreadyLogin or otherwise, takes the same path: the user
            // list is repopulated only when no Login_View exists in the scene.
            if (receiveData["res"] != null)
            {
                switch ((string)receiveData["res"])
                {
                    case "alreadyLogin":
                    default:
                        if (Object_Mapper.FindObjectOfType<Login_View>() == null)
                        {
                            Object_Mapper.FindObjectOfType<Login_Manager_View>().PopulateUsers();
                        }

                        break;
                }
            }
            else
            {
                // No res value means success. The trimmed credentials kept from ConnectToServer
                // are saved to the user cache before ResetParams clears them, so this order must
                // hold.
                Login_Details details = new(_username, _password);

                Object_Mapper.FindObjectOfType<Cached_User_Manager>().SaveUser(details);

                if (Object_Mapper.FindObjectOfType<User_Selection_View>() != null)
                {
                    Object_Mapper.FindObjectOfType<User_Selection_View>().Hide();
                }

                ResetParams();
            }
        }

        /// <summary>
        /// Clearing the fields makes the next ServerConnection a guest login unless ConnectToServer
        /// supplies new credentials.
        /// </summary>
        private void ResetParams()
        {
            _savePassword = false;
            _username = null;
            _password = null;
        }
        #endregion
    }
}
