/*
 * Wraps one SmartFoxClient in a process-wide singleton that connects, logs in, and sends extension
 * and public messages. It also turns the library's static SFSEvent callbacks into calls on public
 * delegate fields that other code assigns. The constructor creates the client and subscribes every
 * handler. Timeout unsubscribes and drops the client, and CreateNewClient builds a new one and
 * subscribes again, so those two are called as a pair. Shared state includes the current room, the
 * last random key, the DenyRequests flag stamped onto each extension request, and the temporary
 * username that Login stores for OnJoinRoom to match.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using static Assets.Code.Auxiliary.Util;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;
using UnityEngine;
using LitJson;
using Crypto = Assets.Code.Auxiliary.Util.Crypto;

namespace Assets.Code.Network
{
    using Player = Assets.Code.Auxiliary.Globals.Player;

    // ReSharper disable InconsistentNaming
    // ReSharper disable FieldCanBeMadeReadOnly.Local
    public sealed class Comm : IDisposable
    {
        /// <summary>
        /// Created by the static initializer, so the first touch of Comm runs the private
        /// constructor, which builds the client, subscribes to events and sets FullyLoaded.
        /// </summary>
        private static readonly Comm Instance = new Comm();

        private string _host;
        private int _port;
        /// <summary>
        /// Static and only ever set to true, at the end of the constructor, so it stays false until
        /// something first references Comm.
        /// </summary>
        public static bool FullyLoaded;

        /// <summary>
        /// Stored by Login, which sends it as the password unless a fourth argument is given.
        /// </summary>
        private string _password;

        private readonly string _zone;
        /// <summary>
        /// Name of the room that OnJoinRoom treats as the login destination, which triggers the
        /// user lookup and possibly the back-door event.
        /// </summary>
        private readonly string _loginDestName;

        public SmartFoxClient Client { get; private set; }
        public string SafeState { get; set; }

        private bool _enteredFirstRoom;
        private bool _firstTime = true;
        private Room _lobbyRoom;
        /// <summary>
        /// Defaults for the public Connect. They are static and Connect may overwrite them outside
        /// live mode, so a changed host and port stay in effect for every later connection attempt.
        /// </summary>
        public static string InitialHost = "dev.example";
        public static int InitialPort = 446;
        /// <summary>
        /// When true, SendExtension adds a "denyRequest" entry to each outgoing payload.
        /// </summary>
        private bool _denyRequests;
        private Room _currentRoom;        
        private Room _currentGame;

        /// <summary>
        /// The listener fields below are plain delegates. Each private SFSEvent handler invokes its
        /// field only when it is non-null, so a notification with no listener assigned is dropped.
        /// </summary>
        public delegate void GameStart();

        /// <summary>
        /// OnGameStartEvent and OnGameDeniedEvent are raised only through the public OnGameStart
        /// and OnGameDenied methods, not by any SFSEvent subscription here.
        /// </summary>
        public GameStart OnGameStartEvent;

        public delegate void GameDenied();

        public GameDenied OnGameDeniedEvent;

        public delegate void AdminMessageEvent(string message);

        public AdminMessageEvent OnAdminMessageEvent;

        public delegate void OnRandomKey(string key);

        public OnRandomKey OnRandomKeyEvent;

        public delegate void LogoutEvent();

        public LogoutEvent OnLogoutEvent;

        public delegate void ExtensionResponseEvent(JsonData dataObject);

        public ExtensionResponseEvent OnExtensionResponseEvent;

        public delegate void ConnectionEvent();

        public ConnectionEvent OnConnectionEvent;

        public delegate void ConnectionFailedEvent();

        public ConnectionFailedEvent OnConnectionFailed;

        public delegate void ConnectionLostEvent();

        public ConnectionLostEvent OnConnectionLostEvent;

        public Room LobbyRoom
        {
            get { return _lobbyRoom; }
            set { _lobbyRoom = value; }
        }

        public bool DenyRequests
        {
            get { return _denyRequests; }
            set { _denyRequests = value; }
        }

        public delegate void RoomListUpdateEvent(Hashtable roomList);

        public RoomListUpdateEvent OnRoomListUpdateEvent;

        /// <summary>
        /// Raised in place of OnJoinedRoomEvent when the login room is joined but FindMyUser cannot
        /// match the player's name in its user list.
        /// </summary>
        public delegate void JoinedRoomBackDoorEvent();

        public JoinedRoomBackDoorEvent OnJoinedRoomBackDoorEvent;

        public delegate void JoinedRoomEvent(Room roomJoined);

        public JoinedRoomEvent OnJoinedRoomEvent;

        public delegate void UserVariablesUpdate(User user, Hashtable changedVariables);

        public UserVariablesUpdate OnUserVariablesUpdateEvent;

        public delegate void UserEnterRoomEvent(int roomId, User user);

        public UserEnterRoomEvent OnUserEnterRoomEvent;

        public delegate void UserLeaveRoomEvent(int roomId, int userId, string userName);

        public UserLeaveRoomEvent OnUserLeaveRoomEvent;

        public delegate void RoomVariablesUpdateEvent(Room room, Hashtable changedvars);

        public RoomVariablesUpdateEvent OnRoomVariablesUpdateEvent;

        public delegate void RoomDeletedEvent(Room room);

        public RoomDeletedEvent OnRoomDeletedEvent;

        /// <summary>
        /// Raised from OnDebugMessage when the library's debug text contains "already in this
        /// room".
        /// </summary>
        public delegate void AlreadyInTheRoomEvent();

        public AlreadyInTheRoomEvent OnAlreadyInTheRoomEvent;

        /// <summary>
        /// Raised after each SendExtension and SendPublicMessage, once the message has been handed
        /// to the client.
        /// </summary>
        public delegate void ExtensionSent();

        public ExtensionSent OnExtensionSent;

        /// <summary>
        /// Raised from OnDebugMessage when the debug text contains "leaveRoom".
        /// </summary>
        public delegate void OnLeaveRoom();

        public OnLeaveRoom OnLeaveRoomEvent;

        public Room CurrentRoom
        {
            get { return _currentRoom; }
        }

        public delegate void RoomLeftEvent(int roomId);

        public RoomLeftEvent OnRoomLeftEvent;

        /// <summary>
        /// Set from OnRandomKeyCreated and reset to null by OnConnectionLost, so a key from an
        /// earlier connection is not kept.
        /// </summary>
        private string _randomKey;

        public string RandomKey
        {
            get { return _randomKey; }
            set { _randomKey = value; }
        }

        public static Comm Get
        {
            get
            {
                return Instance;
            }
        }

        /// <summary>
        /// Private, so the static Instance exposed by Get is the only Comm.
        /// </summary>
        private Comm()
        {
            _zone = "AppTriviaYork";
            _loginDestName = "l";


            Client = new SmartFoxClient(false);
            // SFSEvent members are static events, so handlers attach to the type rather than to
            // this Client. Attaching them again without removing them first would run each
            // callback twice.
            SubscribeToEvents();
            FullyLoaded = true;
        }

        /// <summary>
        /// Logs out, disconnects and disposes the current client, then detaches the static handlers
        /// so they stop firing into this instance.
        /// </summary>
        public void Dispose()
        {
            Client.Logout();
            Client.Disconnect();
            Client.Dispose();

            UnsubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            SFSEvent.onRandomKey += OnRandomKeyCreated;
            SFSEvent.onJoinRoom += OnJoinRoom;
            SFSEvent.onUserVariablesUpdate += OnUserVariablesUpdate;
            SFSEvent.onRoomLeft += OnRoomLeft;
            SFSEvent.onRoomVariablesUpdate += OnRoomVariablesUpdate;
            SFSEvent.onRoomListUpdate += OnRoomListUpdate;
            SFSEvent.onConnection += OnConnection;
            SFSEvent.onConnectionLost += OnConnectionLost;
            SFSEvent.onUserEnterRoom += OnUserEnterRoom;
            SFSEvent.onUserLeaveRoom += OnUserLeaveRoom;
            SFSEvent.onExtensionResponse += OnExtensionResponse;
            SFSEvent.onObjectReceived += OnObjectReceived;
            SFSEvent.onLogout += OnLogout;
            SFSEvent.onAdminMessage += OnAdminMessage;
            SFSEvent.onDebugMessage += OnDebugMessage;
        }

        /// <summary>
        /// Removes the same fifteen handlers that SubscribeToEvents adds; the order differs, which
        /// does not matter for delegate removal.
        /// </summary>
        private void UnsubscribeToEvents()
        {
            SFSEvent.onConnection -= OnConnection;
            SFSEvent.onConnectionLost -= OnConnectionLost;
            SFSEvent.onRoomListUpdate -= OnRoomListUpdate;
            SFSEvent.onUserVariablesUpdate -= OnUserVariablesUpdate;
            SFSEvent.onJoinRoom -= OnJoinRoom;
            SFSEvent.onRoomLeft -= OnRoomLeft;
            SFSEvent.onUserEnterRoom -= OnUserEnterRoom;
            SFSEvent.onUserLeaveRoom -= OnUserLeaveRoom;
            SFSEvent.onRandomKey -= OnRandomKeyCreated;
            SFSEvent.onExtensionResponse -= OnExtensionResponse;
            SFSEvent.onRoomVariablesUpdate -= OnRoomVariablesUpdate;
            SFSEvent.onDebugMessage -= OnDebugMessage;
            SFSEvent.onObjectReceived -= OnObjectReceived;
            SFSEvent.onLogout -= OnLogout;
            SFSEvent.onAdminMessage -= OnAdminMessage;
        }

        /// <summary>
        /// Resolves this machine's host name and returns the first IPv4 address in the list,
        /// skipping IPv6 entries. It returns an empty string when none is IPv4, and a failed DNS
        /// lookup throws into the public Connect.
        /// </summary>
        public string LocalIPAddress()
        {
            IPHostEntry host;
            string localIP = "";
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    localIP = ip.ToString();
                    break;
                }
            }
            return localIP;
        }

        private void OnDestroy()
        {
            Dispose();
        }

        private void OnLogout()
        {
            // ReSharper disable once UnusedVariable
            if (OnLogoutEvent != null) OnLogoutEvent();
        }

        /// <summary>
        /// Only logs each key and its value; nothing is forwarded to listeners.
        /// </summary>
        private void OnObjectReceived(SFSObject sfsObject, User sender)
        {
            foreach (var key in sfsObject.Keys())
            {
                Text.DebugMessage("regular", key + " | " + sfsObject.Get(key));
            }
        }

        private void OnAdminMessage(string message)
        {
            // ReSharper disable once UnusedVariable
            if (OnAdminMessageEvent != null) OnAdminMessageEvent(message);
        }

        /// <summary>
        /// The error text is not used; success alone picks which listener runs.
        /// </summary>
        private void OnConnection(bool success, string error)
        {
            if (success)
            {
                // ReSharper disable once UnusedVariable
                if (OnConnectionEvent != null) OnConnectionEvent();
            }
            else
            {
                // ReSharper disable once UnusedVariable
                if (OnConnectionFailed != null) OnConnectionFailed();
            }
        }

        public void SendPublicMessage(string message, int roomId)
        {
            Client.SendPublicMessage(message, roomId);
            OnExtensionSent?.Invoke();
        }

        /// <summary>
        /// Expects args as username, password, guest flag and an optional fourth string; fewer than
        /// three entries or wrong types make the indexing or casts throw. The login name sent to
        /// the server is built from a device hash and the device id, not the plain username.
        /// </summary>
        public void Login(params object[] args)
        {
            string zone = null;

            var userName = (string)args[0];
            var password = (string)args[1];
            var guest = (bool)args[2];

            if (args.Length > 3)
                zone = (string)args[3];

            string newUserName = string.Empty;

            // Generates an identifier for the device
            var deviceId = SystemInfo.deviceUniqueIdentifier.ToLower();
            // The hash input is the lowercased device id, then its first and last characters, then
            // a fixed suffix; its MD5 string becomes the first part of the login name.
            var id = Crypto.GetMD5HashString(deviceId + deviceId[0] + deviceId[deviceId.Length - 1] + "SALT_PLACEHOLDER");
            
            // For device id "ab12" and username "Bob" this gives "[<hash>_ab12]_XXX_Bob", which
            // the next line turns into "[<hash>_ab12]_src5_Bob".
            newUserName = "[" + id.ToLower() + "_" + deviceId + "]_XXX_"+userName;

            // Replace works on the whole string, so an uppercase "XXX" inside the username itself
            // is rewritten too.
            newUserName = newUserName.Replace("XXX", "src5");
            // OnJoinRoom looks the player up by this value, which is lowercased for registered
            // users and kept as typed for guests.
            Player.Myself.TempUsername = !guest ? userName.ToLower() : userName;
                        
            _password = password;
            // The zone sent is always _zone. A fourth argument, when present, goes in the password
            // position in place of the password.
            Client.Login(_zone, newUserName, zone ?? _password);
        }

        public void OnGameStart()
        {
            // ReSharper disable once UnusedVariable
            if (OnGameStartEvent != null) OnGameStartEvent();
        }

        public void OnGameDenied()
        {
            // ReSharper disable once UnusedVariable
            if (OnGameDeniedEvent != null) OnGameDeniedEvent();
        }

        private void OnConnectionLost()
        {
            // Cleared so RandomKey reads null until OnRandomKeyCreated stores a key for the next
            // connection.
            RandomKey = null;

            // ReSharper disable once UnusedVariable
            if (OnConnectionLostEvent != null) OnConnectionLostEvent();
        }

        private void OnRoomListUpdate(Hashtable roomList)
        {
            // ReSharper disable once UnusedVariable
            if (this.OnRoomListUpdateEvent != null) this.OnRoomListUpdateEvent(roomList);
        }

        public bool IsConnected()
        {
            // Returns false rather than throwing after Timeout has set Client to null.
            return Client != null && Client.IsConnected();
        }

        /// <summary>
        /// Maps positional args onto SendExtension as command, payload, extension name and message
        /// type, with missing trailing entries falling back to "ExtManager" and "json". For example
        /// { "chart" } sends an empty table to "ExtManager" as json. An entry of the wrong type in
        /// any of these positions throws on the cast.
        /// </summary>
        public void SendExtensionMediator(params object[] args)
        {
            var argsLength = args.Length;
            this.SendExtension((string)args[0],
                               argsLength > 1 ? (Hashtable)args[1] : null,
                               argsLength > 2 ? (string)args[2] : "ExtManager",
                               argsLength > 3 ? (string)args[3] : "json");
        }

        public void SendExtension(string command = "",
                                  Hashtable commandData = null,
                                  string extensionTarget = "ExtManager",
                                  string type = "json")
        {
            // A null payload is replaced by an empty table so the deny flag can still be added.
            if (commandData == null)
                commandData = new Hashtable();

            // Hashtable.Add writes into the caller's own table and throws if it already holds a
            // "denyRequest" key.
            if (DenyRequests)
                commandData.Add("denyRequest", "true");

            Client.SendXtMessage(extensionTarget, command, commandData, type);
            OnExtensionSent?.Invoke();
        }

        /// <summary>
        /// When already connected, it only stops the pending timeout on Server_Request_Mediator and
        /// returns, so repeated calls do not start a second connection.
        /// </summary>
        public void Connect(params object[] args)
        {
            if (Client.IsConnected())
            {
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
                return;
            }

            // Determine if a web test is being run, use different connection settings
            if (!General.IS_LIVE_MODE && LocalIPAddress().Equals("192.168.1.225"))
            {
                // Outside live mode, a machine whose first IPv4 address equals one fixed value
                // connects to that address on port 443 instead of the default host and port.
                InitialHost = LocalIPAddress();
                InitialPort = 443;
            }

            Connect(InitialHost, InitialPort);
        }

        // Method connects asynchronously
        private void Connect(string host, int port)
        {
            // The same host and port are also set as the BlueBox and HTTP targets, with a poll
            // speed of 500, before the connection attempt starts.
            Client.blueBoxIpAddress = host;
            Client.blueBoxPort = port;
            Client.SetHttpPollSpeed(500);
            Client.httpPort = port;

            Client.Connect(host, port);
        }

        /// <summary>
        /// Disconnect the client
        /// </summary>
        public void Disconnect()
        {
            // Client is null between Timeout and CreateNewClient, hence the check.
            if (Client != null)
                Client.Disconnect();
        }

        private void OnUserVariablesUpdate(User user, Hashtable changedVars)
        {
            // ReSharper disable once UnusedVariable
            if (OnUserVariablesUpdateEvent != null) OnUserVariablesUpdateEvent(user, changedVars);
        }

        /// <summary>
        /// Requests a key only on a live connection; the args are ignored. Otherwise it asks
        /// Server_Request_Mediator to retry Get.Connect, and this method does not itself request
        /// the key after that reconnect.
        /// </summary>
        public void GetRandomKey(params object[] args)
        {
            if (Get.Client.IsConnected())
            {
                Get.Client.GetRandomKey();
            }
            else
            {
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(Get.Connect, true);
            }
        }

        private void OnRandomKeyCreated(string key)
        {
            // Stored before listeners run, so they can read RandomKey as well as the key passed to
            // them.
            RandomKey = key;
            // ReSharper disable once UnusedVariable
            if (OnRandomKeyEvent != null) OnRandomKeyEvent(key);
        }

        /// <summary>
        /// Scans the current room's users for a name equal to the player's trimmed UserName,
        /// ignoring case. The first match is copied into Player.Myself through SetDetails and true
        /// is returned. It is called only from OnJoinRoom, after _currentRoom has been set.
        /// </summary>
        private bool FindMyUser()
        {
            foreach (DictionaryEntry d in _currentRoom.GetUserList())
            {
                var user = (User)d.Value;
                if (String.Equals(user.GetName(), Player.Myself.UserName.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    Player.Myself.SetDetails(user);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every joined room becomes CurrentRoom. For the login room, the player's User is first
        /// refreshed from TempUsername, keeping the old User when the lookup returns null.
        /// </summary>
        private void OnJoinRoom(Room room)
        {
            _currentRoom = room;
            
            if (room.GetName().Equals(_loginDestName)) // On 1st connection to lobby, makes sure Player.Myself.User is set properly
                Player.Myself.User = room.GetUser(Player.Myself.TempUsername) ?? Player.Myself.User;

            // Example: joining the login room when no user matches Player.Myself.UserName raises
            // only the back-door event and returns. A match, or any other room, falls through to
            // OnJoinedRoomEvent.
            if (room.GetName().Equals(_loginDestName) && !FindMyUser())
            {
                // ReSharper disable once UnusedVariable
                if (OnJoinedRoomBackDoorEvent != null) OnJoinedRoomBackDoorEvent();
                return;
            }
            // ReSharper disable once UnusedVariable
            if (OnJoinedRoomEvent != null) OnJoinedRoomEvent(_currentRoom);
        }

        private void OnJoinRoomError(string error)
        {

        }

        private void OnRoomDeleted(Room room)
        {
            // ReSharper disable once UnusedVariable
            if (OnRoomDeletedEvent != null) OnRoomDeletedEvent(room);
        }

        private void OnRoomLeft(int roomId)
        {
            // ReSharper disable once UnusedVariable
            if (OnRoomLeftEvent != null) OnRoomLeftEvent(roomId);
        }

        private void OnUserEnterRoom(int roomid, User user)
        {
            // ReSharper disable once UnusedVariable
            if (OnUserEnterRoomEvent != null) OnUserEnterRoomEvent(roomid, user);
        }

        private void OnUserLeaveRoom(int roomId, int userId, string userName)
        {
            // ReSharper disable once UnusedVariable
            if (OnUserLeaveRoomEvent != null) OnUserLeaveRoomEvent(roomId, userId, userName);
        }

        private void OnPublicMessage(string message, User sender, int roomId)
        {
        }

        /// <summary>
        /// Only "json" responses are forwarded, and other types are dropped. A json response whose
        /// object is not JsonData is logged with its actual type instead of being passed on.
        /// </summary>
        private void OnExtensionResponse(object dataObj, string type)
        {
            if (type == "json")
            {
                var jsonResponse = dataObj as JsonData;

                if (jsonResponse == null)
                {
                    Text.DebugMessage("error", "NOT JSON! Should have been " +
                                                   typeof(JsonData) +
                                                   " but instead is " +
                                                   dataObj.GetType());
                }
                else if (OnExtensionResponseEvent != null) OnExtensionResponseEvent(jsonResponse);
            }
        }

        private void OnRoomVariablesUpdate(Room room, Hashtable changedvars)
        {
            // ReSharper disable once UnusedVariable
            if (OnRoomVariablesUpdateEvent != null) OnRoomVariablesUpdateEvent(room, changedvars);
        }

        /// <summary>
        /// Some room outcomes are recognised from the library's debug text by substring. The checks
        /// run in order, so a message matching several of them raises only the first.
        /// </summary>
        private void OnDebugMessage(string message)
        {
            if (message.Contains("leaveRoom"))
            {
                // ReSharper disable once UnusedVariable
                if (OnLeaveRoomEvent != null) OnLeaveRoomEvent();
            }
            else if (message.Contains("already in this room"))
            {
                // ReSharper disable once UnusedVariable
                if (OnAlreadyInTheRoomEvent != null) OnAlreadyInTheRoomEvent();
            }
            else if (message.Contains("The room list is empty!"))
            {
                // Raises the connection-lost listener directly, without clearing RandomKey as
                // OnConnectionLost does.
                if (OnConnectionLostEvent != null) OnConnectionLostEvent();
            }
        }

        /// <summary>
        /// Handlers are detached before the client is disconnected, so events raised by the
        /// disconnect no longer reach Comm's handlers. The client is then disposed and set to null
        /// until CreateNewClient runs.
        /// </summary>
        public void Timeout()
        {
            UnsubscribeToEvents();

            Client.Disconnect();
            Client.Dispose();
            Client = null;
        }

        /// <summary>
        /// Pairs with Timeout: it builds a fresh client, passing true unlike the constructor, and
        /// reattaches the handlers Timeout removed. Called without a prior Timeout, it would attach
        /// a second copy of each handler.
        /// </summary>
        public void CreateNewClient()
        {
            Client = new SmartFoxClient(true);
            SubscribeToEvents();
        }
    }
}
