// Stand-in for SmartFox 1.x's SmartFoxClientAPI.SFSEvent: the static events through which the client
// reports what the server sent. SmartFoxClient raises every one of them on the main thread, between
// frames (UnityEngine.Engine_Loop.Post), in the order the server sent them.
using System.Collections;
using SmartFoxClientAPI.Data;

namespace SmartFoxClientAPI
{
    public class SFSEvent
    {
        public delegate void OnConnectionDelegate(bool success, string error);
        public delegate void OnConnectionLostDelegate();
        public delegate void OnRandomKeyDelegate(string key);
        public delegate void OnJoinRoomDelegate(Room room);
        public delegate void OnJoinRoomErrorDelegate(string error);
        public delegate void OnRoomListUpdateDelegate(Hashtable roomList);
        public delegate void OnRoomLeftDelegate(int roomId);
        public delegate void OnUserEnterRoomDelegate(int roomId, User user);
        public delegate void OnUserLeaveRoomDelegate(int roomId, int userId, string userName);
        public delegate void OnUserVariablesUpdateDelegate(User user, Hashtable changedVars);
        public delegate void OnRoomVariablesUpdateDelegate(Room room, Hashtable changedVars);
        public delegate void OnExtensionResponseDelegate(object dataObj, string type);
        public delegate void OnObjectReceivedDelegate(SFSObject obj, User sender);
        public delegate void OnPublicMessageDelegate(string message, User sender, int roomId);
        public delegate void OnLogoutDelegate();
        public delegate void OnAdminMessageDelegate(string message);
        public delegate void OnDebugMessageDelegate(string message);

        /// <summary>The connection (and the version check) succeeded or failed.</summary>
        public static event OnConnectionDelegate onConnection;
        /// <summary>The connection closed: the server closed it, it broke, or Disconnect was called.</summary>
        public static event OnConnectionLostDelegate onConnectionLost;
        public static event OnRandomKeyDelegate onRandomKey;
        /// <summary>This client joined a room; the room holds its users and variables.</summary>
        public static event OnJoinRoomDelegate onJoinRoom;
        public static event OnJoinRoomErrorDelegate onJoinRoomError;
        /// <summary>The zone's rooms, keyed by room id (int) → Room.</summary>
        public static event OnRoomListUpdateDelegate onRoomListUpdate;
        public static event OnRoomLeftDelegate onRoomLeft;
        public static event OnUserEnterRoomDelegate onUserEnterRoom;
        public static event OnUserLeaveRoomDelegate onUserLeaveRoom;
        /// <summary>changedVars: the changed variables' names → true.</summary>
        public static event OnUserVariablesUpdateDelegate onUserVariablesUpdate;
        /// <summary>changedVars: the changed variables' names → true.</summary>
        public static event OnRoomVariablesUpdateDelegate onRoomVariablesUpdate;
        /// <summary>For type "json" dataObj is a LitJson.JsonData that holds "_cmd".</summary>
        public static event OnExtensionResponseDelegate onExtensionResponse;
        public static event OnObjectReceivedDelegate onObjectReceived;
        public static event OnPublicMessageDelegate onPublicMessage;
        public static event OnLogoutDelegate onLogout;
        public static event OnAdminMessageDelegate onAdminMessage;
        /// <summary>Client warnings, and every line sent and received when the client was made with debug on.</summary>
        public static event OnDebugMessageDelegate onDebugMessage;

        internal static void Connection(bool success, string error) => onConnection?.Invoke(success, error);
        internal static void ConnectionLost() => onConnectionLost?.Invoke();
        internal static void RandomKey(string key) => onRandomKey?.Invoke(key);
        internal static void JoinRoom(Room room) => onJoinRoom?.Invoke(room);
        internal static void JoinRoomError(string error) => onJoinRoomError?.Invoke(error);
        internal static void RoomListUpdate(Hashtable rooms) => onRoomListUpdate?.Invoke(rooms);
        internal static void RoomLeft(int roomId) => onRoomLeft?.Invoke(roomId);
        internal static void UserEnterRoom(int roomId, User user) => onUserEnterRoom?.Invoke(roomId, user);
        internal static void UserLeaveRoom(int roomId, int userId, string userName) => onUserLeaveRoom?.Invoke(roomId, userId, userName);
        internal static void UserVariablesUpdate(User user, Hashtable changed) => onUserVariablesUpdate?.Invoke(user, changed);
        internal static void RoomVariablesUpdate(Room room, Hashtable changed) => onRoomVariablesUpdate?.Invoke(room, changed);
        internal static void ExtensionResponse(object data, string type) => onExtensionResponse?.Invoke(data, type);
        internal static void ObjectReceived(SFSObject obj, User sender) => onObjectReceived?.Invoke(obj, sender);
        internal static void PublicMessage(string message, User sender, int roomId) => onPublicMessage?.Invoke(message, sender, roomId);
        internal static void Logout() => onLogout?.Invoke();
        internal static void AdminMessage(string message) => onAdminMessage?.Invoke(message);
        internal static void DebugMessage(string message) => onDebugMessage?.Invoke(message);
    }
}
