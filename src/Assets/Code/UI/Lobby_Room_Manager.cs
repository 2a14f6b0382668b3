/*
 * Runs the lobby screen. On enable it either rejoins the lobby or logs in again, depending on
 * which scene came before. It then registers handlers for server invitation and join-failure
 * responses and plays the lobby theme. Each room entry request suspends the Room_Manager, records
 * the current room as the return room, sends a join extension request and hooks a joined-room
 * callback. That callback ignores the lobby room "l"; for any other room it disables the lobby
 * panels, drops the response subscription and changes scene. Store, prize and popup prefabs are
 * created through Addressables, and each instance is released again when it is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.Managers.Lobby_Managers;
using Assets.Code.Managers.Login;
using Assets.Code.Network;
using Assets.Code.Player;
using Assets.Code.UI;
using Assets.Code.UI.Disconnections;
using Assets.Code.UI.Loading_Screen;
using Assets.Code.UI.Prompts;
using Code.IAP;
using Code.solnonia.Code.Login;
using Code.Prizes;
using Code.Store;
using Code.UI.Wheels;
using JetBrains.Annotations;
using SmartFoxClientAPI.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Code.Auxiliary;
using LitJson;

namespace Assets.Code.UI
{
    /// <summary>
    /// ResponseHandlers must be filled by InitializeHandlers before SubscribeToResponses registers
    /// this instance with the Extension_Responder singleton.
    /// </summary>
    public class Lobby_Room_Manager : MonoBehaviour, Managers.IResponse_Handler
    {
        /// <summary>
        /// OnEnable replaces this with the object tagged popup_canvas. RecieveInvitation scans that
        /// object's children for open invitation notifications.
        /// </summary>
        [SerializeField]
        private GameObject _canvasPopup;
        [SerializeField]
        private Toolbar_Manager _toolbarManager;
        [SerializeField]
        private Rooms_List_Panel _roomsListPanel;
        /// <summary>
        /// Arrays, so every lobby layout that shows users or chat is cleared or disabled together
        /// in DeleteCurrentData and RemoveListerens.
        /// </summary>
        [SerializeField]
        private Users_List_Panel[] _usersListPanel;
        [SerializeField]
        private Chats_List_Panel[] _chatsListPanel;
        [SerializeField]
        private Toggle_Mode _mode;
        [SerializeField]
        private Login_Page _login;
        [SerializeField]
        private Profile_Manager _profileManager;
        [SerializeField]
        private Toggle_Mode _toggleMode;
        [SerializeField]
        private AssetReference _freeGamesPresent;
        /// <summary>
        /// CreateGameRoom sets this and StartGame clears it again once the join request and loading
        /// screen are issued.
        /// </summary>
        private bool _isPrivateGame;
        [SerializeField]
        private High_Scores_Manager _highScoreManager;
        [SerializeField]
        private Loading_Screen_Progress_Bar _loadingScreen;
        [SerializeField]
        private Game_Selection_Screen _gameSelectionScreen;
        [SerializeField]
        private AssetReference _storeReference;
        [SerializeField]
        private AssetReference _mikcashStoreReference;
        [SerializeField]
        private AssetReference _prizeManagerReference;
        [SerializeField]
        private Wheel_UI _wheel;
        [SerializeField]
        private AssetReference _loginPopup;

        /// <summary>
        /// These are values of the info field in a joinGameFailed response. JoinGameFailed handles
        /// the coin and already-in-room values specially and treats all other values as a failed
        /// room.
        /// </summary>
        private const string USER_ALREADY_IN_GAME_ROOM = "USER_ALREADY_IN_GAME_ROOM";
        private const string NOT_ENOUGH_COINS_TO_JOIN = "NOT_ENOUGH_COINS";
        private const string GAME_IS_ALREADY_FULLED = "GAME_IS_ALREADY_FULLED";
        private const string GAME_ALREADY_STOPPED_OR_BEGAN = "GAME_ALREADY_STOPPED_OR_BEGAN";
        private const string GAME_ALREADY_STARTED_OR_FULL = "GAME_ALREADY_STARTED_OR_FULL";

        /// <summary>
        /// OnEnable creates a fresh list on each enable, and ResetNotification empties it.
        /// </summary>
        private List<Prompt_Notification> _notificationsPool;
        private bool _notificationRunning;
        /// <summary>
        /// ResetNotification stops this coroutine only when it is non-null.
        /// </summary>
        private IEnumerator _resetNotification;
            private Dictionary<string, Action<object>> _responseHandlers;
            /// <summary>
            /// EnterRoomMulti stores the type, and ProceedToRoom passes it to the Trivia_Intro
            /// scene change, so a later join sees the type of the last request.
            /// </summary>
            private string _gameType;

            public Profile_Manager ProfileManager => _profileManager;
            public Dictionary<string, Action<object>> ResponseHandlers
            {
                get => _responseHandlers;
                set => _responseHandlers = value;
            }

        /// <summary>
        /// Builds a new dictionary on each call, keyed by server command name. multi_request shows
        /// an invitation, multi_requestReply_res reports an inactive invitation, and joinGameFailed
        /// handles a rejected room join.
        /// </summary>
        public void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, Action<object>>
            {
                {"multi_request", RecieveInvitation},
                {"multi_requestReply_res", InvitationError},
                {"joinGameFailed", JoinGameFailed}
            };
        }

        public void SubscribeToResponses()
        {
            // OnEnable calls this and OnDisable undoes it. OnReadyForMulti and
            // OnReadyForMultiGameShow also unsubscribe once a game room is joined.
            Mono_Singleton<Managers.Extension_Responder>.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Mono_Singleton<Managers.Extension_Responder>.Instance.Unsubscribe(this);
        }

        private void OnEnable()
        {
            _notificationsPool = new List<Prompt_Notification>();
            _canvasPopup = GameObject.FindGameObjectWithTag("popup_canvas");
            // Runs before handlers and subscriptions are set up, so the lobby join or login it may
            // trigger is started first.
            ConnectToLobbySFS();
            InitializeHandlers();
            // This subscription is removed by CancelConnectionLostEvent in OnDisable, so repeated
            // enable and disable cycles leave one handler attached.
            Object_Mapper.FindObjectOfType<Disconnection_Handler>().onServerDisconnected += OnConnectionLost;
            Comm.Get.OnConnectionEvent += OnConnectionEvent;
            SubscribeToResponses();
            StartCoroutine(LoadTheme());
            // The key only needs to exist; its value is not read here. It makes the IAP controller
            // resume an unfinished purchase.
            if (PlayerPrefs.HasKey("purchase_pending"))
            {
                Object_Mapper.FindObjectOfType<IAP_Controller>().InitPendingPurchase();
            }
        }

        private IEnumerator LoadTheme()
        {
            // Loads by address key. The coroutine yields until the load completes, then plays the
            // clip as the theme at volume 0.3.
            var loadHanlder = Addressables.LoadAssetAsync<AudioClip>("Assets/Sounds/Lobby/lobby_theme.ogg");
            yield return loadHanlder;
            Mono_Singleton<Managers.Sound_Manager>.Instance.PlayTheme(loadHanlder.Result, 0.3f);
        }

        private void OnDisable()
        {
            CancelConnectionLostEvent();
            Comm.Get.OnConnectionEvent -= OnConnectionEvent;
            UnsubscribeFromResponses();
        }

        public void CancelConnectionLostEvent()
        {
            Object_Mapper.FindObjectOfType<Disconnection_Handler>().onServerDisconnected -= OnConnectionLost;
        }

        private void Start()
        {
            _toolbarManager.CheckGlows();
            // Feedback is requested once per device. It needs the global switch, no stored
            // feedback_game key and a non-guest player; ShowFeedback then writes the key.
            if (Globals.ShowGameFeedback && !PlayerPrefs.HasKey("feedback_game") && !Globals.Player.Myself._guest)
            {
                StartCoroutine(ShowFeedback());
            }
            // Start calls this on each lobby load, so a rank change recorded during a game is
            // shown when the player returns.
            CheckIfRankedUp();
        }

        private void InvitationError(object jsonDataObject)
        {
            // Only an err value of "NOT_ACTIVE" produces a prompt. Other values, or a payload that
            // is not JsonData, are ignored.
            var jd = jsonDataObject as JsonData;
            if (jd != null)
            {
                var status = (string)jd["err"];
                if (status != null && status == "NOT_ACTIVE")
                {
                    Mono_Singleton<Managers.UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => n.Setup("ההזמנה לא בתוקף", null, buttonText: "אישור"));
                }
            }
        }

        /// <summary>
        /// This method will prepare the notification pop up with all relevant info.
        /// </summary>
        /// <param name="jsonDataObject"></param>
        public void RecieveInvitation(object jsonDataObject)
        {
            // The payload must be JsonData with a sender; g gives the game the sender invites to.
            var jd = jsonDataObject as JsonData;
            if (jd != null)
            {
                if (jd["sender"] != null)
                {
                    string username = jd["sender"].ToString();
                    string game = jd["g"].ToString();
                    // Suppresses duplicates. If any notification on the popup canvas already has
                    // this sender's username, the new invitation is dropped, so a second invite
                    // from the same sender while the first is open shows nothing.
                    for (int i = 0; i < _canvasPopup.transform.childCount; i++)
                    {
                        var notification = _canvasPopup.transform.GetChild(i).GetComponent<Prompt_Notification>();
                        if (notification != null && notification.Username != null)
                        {
                            if (notification.Username.Equals(username))
                            {
                                return;
                            }
                        }
                    }
                    // Accepting calls EnterRoomMultiByInvitation with the Invitee_User. Ignoring
                    // mutes invitations and clears the open invites.
                    Mono_Singleton<Managers.UI_Manager>.Instance.GetPrompt<Prompt_Notification>(n => n.Setup(new Invitee_User(username, game), EnterRoomMultiByInvitation, "הצטרף", IgnoreInvites));
                }
            }
        }

        private void JoinGameFailed(object jsonDataObject)
        {
            // Both joined-room callbacks are unhooked first, so a later room join after this
            // failure cannot trigger a scene change.
            Comm.Get.OnJoinedRoomEvent -= OnReadyForMulti;
            Comm.Get.OnJoinedRoomEvent -= OnReadyForMultiGameShow;
            var jd = jsonDataObject as JsonData;
            if (jd != null)
            {
                string reason = jd["type"].ToString();
                // ne must parse as an integer room id. If it does not, a report is sent and the
                // method returns before the request timeout is stopped.
                if (!int.TryParse((string)jd["ne"], out int room))
                {
                    Mono_Singleton<Exceptions_Handler>.Instance.SendInitiatedReportForObservation("Lobby_Room_Manager", "JoinGameFailed", "JoinGameFailed: with params: user= " + (string)jd["ne"], this);
                    return;
                }
                string info = jd["info"].ToString();
                // Three outcomes are possible. Too few coins opens the buy-wheel-spin prompt.
                // Already being in a game room continues to the intro scene as if the join
                // succeeded. Any other info removes that room from the rooms list along with the
                // type reason.
                if (info.Equals(NOT_ENOUGH_COINS_TO_JOIN))
                {
                    Mono_Singleton<UI_Manager>.Instance.GetPrompt<Buy_Wheel_Spin_Prompt>(n => n.Show());
                }
                else if (info.Equals(USER_ALREADY_IN_GAME_ROOM))
                {
                    Executor.QueueExecution(ProceedToRoom);
                }
                else
                {
                    _roomsListPanel.DeleteRoomJoinFailed(reason, room);
                }
            }
            // Reached for every payload except one whose room id fails to parse, so the pending
            // request stops waiting for a reply.
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
        }

        private void IgnoreInvites()
        {
            _profileManager.MuteInvites();
            // Passing false clears only invitations and leaves other messages on the main canvas.
            ResetNotification(false);
        }

        /// <summary>
        /// create connection to the lobby sfs.
        /// </summary>
        private void ConnectToLobbySFS()
        {
            var traversal = Object_Mapper.FindObjectOfType<Scene_Traversal>();
            // A null LastScene marks a first arrival in the lobby, so the lobby is joined or a
            // login starts. Arriving from either trivia scene sends exit to the current extension
            // instead. Other previous scenes send nothing.
            if (traversal.LastScene == null)
            {
                ConnectBackToLobby();
            }
            else if (string.Equals(traversal.LastScene, "Trivia_Intro", StringComparison.OrdinalIgnoreCase)
                || string.Equals(traversal.LastScene, "Trivia", StringComparison.OrdinalIgnoreCase))
            {
                Comm.Get.SendExtension("exit", null, Globals.CurrentExtension);
            }
            // Marks the lobby as the last scene, then clears the Game_Manager round state and
            // re-subscribes it to responses.
            traversal.LastScene = "l";
            Object_Mapper.FindObjectOfType<Game_Manager>().IntroStarted = false;
            Object_Mapper.FindObjectOfType<Game_Manager>().RoundObject = null;
            Object_Mapper.FindObjectOfType<Game_Manager>().SubscribeToResponses();
        }

        private void EndIntro(params object[] args)
        {
            var traversal = Object_Mapper.FindObjectOfType<Scene_Traversal>();
            // Picks the extension to leave from the last scene: extTriviaYork after Trivia_Intro,
            // and extTriviaGameShow otherwise.
            Comm.Get.SendExtension("exit", null, string.Equals(traversal.LastScene, "Trivia_Intro", StringComparison.OrdinalIgnoreCase) ? "extTriviaYork" : "extTriviaGameShow");
        }

        private void ConnectToUser()
        {
            // Stops any running request timeout before starting a fresh guest login, so that
            // timeout does not fire during the login.
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
            _login.GuestLogin();
        }

        private void ConnectBackToLobby()
        {
            // With a live connection, the lobby join is sent through the mediator's retry wrapper.
            // Without one, the player is logged in again as a guest.
            if (Comm.Get.Client.IsConnected())
            {
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(JoinLobby, true);
            }
            else
            {
                ConnectToUser();
            }
        }

        public void ResetNotification(bool removeMesasges = true)
        {
            // Empties the pool, clears the running flag and stops any pending reset coroutine.
            // removeMesasges then chooses whether all main-canvas messages or only invitations are
            // removed.
            _notificationsPool.Clear();
            _notificationRunning = false;
            if (_resetNotification != null)
            {
                StopCoroutine(_resetNotification);
            }
            if (removeMesasges)
            {
                Executor.QueueExecution(Object_Mapper.FindObjectOfType<Main_Canvas>().RemoveAllMessages);
            }
            else
            {
                Executor.QueueExecution(Object_Mapper.FindObjectOfType<Main_Canvas>().RemoveAllInvites);
            }
        }

        /// <summary>
        /// Open the google store to download the latest version.
        /// </summary>
        private void DownloadNewVersion()
        {
            Application.OpenURL(Globals.General.GOOGLE_PLAY_URL);
        }

        private void OnConnectionEvent()
        {
            // Any connection event from Comm queues a guest login through the Executor.
            Executor.QueueExecution(ConnectToUser);
        }

        public void ShowAd()
        {
        }

        /// <summary>
        /// Ask the server to join the lobby.
        /// </summary>
        private void JoinLobby(params object[] args)
        {
            var sendParams = new Hashtable();
            // The owner field is sent only when the player owns the in-app purchase; otherwise the
            // request has no parameters.
            if (Globals.General.OwnsIAP)
            {
                sendParams["owner"] = "3";
            }
            Comm.Get.SendExtension("multi_joinLobby", sendParams, "ExtManager");
        }

        /// <summary>
        /// Remove lists and contents from view
        /// </summary>
        public void DeleteCurrentData()
        {
            // One try covers all three clears. An exception from any panel is logged and skips the
            // clears after it.
            try
            {
                foreach (Chats_List_Panel p in _chatsListPanel)
                {
                    p.DeleteAllMessages();
                }
                foreach (Users_List_Panel p in _usersListPanel)
                {
                    p.DeleteAllUsers();
                }
                _roomsListPanel.DeleteAllRooms();
            }
            catch (Exception e)
            {
                Debug.LogError("DeleteCurrentData Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Accept an invitation and ask the server to join the inviter's game room.
        /// </summary>
        private void EnterRoomMultiByInvitation(Invitee_User user)
        {
            // The reply sends back the inviter and game from the accepted notification so the
            // server can place this player in that room.
            var sendParams = new Hashtable
            {
                ["sender"] = user.Username,
                ["g"] = user.Game
            };

            var roomManager = Object_Mapper.FindObjectOfType<Room_Manager>();
            // The Room_Manager is suspended and the current room recorded as ReturnRoom before the
            // request. ProceedToRoom lifts the suspension once a game room is joined.
            roomManager.SetSuspension(true);
            roomManager.ReturnRoom = Comm.Get.CurrentRoom;
            Comm.Get.SendExtension("multi_requestReply", sendParams, "ExtManager");
            // Removed again in OnReadyForMulti, or in JoinGameFailed when the server rejects the
            // join.
            Comm.Get.OnJoinedRoomEvent += OnReadyForMulti;
        }

        /// <summary>
        /// Ask the server to join a game room of the given type.
        /// </summary>
        public void EnterRoomMulti(string gameType)
        {
            _gameType = gameType;
            Hashtable sendParams = new Hashtable();
            sendParams["name"] = "apptrivia";
            sendParams["type"] = gameType;
            // Guests are identified by username, and registered players by their database id as
            // text.
            sendParams["nameExtended"] = Globals.Player.Myself._guest ? Globals.Player.Myself.UserName : Globals.Player.Myself._databaseId.ToString();

            var roomManager = Object_Mapper.FindObjectOfType<Room_Manager>();            
            roomManager.SetSuspension(true);
            roomManager.ReturnRoom = Comm.Get.CurrentRoom;
            Comm.Get.SendExtension("multi_join", sendParams, "ExtManager");
            Comm.Get.OnJoinedRoomEvent += OnReadyForMulti;
        }

        public void OpenGameSelection()
        {
            _gameSelectionScreen.Show();
        }

        /// <summary>
        /// Disables the list panels and clears main-canvas messages when a game room is entered.
        /// Nothing is done when _chatsListPanel is null, and any exception is logged.
        /// </summary>
        public void RemoveListerens()
        {
            try
            {
                if (_chatsListPanel != null)
                {
                    foreach (Chats_List_Panel p in _chatsListPanel)
                    {
                        p.enabled = false;
                    }
                    foreach (Users_List_Panel p in _usersListPanel)
                    {
                        p.enabled = false;
                    }
                    _roomsListPanel.enabled = false;
                    Object_Mapper.FindObjectOfType<Main_Canvas>().RemoveAllMessages();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("RemoveListerens Exception: " + e.Message);
            }
        }

        private void ShowLostConnectionMessage(string error)
        {
            // The private mode panel is closed first. Both the accept action and the close action
            // of the prompt lead to BackToLogin.
            _toggleMode.ClosePrivate();
            Mono_Singleton<Managers.UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => n.Setup(error, BackToLogin, BackToLogin, "אוקיי"));
        }

        private void BackToLogin()
        {
            // Starts the login again, hides the profile and high-score screens when they are
            // active and any open store, and shows each users panel's room list.
            _login.Relogin();
            if(_profileManager.gameObject.activeInHierarchy) {
                _profileManager.Hide();
            }
            if(_highScoreManager.gameObject.activeInHierarchy) {
                _highScoreManager.Hide();
            }
            if(Object_Mapper.FindObjectOfType<Store_View>() != null) {
                Object_Mapper.FindObjectOfType<Store_View>().Hide();
            }
            foreach(var user in _usersListPanel) {
                user.ShowUsersInTheRoom();
            }
        }

        public void CreateGameRoom(bool isPrivate)
        {
            _isPrivateGame = isPrivate;
            StartGame();
        }

        private void StartGame()
        {
            // Rooms created from the lobby always request the york type. The loading screen is
            // created right after the request is sent, without waiting for the join.
            EnterRoomMulti("york");
            Instantiate(_loadingScreen);
            _isPrivateGame = false;
        }

        /// <summary>
        /// create game show room.
        /// </summary>
        public void CreateGameShowRoom()
        {
            // A player whose cab status still has its default value gets no game show room, and
            // nothing is shown to them.
            if (Globals.Player.Myself._cabStatus == default(Me.CabType))
            {
                return;
            }
            // The join is sent through the mediator's retry wrapper, unlike EnterRoomMulti, which
            // sends once.
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(EnterGameShowRoomMulti, true);
        }

        /// <summary>
        /// create game show room.
        /// </summary>
        private void EnterGameShowRoomMulti(params object[] args)
        {
            var sendParams = new Hashtable();
            sendParams["name"] = "apptrivia";
            sendParams["type"] = "gameshow";
            sendParams["nameExtended"] = Globals.Player.Myself._guest ? Globals.Player.Myself.UserName : Globals.Player.Myself._databaseId.ToString();

            var roomManager = Object_Mapper.FindObjectOfType<Room_Manager>();
            roomManager.SetSuspension(true);
            roomManager.ReturnRoom = Comm.Get.CurrentRoom;
            Comm.Get.SendExtension("multi_join", sendParams, "ExtManager");
            Comm.Get.OnJoinedRoomEvent += OnReadyForMultiGameShow;
        }
        private void OnReadyForMulti([NotNull] Room roomJoined)
        {
            // Joining the lobby room "l" only unhooks this callback and leaves the lobby active.
            // Any other room disables the panels, drops the response subscription and moves to the
            // intro scene.
            if (roomJoined.GetName().Equals("l"))
            {
                Comm.Get.OnJoinedRoomEvent -= OnReadyForMulti;
                return;
            }
            Executor.QueueExecution(RemoveListerens);
            UnsubscribeFromResponses();
            Comm.Get.OnJoinedRoomEvent -= OnReadyForMulti;
            Executor.QueueExecution(ProceedToRoom);
        }
        private void OnReadyForMultiGameShow([NotNull] Room roomJoined)
        {
            // Same flow as OnReadyForMulti, but it goes to the game show scene.
            if (roomJoined.GetName().Equals("l"))
            {
                Comm.Get.OnJoinedRoomEvent -= OnReadyForMultiGameShow;
                return;
            }
            Executor.QueueExecution(RemoveListerens);
            UnsubscribeFromResponses();
            Comm.Get.OnJoinedRoomEvent -= OnReadyForMultiGameShow;
            Executor.QueueExecution(ProceedToGameShowRoom);
        }

        private void OnConnectionLost(string error)
        {
            try
            {
                // The lost-connection prompt is suppressed while a login is in progress, while
                // login is blocked or when the user is already in the room. Otherwise it is queued
                // on ExecutionQueueEmpty.
                if (!_login.IsConnecting && !_login.Blocked && !_login.IsAlreadyInTheRoom)
                {
                    Executor.ExecutionQueueEmpty.Enqueue(() =>
                    {
                        ShowLostConnectionMessage(error);
                    });
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        private void ProceedToRoom()
        {
            // Stops the join timeout and lifts the room suspension, then loads Trivia_Intro with
            // the game type stored by EnterRoomMulti.
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
            Object_Mapper.FindObjectOfType<Room_Manager>().SetSuspension(false);
            Object_Mapper.FindObjectOfType<Scene_Traversal>().GoTo("Trivia_Intro", true, true, true, _gameType);
        }

        private void ProceedToGameShowRoom()
        {
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
            Object_Mapper.FindObjectOfType<Room_Manager>().SetSuspension(false);
            // Game show rooms go to Trivia_bus after the one-second delay in GoToRoom, with no
            // game name.
            StartCoroutine(GoToRoom("Trivia_bus", null));
        }

        private IEnumerator GoToRoom(string room, string gameName)
        {
            // Waits one second of scaled time before the scene change.
            yield return new WaitForSeconds(1);
            Object_Mapper.FindObjectOfType<Scene_Traversal>().GoTo(room, true, true, true, gameName);
        }

        public void RankUpTest(int rank)
        {
            // Sends the given rank id to the multi_setRankTemp command, then asks for a prize
            // collection one second later through GetPrize.
            var sendParams = new Hashtable();
            sendParams["id"] = rank;
            Comm.Get.SendExtension("multi_setRankTemp", sendParams, "ExtManager");
            StartCoroutine(GetPrize());
        }

        public void ShowWheel()
        {
            _wheel.Show();
        }

        IEnumerator GetPrize()
        {
            yield return new WaitForSeconds(1f);
            // fp is always sent as 1. The up field with 11 is added only when cab status is not
            // the default.
            Hashtable sendParams = new Hashtable
            {
                ["fp"] = 1
            };

            if (Globals.Player.Myself._cabStatus != default(Me.CabType))
            {
                sendParams.Add("up", 11);
            }
            Comm.Get.SendExtension("multi_collectPrize", sendParams, "ExtManager");
        }

        /// <summary>
        /// This method will open the premium purchase menu due to the fact
        /// user try to upgrade an upgradable item not included in his current subscription.
        /// </summary>
        public void NoSubItem()
        {
            
            // The four store-opening methods share one pattern. Each checks mobile store
            // readiness, opens nothing if a Store_View already exists, creates the store under
            // this object's parent, calls its specific entry method and registers the instance for
            // release.
            if (!IsStoreMobileReady())
            {
                return;
            }
            if (Object_Mapper.FindObjectOfType<Store_View>() != null)
            {
                return;
            }
            // InstantiateAsync completes later, so the entry method and the release hook run only
            // in the Completed callback.
            _storeReference.InstantiateAsync(transform.parent).Completed += handle =>
            {
                handle.Result.GetComponent<Store_View>().UpgradedItemNoSub();
                NotifyOnDestroy(_storeReference, handle);
            };
        }

        /// <summary>
        /// This method will open the premium purchase menu due to the fact
        /// the mikbox is not included in the user's current subscription.
        /// </summary>
        public void NoSubMikbox()
        {
            if (!IsStoreMobileReady())
            {
                return;
            }
            if (Object_Mapper.FindObjectOfType<Store_View>() != null)
            {
                return;
            }
            // Same flow as NoSubItem, entering the store through the mikbox upgrade path.
            _storeReference.InstantiateAsync(transform.parent).Completed += handle =>
            {
                handle.Result.GetComponent<Store_View>().UpgradedMikboxNoSub();
                NotifyOnDestroy(_storeReference, handle);
            };
        }
        /// <summary>
        /// This method will open the premium purchase menu due to the fact
        /// private games are not included in the user's current subscription.
        /// </summary>
        public void NoSubPrivateGame()
        {
            if (!IsStoreMobileReady())
            {
                return;
            }
            if (Object_Mapper.FindObjectOfType<Store_View>() != null)
            {
                return;
            }
            // Same flow as NoSubItem, entering the store through the private-game path.
            _storeReference.InstantiateAsync(transform.parent).Completed += handle =>
            {
                handle.Result.GetComponent<Store_View>().PrivateGameNoSub();
                NotifyOnDestroy(_storeReference, handle);
            };
        }
        public void NoMoreFreeGamesLeft(string game)
        {
            if (!IsStoreMobileReady())
            {
                return;
            }
            if (Object_Mapper.FindObjectOfType<Store_View>() != null)
            {
                return;
            }
            // Same flow as NoSubItem, passing the game name into the no-free-games view.
            _storeReference.InstantiateAsync(transform.parent).Completed += handle =>
            {
                handle.Result.GetComponent<Store_View>().NoMoreFreeGamesLeft(game);
                NotifyOnDestroy(_storeReference, handle);
            };
        }

        private bool IsStoreMobileReady()
        {
            // The readiness flag is checked only on mobile platforms; elsewhere this always
            // returns true. When it blocks, a notice prompt is shown and the caller opens nothing.
            if (Application.isMobilePlatform && !Globals.General.STORE_READY_MOBILE)
            {
                Mono_Singleton<Managers.UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => n.Setup("החנות תיפתח בקרוב", buttonText: "אישור"));
                return false;
            }
            return true;
        }

        private void NotifyOnDestroy(AssetReference reference, AsyncOperationHandle<GameObject> handle)
        {
            // Adds Notify_On_Destroy to the new instance. Its Destroyed event calls
            // OnAssetReferenceDestroy, which pairs each InstantiateAsync here with a release.
            var notifyOnDestory = handle.Result.AddComponent<Notify_On_Destroy>();
            notifyOnDestory.Reference = reference;
            notifyOnDestory.Destroyed += OnAssetReferenceDestroy;
        }

        private void OnAssetReferenceDestroy(AssetReference handle, Notify_On_Destroy notify)
        {
            // The instance is released by its game object through Addressables.
            Addressables.ReleaseInstance(notify.gameObject);
        }

        /// <summary>
        /// This method will open the MikCash purchase menu.
        /// </summary>
        public void OpenMikcashStore()
        {
            if (!IsStoreMobileReady())
            {
                return;
            }
            // This guard checks for a MikCash_Store instance only, so it can open while a
            // Store_View is shown.
            if (Object_Mapper.FindObjectOfType<MikCash_Store>() != null)
            {
                return;
            }
            _mikcashStoreReference.InstantiateAsync(transform.parent).Completed += handle =>
            {
                NotifyOnDestroy(_mikcashStoreReference, handle);
            };

        }
        public void CheckIfRankedUp()
        {
            // The flag is cleared only in the completion callback, after RankUp is called with the
            // current rank, so the rank-up view appears once per change.
            if (Globals.Player.Myself._rankChanged)
            {
                _prizeManagerReference.InstantiateAsync().Completed += handle =>
                  {
                      handle.Result.GetComponent<Prize_Manager>().RankUp(true, Globals.Player.Myself._rank);
                      NotifyOnDestroy(_prizeManagerReference, handle);
                      Globals.Player.Myself._rankChanged = false;
                  };
            }
        }
         
       
        private IEnumerator ShowFeedback()
        {
            // Waits two seconds after Start, then requests the feedback prompt and stores the key
            // so the prompt is not shown on later visits.
            yield return new WaitForSeconds(2);
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Game_Feedback>(n => n.Show());
            PlayerPrefs.SetString("feedback_game", "true");
        }

        public void ShowFreePresent()
        {
            // The present popup is parented to the Main_Canvas and shown as soon as it is created.
            _freeGamesPresent.InstantiateAsync(Object_Mapper.FindObjectOfType<Main_Canvas>().transform).Completed += handle =>
            {
                handle.Result.GetComponent<Base_Popup>().Show();
                NotifyOnDestroy(_freeGamesPresent, handle);
            };
        }

        public void MemberRequired(string message)
        {
            // Shows the connect prompt with the caller's message under the Main_Canvas, with the
            // same release hook as the store instances.
            _loginPopup.InstantiateAsync(Object_Mapper.FindObjectOfType<Main_Canvas>().transform).Completed += handle =>
            {
                handle.Result.GetComponent<Prompt_Connect>().SetupPopup(message);
                NotifyOnDestroy(_loginPopup, handle);
            };
        }
    }
}
