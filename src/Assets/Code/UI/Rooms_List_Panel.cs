/*
 * Keeps a lobby list of room entry panels in step with server messages. While the component is
 * enabled it is subscribed to Extension_Responder, which routes "roomList" payloads to
 * onRoomListUpdate and "ru" payloads to UpdateRoomVars. A full list creates one Room_Entry_Panel
 * per visible room, and each later update changes, adds or retires a single entry found by room
 * id. _roomsEntries mirrors the spawned panels and is the only thing IsRoomExists searches, so an
 * entry dropped from it is no longer reachable by id.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System;
using Assets.Code.Games;
using Assets.Code.Auxiliary;
using Assets.Code.Network;
using Assets.Code.Managers;
using Assets.Code.Player;
using Assets.Code.UI.Prompts;
using Assets.Code.UI.Loading_Screen;
using System.Linq;
using Assets.Code.Games._Common;
using System.Text.RegularExpressions;

namespace Assets.Code.UI
{
    public class Rooms_List_Panel : MonoBehaviour, IResponse_Handler
    {
        [SerializeField] private Toolbar_Manager _toolbarManager;
        [SerializeField] private Users_List_Panel[] _usersList;

        [SerializeField] private Room_Entry_Panel _roomEntryPrefab;
        [SerializeField] private Room_Entry_Panel _roomVIPEntryPrefab;
        [SerializeField] private Room_Entry_Panel _roomHeadToHeadEntryPrefab;

        /// <summary>
        /// _block is destroyed the first time a JsonData room list arrives; after that Unity treats
        /// the reference as null and later lists skip it.
        /// </summary>
        [SerializeField] private GameObject _block;

        private string roomName;
        /// <summary>
        /// One entry per spawned room panel. Entries leave this list when a room's count reaches 0
        /// or a join fails, even while their GameObject still exists.
        /// </summary>
        private List<Room_Entry_Panel> _roomsEntries = new List<Room_Entry_Panel>();

        #region HANDLERS
        private Dictionary<string, Action<object>> _responseHandlers;
        public Dictionary<string, Action<object>> ResponseHandlers
        {
            get { return _responseHandlers; }
            set { _responseHandlers = value; }
        }
        #endregion

        /// <summary>
        /// Maps server command keys to handlers: "ru" carries a single room's state and "roomList"
        /// the full list.
        /// </summary>
        public void InitializeHandlers()
        {
            // response handlers 
            ResponseHandlers = new Dictionary<string, Action<object>>
            {
                {"ru", UpdateRoomVars},
                {"roomList", onRoomListUpdate}
            };  
        }

        public void SubscribeToResponses()
        {
            Network.Comm.Get.OnUserLeaveRoomEvent += OnUserLeaveRoom;
            Extension_Responder.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Network.Comm.Get.OnUserLeaveRoomEvent -= OnUserLeaveRoom;
            Extension_Responder.Instance.Unsubscribe(this);
        }

        /// <summary>
        /// Subscribes before the handler map is rebuilt, so on the first enable ResponseHandlers is
        /// still null until InitializeHandlers returns.
        /// </summary>
        void OnEnable()
        {
            SubscribeToResponses();
            InitializeHandlers();
        }

        void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        /// <summary>
        /// Spawns an entry under this panel's transform, keeping local layout, fills it from the
        /// room and tracks it. Any exception is reported to Exceptions_Handler and swallowed, so
        /// that room is simply missing from the list.
        /// </summary>
        private void AddNewRoom(Game_Room room)
        {
            try
            {
                var entry = Instantiate(_roomEntryPrefab, transform, false);
                entry.SetInfo(room);
                _roomsEntries.Add(entry);
            }
            catch (Exception e) { Exceptions_Handler.Instance.SendInitiatedReportForObservation("Rooms_List_Panel", "AddNewRoom", "error: " + e.Message + "; is roomEntries null:" + _roomsEntries, this); }
        }

        /// <summary>
        /// Clears the child panels through DestroyChildren and empties _roomsEntries in the same
        /// call.
        /// </summary>
        public void DeleteAllRooms()
        {
            transform.DestroyChildren();
            _roomsEntries.Clear();
        }
        
        private void OnUserLeaveRoom(int roomId, int userId, string userName)
        {
        }
        /// <summary>
        /// Applies one room update. Missing keys fall back to user count 1, id 0, room type 1 and
        /// New York, and "n" equal to "l" selects London. An existing entry gets its destination
        /// and count changed, or at count 0 plays its start animation and is untracked without
        /// being destroyed here. An unknown room is added only with a nonzero count and an owner,
        /// so {"ri":7,"c":0} for an unknown id 7 is dropped.
        /// </summary>
        private void UpdateRoomVars(object jsonDataObject)
        {
            JsonData jsonData = jsonDataObject as JsonData;
            if (jsonData != null)
            { 
                Game_Type type = Game_Type.NewYork;
                string destination = jsonData["t"] != null ? jsonData["t"].ToString() : null;
                int userCount = jsonData["c"] != null ? (int)jsonData["c"] : 1;
                int roomId = jsonData["ri"] != null ? (int)jsonData["ri"] : 0;
                string stake = jsonData["nE"].ToString();
                string owner = jsonData["o"] != null ? jsonData["o"].ToString() : null;
                string permittedUsers = jsonData["p"] != null ? (string)jsonData["p"] : null;
                int roomType = jsonData["r"] != null ? int.Parse(jsonData["r"].ToString()) : 1;
                string var = jsonData["n"] != null ? (string)jsonData["n"] : null;
                if (var != null && var.Equals("l"))
                {
                    type = Game_Type.London;
                }

                bool privateRoom = false;

                // A permitted-users list makes the room private and keeps it only when the local
                // player's name is one of its comma-separated entries; "u1,u2" shows it to u1 and
                // u2 only.
                if (permittedUsers != null)
                {
                    privateRoom = permittedUsers.Split(',').Contains(Globals.Player.Myself.User.GetName());
                    if (!privateRoom)
                    {
                        return;
                    }
                }

                Game_Room room = new Game_Room(roomId, owner, stake, privateRoom, roomType, type, userCount, destination);

                var existing = IsRoomExists(room.RoomId);
                if (existing != null)
                {
                    if (room.Destination != null)
                    {
                        existing.ChangeDestination(room.Destination);
                    }

                    // With a count of 0 the entry animates and is untracked, so a later update for
                    // this id with a nonzero count and an owner creates a fresh panel.
                    if (userCount != 0)
                    {
                        existing.ChangeUserCount(userCount);
                    }
                    else
                    {
                        existing.StartGameAnimation();
                        _roomsEntries.Remove(existing);
                    }
                    return;
                }

                if(userCount != 0 && owner != null)
                    AddNewRoom(room);
            }
        }

        /// <summary>
        /// Returns the first tracked entry whose room id matches, or null when none does.
        /// </summary>
        Room_Entry_Panel IsRoomExists(int roomId)
        {
            return _roomsEntries.Find(n => n.Room.RoomId.Equals(roomId));
        }

        /// <summary>
        /// Retires an entry after a failed join. It animates and leaves tracking at once, so
        /// lookups skip it, and its GameObject is destroyed 1.5 seconds later.
        /// </summary>
        public void DeleteRoomJoinFailed(string type, int roomId)
        {
            var existing = IsRoomExists(roomId);
            if (existing != null)
            {
                existing.StartGameAnimation();
                Destroy(existing.gameObject, 1.5f);
                _roomsEntries.Remove(existing);
            }
        }

        /// <summary>
        /// Handles the full room list. The toolbar, lobby notification and user-list panels are
        /// updated before the payload is checked, so they run even for a non-JsonData payload, and
        /// the loading bar is cleared in every case.
        /// </summary>
        private void onRoomListUpdate(object jsonDataObject)
        {
            _toolbarManager.OnUserJoinedLobby();

            Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().ResetNotification(true);

            foreach (var userList in _usersList)
            {
                userList.ShowUsersInTheRoom();
            }

            JsonData jsonData = jsonDataObject as JsonData;
            if (jsonData != null)
            {
                // The "list" value is serialized back to text, unescaped, stripped of every
                // backslash and trimmed of its first character, then parsed again as a list of
                // room objects.
                foreach (JsonData room in JsonMapper.ToObject(new JsonReader(Regex.Unescape(jsonData["list"].ToJson()).Replace("\\", "").Remove(0,1)))) 
                {
                    Game_Type type = Game_Type.NewYork;
                    string stake = room["nE"].ToString();
                    string destination = room["t"]?.ToString();
                    // A missing count becomes -1 here, not 1 as in UpdateRoomVars, and rooms are
                    // added whatever their count or owner.
                    int userCount = room["c"] != null ? int.Parse(room["c"].ToString()) : -1;
                    var owner = room["o"] != null ? Regex.Unescape(room["o"].ToString()) : null;
                    string permittedUsers = room["p"]?.ToString();
                    int roomType = room["r"] != null ? int.Parse(room["r"].ToString()) : 1;
                    var roomId = (int)room["ri"];
                    var var = room["n"] != null ? (string)room["n"] : null;

                    if (var != null && var.Equals("l"))
                    {
                        type = Game_Type.London;
                    }

                    bool isPrivate = false;
                    
                    // Same private-room rule as UpdateRoomVars: a room whose list omits the local
                    // player is skipped.
                    if (permittedUsers != null)
                    {
                        isPrivate = permittedUsers.Split(',').Contains(Globals.Player.Myself.User.GetName());
                        if (!isPrivate)
                        {
                            continue;
                        }
                    }

                    Game_Room roomObj = new Game_Room(roomId, owner, stake, isPrivate, roomType, type, userCount, destination);
                    // AddNewRoom does not consult IsRoomExists, so every listed room gets a new
                    // panel.
                    AddNewRoom(roomObj);
                }

                // Once the list is parsed, the pending request timeout is stopped and the _block
                // object is destroyed.
                Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
                if (_block != null)
                    Destroy(_block);
            }

            if (Object_Mapper.FindObjectOfType<Loading_Screen_Progress_Bar>() != null)
            {
                Object_Mapper.FindObjectOfType<Loading_Screen_Progress_Bar>().Clear();
            }
        }
    }
}
