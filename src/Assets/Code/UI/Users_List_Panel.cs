/*
 * Keeps User_Entry_Panel rows for the lobby's users as children of this object, ordered by
 * SortList. ShowUsersInTheRoom rebuilds every row from the room's user list. While the panel is
 * enabled, server events for users entering, leaving and changing variables are queued through
 * Executor with their arguments packed in object arrays. The queued handlers unpack them and add a
 * row, remove a row or update a row's invite mute state, matching users by name.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using Assets.Code.Network;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.UI
{
    public class Users_List_Panel : MonoBehaviour
    {
        [SerializeField]
        private User_Entry_Panel _userMobileEntryPrefab;
        [SerializeField]
        private User_Entry_Panel _userPCEntryPrefab;


        private List<User_Entry_Panel> _usersEntries = new List<User_Entry_Panel>();

        private void OnEnable()
        {
            Comm.Get.OnUserEnterRoomEvent += OnUserEnterRoom;
            Comm.Get.OnUserLeaveRoomEvent += OnUserLeaveRoom;
            Comm.Get.OnUserVariablesUpdateEvent += UserVariablesUpdate;
            Comm.Get.OnLogoutEvent += Logout;

            // OnDisable empties the list, so this only reaches rows added since then, for example
            // by ShowUsersInTheRoom while the panel was inactive.
            foreach (var entry in _usersEntries)
            {
                entry.CheckPrivate();
            }
        }



        private void OnDisable()
        {
            Comm.Get.OnUserEnterRoomEvent -= OnUserEnterRoom;
            Comm.Get.OnUserLeaveRoomEvent -= OnUserLeaveRoom;
            Comm.Get.OnUserVariablesUpdateEvent -= UserVariablesUpdate;
            Comm.Get.OnLogoutEvent -= Logout;

            // After a re-enable nothing is listed until ShowUsersInTheRoom or enter events add
            // rows again.
            _usersEntries.Clear();
            foreach (Transform child in gameObject.transform)
            {
                Destroy(child.gameObject);
            }


        }

        private void UserVariablesUpdate(User user, Hashtable variables)
        {
            Executor.QueueExecution(UpdateUserVariables, new object[] { user, variables });
        }

        private void OnUserEnterRoom(int roomid, User user)
        {
            Executor.QueueExecution(GenerateUserUIAsync, new object[] { user, roomid });
        }

        private void OnUserLeaveRoom(int roomId, int userId, string userName)
        {
            Executor.QueueExecution(GenerateUserUILeaveRoom, new object[] { roomId, userId, userName });
        }

        /// <summary>
        /// Only forgets the rows; their objects remain as children until DeleteAllUsers,
        /// ShowUsersInTheRoom or OnDisable destroys them.
        /// </summary>
        private void Logout()
        {
            _usersEntries.Clear();
        }


        public void DeleteAllUsers()
        {
            transform.DestroyChildren();
            _usersEntries.Clear();
        }

        /// <summary>
        /// Creates an unparented row from the PC prefab; callers set its info and reparent it.
        /// </summary>
        private User_Entry_Panel GetUserEntry()
        {
            return GameObject.Instantiate(_userPCEntryPrefab);
        }

        private void UpdateUserVariables(object parameters)
        {
            object[] updateParameters = parameters as object[];

            // The parameters must be exactly [User, Hashtable], as packed by UserVariablesUpdate.
            if (updateParameters == null || updateParameters.Length != 2)
            {
                Debug.LogError(DateTime.UtcNow.ToString() + " > User Variables Updater > UpdateUserVariables > Wrong parameter type!");
                return;
            }

            User user = updateParameters[0] as User;
            Hashtable variables = updateParameters[1] as Hashtable;



            if (user == null || variables == null)
            {
                Debug.LogError("Parameter mismatch! User = " + user + " | Variables = " + variables);
                return;
            }


            // The current "req" value is read from the user itself, not from the changed set, so
            // any variable update re-applies it. "on" unmutes, "block" mutes and other values
            // change nothing; only the first row with a matching name is touched.
            if (user.GetVariable("req") != null)
            {

                var newState = (string)user.GetVariable("req");
                for (int i = 0; i < _usersEntries.Count; i++)
                {
                    if (_usersEntries[i].User.GetName().AreUsersTheSame(user.GetName()))
                    {
                        if (newState.Equals("on"))
                        {
                            _usersEntries[i].MuteRequests(false);
                        }
                        else if (newState.Equals("block"))
                        {
                            _usersEntries[i].MuteRequests(true);
                        }

                        return;
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds from scratch rather than merging, so existing rows are destroyed first.
        /// </summary>
        public void ShowUsersInTheRoom()
        {
            gameObject.transform.DestroyChildren();
            _usersEntries.Clear();

            Room room = Comm.Get.CurrentRoom;

            if (room != null)
            {
                // A current room named "l" is cached as the lobby. Once cached, the lobby's users
                // are listed even while the player is in another room.
                if (room.GetName().Equals("l"))
                {
                    Comm.Get.LobbyRoom = room;
                }
            }

            if (Comm.Get.LobbyRoom != null)
            {
                room = Comm.Get.LobbyRoom;
            }

            if (room == null)
            {
                Debug.LogError("Parameter mismatch! room = " + room);
                return;
            }

            // Iterates over a clone, so the loop works on a snapshot of the room's user table.
            foreach (DictionaryEntry item in (Hashtable)room.GetUserList().Clone())
            {
                User_Entry_Panel entry = GetUserEntry();
                entry.SetInfo((User)item.Value);
                // A failure while parenting or checking the invite state is only logged, and the
                // row is still kept.
                try
                {
                    entry.transform.SetParent(transform, false);
                    entry.CheckPrivate();
                }

                catch (Exception e)
                {
                    Debug.Log("e" + e.Message);
                }
                _usersEntries.Add(entry);
            }


            SortList();
        }

        private void GenerateUserUIAsync(object parameters)
        {
            try
            {
                object[] createUserParameters = parameters as object[];

                // The parameters are [User, roomId]; the room id is used only in the error log.
                if (createUserParameters == null || createUserParameters.Length != 2)
                {
                    Debug.LogError(DateTime.UtcNow.ToString() + " > Enter User to room variables errors > Wrong parameter type!");
                    return;
                }

                User user = createUserParameters[0] as User;

                if (user == null)
                {
                    Debug.LogError("Parameter mismatch! User = null | roomId = " + createUserParameters[1]);
                    return;
                }

                // A user already listed under the same name is not added twice.
                foreach (User_Entry_Panel entry in _usersEntries)
                {
                    if (entry.User.GetName().AreUsersTheSame(user.GetName()))
                    {
                        return;
                    }
                }

                User_Entry_Panel userEntry = GetUserEntry();
                userEntry.SetInfo(user);
                // Unlike ShowUsersInTheRoom, this checks the invite state before the row is
                // parented.
                userEntry.CheckPrivate();
                if (transform != null)
                    userEntry.transform.SetParent(transform, false);

                _usersEntries.Add(userEntry);

                SortList();


            }
            catch (Exception)
            {
                // Any exception ends the add without logging.
                return;
            }

        }

        /// <summary>
        /// The sort keys, in order: "guest" ascending, where the default comparer puts users
        /// without it first. Next, owner state descending: true for "o" values other than 0 and 4,
        /// then false, then users without "o". Next, wheel level "r" descending with missing values
        /// last, then name. For example, an owner with r=5 is listed before a non-owner with r=20.
        /// </summary>
        private void SortList()
        {
            _usersEntries = _usersEntries.OrderBy(s => s.User.GetVariable("guest")).ThenByDescending(s => s.User.GetVariable("o") != null ? (int)((double)s.User.GetVariable("o")) != 0 && (int)((double)s.User.GetVariable("o")) != 4 : s.User.GetVariable("o")).ThenByDescending(s => s.User.GetVariable("r") != null ? (int)((double)s.User.GetVariable("r")) : s.User.GetVariable("r")).ThenBy(s => s.User.GetName()).ToList();


            // The child order follows the sorted list.
            for (int i = 0; i < _usersEntries.Count; i++)
            {
                _usersEntries[i].transform.SetSiblingIndex(i);
            }

        }

        private void GenerateUserUILeaveRoom(object parameters)
        {
            object[] leaveRoomParameters = parameters as object[];

            // The parameters are [roomId, userId, userName]. Only the name is used, and only the
            // first matching row is destroyed and removed.
            if (leaveRoomParameters == null || leaveRoomParameters.Length != 3)
            {
                Debug.LogError(DateTime.UtcNow.ToString() + " > Enter User to room variables errors > Wrong parameter type!");
                return;
            }


            string userName = leaveRoomParameters[2].ToString();

            for (int i = 0; i < _usersEntries.Count; i++)
            {
                if (_usersEntries[i].User.GetName().AreUsersTheSame(userName))
                {
                    Destroy(_usersEntries[i].gameObject);
                    _usersEntries.RemoveAt(i);
                    return;
                }
            }
        }




    }
}
