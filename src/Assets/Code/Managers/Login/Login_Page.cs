/*
 * Drives sign-in for a Unity client. It collects credentials, then either opens the connection or
 * requests a random key through Comm.Get, and sends a login as a named user with a salted SHA-256
 * hash or as a guest. Server replies come through Extension_Responder, which dispatches by command
 * name to the delegates built in InitializeHandlers; connection events come as Comm.Get events;
 * both are registered in OnEnable and removed in OnDisable. Success stores player data, reads
 * competition fields and joins the lobby, while failures show an inline error or a prompt that can
 * fall back to guest login. The flags isConnecting, _isGuestLogin, _blocked and IsAlreadyInTheRoom
 * are shared by these paths and decide which branch each event takes.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Network;
using Assets.Code.Player;
using Assets.Code.UI;
using Assets.Code.UI.Prompts;
using Code.solnonia.Code.Cache.Users;
using DG.Tweening;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Code.Managers.Login
{
    /// <summary>
    /// Implements IResponse_Handler so that server commands named in ResponseHandlers are routed to
    /// the private handlers below.
    /// </summary>
    public class Login_Page : MonoBehaviour, IResponse_Handler
    {
        [SerializeField]
        private UnityEngine.UI.Text _connect;

        /// <summary>
        /// Inline error label; ShowErrorMessage and RemoveErrorMessageIfExists toggle its parent
        /// object together with the text.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Text _serverError;

        /// <summary>
        /// Cleared by LoginSuccessful before every lobby join.
        /// </summary>
        [SerializeField]
        private Lobby_Room_Manager _lobbyRoomManager;

        /// <summary>
        /// Holds whatever the current attempt will send (typed input, cached details or the guest
        /// constants); ConnectionEvent reads it only once a key or connection arrives.
        /// </summary>
        private string _userName;
        private string _password;

        /// <summary>
        /// Set true only when a named login is rejected for bad credentials while the login panel
        /// is visible; reset on each random key and at the start of each login reply.
        /// </summary>
        private bool loginFailed = false;
        private bool loginFromFile = false;

        /// <summary>
        /// Last details passed to AutoLogin; FailedLoginToServer retries as this user when it is
        /// set, otherwise as a guest.
        /// </summary>
        private Login_Details details;

        public string UserName
        {
            get => _userName;
            set => _userName = value;
        }

        public string Password
        {
            get => _password;
            set => _password = value;
        }

        /// <summary>
        /// True while an attempt is in flight; ConnectionLost only turns a dropped connection into
        /// a failure prompt while this is set.
        /// </summary>
        private bool isConnecting;
        private bool _isGuestLogin;
        private bool _isAlreadyInTheRoom = false;
        /// <summary>
        /// Set by BlockedLogin and not cleared anywhere in this class, so after a block
        /// ConnectionLost ignores every later drop.
        /// </summary>
        private bool _blocked;

        /// <summary>
        /// _autoPlay only acts in debug builds: after a successful named login it creates a game
        /// room straight away.
        /// </summary>
        public bool _autoConnect = false;
        public bool _autoPlay = false;

        public bool IsAlreadyInTheRoom { get => _isAlreadyInTheRoom; set => _isAlreadyInTheRoom = value; }
        public bool Blocked => _blocked;
        public bool IsConnecting { get => isConnecting; set => isConnecting = value; }

        /// <summary>
        /// Both username and password must reach this length; for example a three-letter name is
        /// rejected before any network call.
        /// </summary>
        private const int CHARACTER_MINIMUM = 4;

        private const string GUEST_USERNAME = "TEMP_USER";
        private const string GUEST_PASSWORD = "TEMP_PWD";

        #region IResponse_Handler Implementation

        /// <summary>
        /// Keys are server command names; values take the raw reply, which handlers cast to
        /// LitJson.JsonData.
        /// </summary>
        private Dictionary<string, Action<object>> _responseHandlers;

        public Dictionary<string, Action<object>> ResponseHandlers { get => _responseHandlers; set => _responseHandlers = value; }

        public void SubscribeToResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this);
        }

        public void InitializeHandlers()
        {
            // "login_res" carries the reply to a named login and "logOK" the reply to a guest
            // login; "temp_res" reports a block.
            ResponseHandlers = new Dictionary<string, Action<object>>
            {
                { "temp_res",   BlockedLogin },
                { "login_res",  LoginResolutionCommand },
                { "logOK",      LoginOk },
                { "logKO",      LoginKo },
                { "logOKAlready",  LoginOkAlready },
                { "joinKO",     LoginFailed }
            };
        }

        /// <summary>
        /// Stops the request timeout directly, then retries through ReloginAfterLostConnection: the
        /// last cached user if one exists, otherwise a guest.
        /// </summary>
        private void LoginKo(object dataObject)
        {
            var jsonDataObject = dataObject as LitJson.JsonData;
            if (jsonDataObject != null)
                Debug.Log("jsonDataObject" + jsonDataObject);
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
            ReloginAfterLostConnection();
            Debug.LogError("login KO!");
        }

        /// <summary>
        /// Only stops the timeout and shows a prompt; no login state is changed here.
        /// </summary>
        private void LoginOkAlready(object dataObject)
        {
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => n.Setup("החיבור לשרת חזר!"));
        }

        #endregion

        /// <summary>
        /// Registers itself with Server_Request_Mediator, hooks the four connection events, and
        /// builds the handler dictionary before subscribing so it exists when the responder
        /// receives this handler.
        /// </summary>
        private void OnEnable()
        {
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>()._login = this;
            Comm.Get.OnRandomKeyEvent += RandomKey;
            Comm.Get.OnConnectionLostEvent += ConnectionLost;
            Comm.Get.OnConnectionFailed += ConnectionFailed;
            Comm.Get.OnAlreadyInTheRoomEvent += AlreadyInTheRoom;
            InitializeHandlers();
            SubscribeToResponses();
        }

        private void OnDisable()
        {
            Comm.Get.OnRandomKeyEvent -= RandomKey;
            Comm.Get.OnConnectionFailed -= ConnectionFailed;
            Comm.Get.OnConnectionLostEvent -= ConnectionLost;
            Comm.Get.OnAlreadyInTheRoomEvent -= AlreadyInTheRoom;
            UnsubscribeFromResponses();
        }

        /// <summary>
        /// Both steps are queued on Executor in this order, so the timeout is stopped before the
        /// retry prompt is requested.
        /// </summary>
        private void ConnectionFailed()
        {
            Executor.QueueExecution(StopTimeout);
            Executor.QueueExecution(Reconnect);
        }

        /// <summary>
        /// Both prompt buttons lead to ReconnectForReal, so dismissing the prompt also retries.
        /// </summary>
        private void Reconnect()
        {
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => n.Setup("ישנה בעיה בשרת, נסו שנית מאוחר יותר", ReconnectForReal, ReconnectForReal, "אני כאן"));
        }

        /// <summary>
        /// Connect is retried through the mediator; a successful connection is expected to lead
        /// back into the login flow through the random-key event.
        /// </summary>
        private void ReconnectForReal()
        {
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(Comm.Get.Connect, true);
        }

        /// <summary>
        /// A drop is ignored when blocked, when no attempt is running, or when the user is already
        /// in a room; only a drop during an active attempt raises the failure prompt and ends the
        /// attempt.
        /// </summary>
        private void ConnectionLost()
        {
            Executor.QueueExecution(StopTimeout);
            if (Blocked)
                return;
            if (isConnecting && !IsAlreadyInTheRoom)
            {
                ConnectionFailed();
                isConnecting = false;
            }
        }

        private void StopTimeout()
        {
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
        }

        /// <summary>
        /// Setting IsAlreadyInTheRoom here stops ConnectionLost from prompting later; the coroutine
        /// is queued on ExecutionQueueEmpty instead of being started in place.
        /// </summary>
        private void AlreadyInTheRoom()
        {
            Executor.QueueExecution(StopTimeout);
            IsAlreadyInTheRoom = true;
            Executor.ExecutionQueueEmpty.Enqueue(() => StartCoroutine(UserAlreadyLoggedIn()));
        }

        /// <summary>
        /// Waits half a second, then offers a prompt whose buttons both start a guest login.
        /// </summary>
        IEnumerator UserAlreadyLoggedIn()
        {
            yield return new WaitForSeconds(0.5f);

            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => n.Setup("מיקמק זה כבר מחובר", GuestLogin, GuestLogin));
        }

        /// <summary>
        /// The key argument is not used; ConnectionEvent reads Comm.Get.RandomKey itself.
        /// </summary>
        private void RandomKey(string key)
        {
            Executor.QueueExecution(ConnectionEvent);
            loginFailed = false;
        }

        /// <summary>
        /// Sends the login for the current credentials. A named user with a key also sends a hash
        /// of RandomKey concatenated with the lowercased, FixHebrewCharacters-processed password,
        /// so for key "k1" and password "Abcd" the hashed input is "k1" followed by the processed
        /// "abcd"; the plain password argument keeps its original case. Guests, or a missing key,
        /// send no hash. Every call also asks Game_Manager to refresh the leaderboard.
        /// </summary>
        private void ConnectionEvent()
        {
            Executor.QueueExecution(StopTimeout);
            if (Comm.Get.RandomKey != null && !_isGuestLogin)
            {
                string loginHash = Crypto.GetSHA256HashString(Comm.Get.RandomKey + Auxiliary.Util.Text.FixHebrewCharacters(_password.ToLower()), "utf-8");
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetryKardinal(Comm.Get.Login, _userName, Auxiliary.Util.Text.FixHebrewCharacters(_password), _isGuestLogin, loginHash);
            }
            else
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetryKardinal(Comm.Get.Login, _userName, Auxiliary.Util.Text.FixHebrewCharacters(_password), _isGuestLogin);
            Object_Mapper.FindObjectOfType<Game_Manager>().RefreshLeaderboard = true;
        }

        /// <summary>
        /// Marks the session blocked before the payload is checked, so even a malformed reply sets
        /// _blocked. A "res" of "fail" adds a prompt whose buttons quit the app; any non-null "res"
        /// also pushes the inline block message.
        /// </summary>
        private void BlockedLogin(object dataObject)
        {
            Executor.QueueExecution(StopTimeout);
            _blocked = true;
            var jsonDataObject = dataObject as LitJson.JsonData;

            if (jsonDataObject == null)
            {
                Debug.LogError("Wrong parameter type for LoginResolutionCommand!");
                return;
            }

            if (jsonDataObject["res"] != null)
            {
                if (jsonDataObject["res"].ToString().Equals("fail"))
                {
                    Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => n.Setup("נחסם החיבור למיקמק זה, נסה להתחבר שוב במועד מאוחר יותר", QuitApp, QuitApp));
                }
                Executor.ExecutionQueueParam.Push(new Action<object>(ShowErrorMessage), "נחסם החיבור למיקמק זה, נסה להתחבר שוב במועד מאוחר יותר");
            }
        }

        /// <summary>
        /// Application.Quit has no effect inside the Unity editor.
        /// </summary>
        private void QuitApp()
        {
            Application.Quit();
        }

        /// <summary>
        /// A present "res" field means the named login failed and its value picks the message; an
        /// absent one means success. On failure, the visible login panel (child 0) gets an inline
        /// message, otherwise a prompt appears whose buttons start a guest login.
        /// </summary>
        private void LoginResolutionCommand(object dataObject)
        {
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
            if (Object_Mapper.FindObjectOfType<UI.Loading_Screen.Loading_Screen_Progress_Bar>() != null)
            {
                Object_Mapper.FindObjectOfType<UI.Loading_Screen.Loading_Screen_Progress_Bar>().Clear();
            }

            // Cleared before the payload is inspected, so it stays false even when the reply is a
            // failure.
            Auxiliary.Globals.Player.Myself._guest = false;
            loginFailed = false;
            var jsonDataObject = dataObject as LitJson.JsonData;

            if (jsonDataObject == null)
            {
                Debug.LogError("Wrong parameter type for LoginResolutionCommand!");
                return;
            }

            // If user doesn't exists or invalid password is printed
            if (jsonDataObject["res"] != null)
            {
                if (jsonDataObject["res"] is JsonData resultCode && resultCode != null)
                {
                    var current = resultCode.ToString();
                    if (current.Equals("alreadyLogin"))
                    {
                        if (gameObject.transform.GetChild(0).gameObject.activeInHierarchy)
                        {
                            Executor.ExecutionQueueParam.Push(new Action<object>(ShowErrorMessage), "מיקמק זה כבר מחובר");
                        }
                        else
                        {
                            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => n.Setup("מיקמק זה כבר מחובר", GuestLogin, GuestLogin));
                        }
                    }
                    else if (current.Equals("general_error"))
                    {
                        if (gameObject.transform.GetChild(0).gameObject.activeInHierarchy)
                        {
                            Executor.ExecutionQueueParam.Push(new Action<object>(ShowErrorMessage), "משהו השתבש כאן.. אולי ננסה שוב?");
                        }
                        else
                        {
                            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => n.Setup("משהו השתבש כאן.. אולי ננסה שוב?", GuestLogin, GuestLogin));
                        }
                    }
                    else
                    {
                        if (gameObject.transform.GetChild(0).gameObject.activeInHierarchy)
                        {
                            Executor.ExecutionQueueParam.Push(new Action<object>(ShowErrorMessage), "שם מיקמק ו/או סיסמה לא נכונים. בדוק ונסה שנית");
                            loginFailed = true;
                        }
                        else
                        {
                            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => n.Setup("שם מיקמק ו/או סיסמה השתנו, אנא התחבר מחדש", GuestLogin, GuestLogin));
                        }
                    }
                }
                // Every failure ends the attempt, so a later ConnectionLost will not show the
                // retry prompt.
                isConnecting = false;
                return;
            }

            // The confirmed name is copied from TempUsername rather than taken from the reply.
            Auxiliary.Globals.Player.Myself.UserName = Auxiliary.Globals.Player.Myself.TempUsername;
            Auxiliary.Globals.Player.Myself._guest = false;

            Auxiliary.Globals.Player.Myself.SetUsersInfo(jsonDataObject);
            CheckCompetition(jsonDataObject);
            PlayerPrefs.SetInt(General.TEASER, -1);
            LoginSuccessful();
            // Debug-only shortcut straight into a new game room.
            if (_autoPlay && Debug.isDebugBuild)
            {
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().CreateGameRoom(false);
            }
        }

        /// <summary>
        /// Only the first present key is applied, in the order WKComing, WKActive, DFCO. The first
        /// two parse their value with int.Parse, which throws on a non-integer, and both read
        /// WKstart and WKend, so those fields are expected alongside.
        /// </summary>
        private void CheckCompetition(JsonData jsonDataObject)
        {
            // if Competition is on
            if (jsonDataObject["WKComing"] != null)
            {
                Object_Mapper.FindObjectOfType<Game_Manager>().CompetitionSoon = true;

                Object_Mapper.FindObjectOfType<Game_Manager>().SetCompetitionTime(int.Parse(jsonDataObject["WKComing"].ToString()));

                Object_Mapper.FindObjectOfType<Game_Manager>().CompetitionStartDate = jsonDataObject["WKstart"].ToString();
                Object_Mapper.FindObjectOfType<Game_Manager>().CompetitionEndDate = jsonDataObject["WKend"].ToString();
            }
            else if (jsonDataObject["WKActive"] != null)
            {
                Object_Mapper.FindObjectOfType<Game_Manager>().CompetitionStarted = true;

                Object_Mapper.FindObjectOfType<Game_Manager>().SetCompetitionTime(int.Parse(jsonDataObject["WKActive"].ToString()));

                Object_Mapper.FindObjectOfType<Game_Manager>().CompetitionStartDate = jsonDataObject["WKstart"].ToString();
                Object_Mapper.FindObjectOfType<Game_Manager>().CompetitionEndDate = jsonDataObject["WKend"].ToString();
            }
            else if (jsonDataObject["DFCO"] != null)
            {
                Object_Mapper.FindObjectOfType<Game_Manager>().CompetitionEnded = true;
            }
        }

        /// <summary>
        /// Handles a successful guest login: the player name comes from the reply's "name" field,
        /// and the player is switched to guest mode before the competition check and lobby join.
        /// </summary>
        private void LoginOk(object dataObject)
        {
            Executor.QueueExecution(StopTimeout);
            var jsonDataObject = dataObject as LitJson.JsonData;

            if (jsonDataObject == null)
            {
                Debug.LogError("Wrong parameter type for LoginResolutionCommand!");
                return;
            }

            General.SIGN_AS_GUEST = false;

            Auxiliary.Globals.Player.Myself.UserName = (string)jsonDataObject["name"];
            Auxiliary.Globals.Player.Myself.TempUsername = (string)jsonDataObject["name"];
            Auxiliary.Globals.Player.Myself.GuestLogin();
            CheckCompetition(jsonDataObject);
            LoginSuccessful();

            if (Object_Mapper.FindObjectOfType<UI.Loading_Screen.Loading_Screen_Progress_Bar>() != null)
            {
                Object_Mapper.FindObjectOfType<UI.Loading_Screen.Loading_Screen_Progress_Bar>().Clear();
            }
        }

        /// <summary>
        /// Only stops the timeout and logs a wrong payload type; no login state changes here.
        /// </summary>
        private void LoginFailed(object dataObject)
        {
            Executor.QueueExecution(StopTimeout);
            var jsonDataObject = dataObject as LitJson.JsonData;

            if (jsonDataObject == null)
            {
                Debug.LogError("Wrong parameter type for LoginResolutionCommand!");
                return;
            }
        }

        /// <summary>
        /// Takes object so it fits the Action&lt;object&gt; entries pushed onto
        /// ExecutionQueueParam.
        /// </summary>
        private void ShowErrorMessage(object msg)
        {
            _serverError.transform.parent.gameObject.SetActive(true);
            _serverError.text = (string)msg;
        }

        /// <summary>
        /// Both prompt buttons repeat the same retry: as the stored user when details is set,
        /// otherwise as a guest.
        /// </summary>
        public void FailedLoginToServer(object msg)
        {
            UnityAction action;
            if (details != null)
                action = UserLogin;
            else
                action = GuestLogin;

            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => n.Setup((string)msg, action, action));
        }

        /// <summary>
        /// Same choice as Relogin: the cached user takes priority, and a guest login is the
        /// fallback.
        /// </summary>
        public void ReloginAfterLostConnection()
        {
            var cachedUserManager = Object_Mapper.FindObjectOfType<Cached_User_Manager>().GetLastLoggedUserIfExists();
            if (cachedUserManager != null)
            {
                AutoLogin(cachedUserManager);
                return;
            }

            GuestLogin();
        }

        /// <summary>
        /// Does nothing when the label is missing or its panel is already hidden.
        /// </summary>
        public void RemoveErrorMessageIfExists()
        {
            if (_serverError != null && _serverError.transform.parent.gameObject.activeInHierarchy)
            {
                _serverError.transform.parent.gameObject.SetActive(false);
                _serverError.text = string.Empty;
            }
        }

        public void RemoveInputFieldsText()
        {
        }

        #region Socket.IO Esque Commands

        /// <summary>
        /// Ends the attempt and clears old lobby data before the join, so stale rooms are not kept
        /// after a login.
        /// </summary>
        private void LoginSuccessful()
        {
            isConnecting = false;
            _lobbyRoomManager.DeleteCurrentData();
            // JoinLobby should be called after success response of login
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(JoinLobby, false);
        }

        private void UserLogin()
        {
            AutoLogin(details);
        }

        /// <summary>
        /// When already connected it requests a random key, whose event then runs ConnectionEvent;
        /// otherwise it connects first. The details are kept for FailedLoginToServer.
        /// </summary>
        public void AutoLogin(Login_Details details)
        {
            isConnecting = true;
            _isGuestLogin = false;
            this.details = details;
            _userName = details._username;
            _password = details._password;
            if (Comm.Get.Client.IsConnected())
            {
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(Comm.Get.GetRandomKey, true);
            }
            else
            {
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(Comm.Get.Connect, true);
            }
        }

        /// <summary>
        /// Checks run in order and the first failure shows its message and stops: a null or
        /// digits-only name (an empty name counts as digits-only, since IsDigitsOnly("") is true),
        /// names or passwords that sanitize to empty, length under four or a name with characters
        /// other than Latin letters, digits and Hebrew (so "ab_cd" fails), and a name that is
        /// already the current user. Only then does it pick the network step.
        /// </summary>
        public void OnLoginButtonPress()
        {
            _isGuestLogin = false;
            isConnecting = true;

            if (_userName == null || IsDigitsOnly(_userName))
            {
                Executor.ExecutionQueueParam.Push(new Action<object>(ShowErrorMessage), "שם מיקמק ו/או סיסמה לא נכונים. בדוק ונסה שנית");
                return;
            }

            if (_userName != null && (string.IsNullOrEmpty(Verification.SanitizeInput(_userName)) || string.IsNullOrEmpty(Verification.SanitizeInput(_password))))
            {
                Executor.ExecutionQueueParam.Push(new Action<object>(ShowErrorMessage), "שם מיקמק או סיסמה לא נכונים");
                return;
            }

            if (_userName != null && (_userName.Length < CHARACTER_MINIMUM || _password.Length < CHARACTER_MINIMUM || !Regex.IsMatch(_userName, "^[0-9a-zA-Z\\p{IsHebrew}]+$")))
            {
                Executor.ExecutionQueueParam.Push(new Action<object>(ShowErrorMessage), "שם מיקמק או סיסמה לא נכונים");
                return;
            }

            if (Auxiliary.Util.Text.IsThisMe(_userName))
            {
                Executor.ExecutionQueueParam.Push(new Action<object>(ShowErrorMessage), "אתה כבר מחובר עם מיקמק זה");
                return;
            }

            _isGuestLogin = false;
            // Without a key it only requests one; the RandomKey event continues the login through
            // ConnectionEvent.
            if (Comm.Get.RandomKey == null)
            {
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(Comm.Get.GetRandomKey, true);
                return;
            }
            else if (Comm.Get.Client.IsConnected())
            {
                ConnectionEvent();
            }
            else
            {
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(Comm.Get.Connect, true);
            }
        }

        /// <summary>
        /// Only ASCII '0'–'9' count as digits, and an empty string returns true.
        /// </summary>
        private bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The arguments are not used; the request goes to "ExtManager" as JSON, with an "owner"
        /// field only when General.OwnsIAP is set.
        /// </summary>
        private void JoinLobby(params object[] args)
        {
            Hashtable sendObject = new Hashtable();
            string extension = "multi_joinLobby";
            if (General.OwnsIAP)
                sendObject["owner"] = "3";
            Comm.Get.SendExtension(extension, sendObject, "ExtManager", "json");
        }

        /// <summary>
        /// Used to sign back in: the cached user if one exists, else a guest.
        /// </summary>
        public void Relogin()
        {
            Login_Details cachedLogin = Object_Mapper.FindObjectOfType<Cached_User_Manager>().GetLastLoggedUserIfExists();
            if (cachedLogin == null)
            {
                GuestLogin();
                return;
            }

            AutoLogin(cachedLogin);
        }

        /// <summary>
        /// Opens the account-creation page in the system browser.
        /// </summary>
        public void CreateAccountMessage()
        {
            Application.OpenURL("http://www.game-site.example/");
        }

        /// <summary>
        /// Switches to the guest credentials; if already connected it logs in at once, otherwise it
        /// connects first and continues from the connection events.
        /// </summary>
        public void GuestLogin()
        {
            _isGuestLogin = true;
            isConnecting = true;
            _userName = GUEST_USERNAME;
            _password = GUEST_PASSWORD;
            if (Comm.Get.Client.IsConnected())
                ConnectionEvent();
            else
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(Comm.Get.Connect, true);
        }
        #endregion

        /// <summary>
        /// Waits one second, sets fixed non-guest credentials, then requests a key when connected
        /// or connects first, following the same path as AutoLogin.
        /// </summary>
        IEnumerator DelayLogin()
        {
            yield return new WaitForSeconds(1f);
            _isGuestLogin = false;
            _userName = "DemoUser";
            _password = "<PASSWORD>";
            if (Comm.Get.Client.IsConnected())
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(Comm.Get.GetRandomKey, true);
            else
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(Comm.Get.Connect, true);
        }
    }
}
