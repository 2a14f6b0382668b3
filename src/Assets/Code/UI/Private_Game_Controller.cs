/*
 * Runs the private-game invite lobby: the player ticks up to three User_Entry_Panel entries, and
 * the controller either shows the start button or a waiting message, then sends the invited names
 * to the server. Room enter and leave events from Comm re-check the lobby user count, which is
 * queued through Executor into StartButtonActive. _animationActive is shared state: while a
 * notification is showing it blocks both start-button updates and further notifications, and the
 * notification coroutine clears it and re-runs the count check. OnEnable subscribes and OnDisable
 * unsubscribes, so the handlers don't outlive the panel.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.Network;
using Assets.Code.UI.Prompts;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;
using UnityEngine;

using TMPro;
using RTLTMPro;

namespace Assets.Code.UI {
    public class Private_Game_Controller : MonoBehaviour {
        #region Serialized Fields
        [SerializeField]
        private GameObject _startButton;
        [SerializeField]
        private GameObject _lobbyEmpty;
        [SerializeField]
        private RTLTextMeshPro _requestNotification;
        #endregion

        #region Private Fields
        /// <summary>
        /// Invited User_Entry_Panel objects, at most MAX_PLAYERS; recreated empty on each enable.
        /// </summary>
        private ArrayList _invitedUsers;
        /// <summary>
        /// True from StartNotification until DisableNotification or ResetTooltips clears it.
        /// </summary>
        private bool _animationActive;
        #endregion

        #region Private Constants
        /// <summary>
        /// Invite cap: with 3 already invited, a fourth add is refused.
        /// </summary>
        private const int MAX_PLAYERS = 3;
        /// <summary>
        /// Lobby user counts at or below this (0 or 1) count as too few players.
        /// </summary>
        private const int MIN_PLAYERS = 1;
        #endregion

        #region On Enable & Disable
        /// <summary>
        /// Subscribe to comm events
        /// </summary>
        private void OnEnable() {
            // A fresh list per enable, so entries from a previous session are not carried over.
            _invitedUsers = new ArrayList();
            CheckUsersCountStatus();
            Comm.Get.OnUserEnterRoomEvent += OnUserEnterRoom;
            Comm.Get.OnUserLeaveRoomEvent += OnUserLeaveRoom;
        }

        private void OnDisable() {
            Comm.Get.OnUserEnterRoomEvent -= OnUserEnterRoom;
            Comm.Get.OnUserLeaveRoomEvent -= OnUserLeaveRoom;
            Executor.ExecutionQueueEmpty.Clear();
            StopAllCoroutines();
            // StopAllCoroutines can cancel DisableNotification before it finishes, so
            // ResetTooltips hides the notification and clears _animationActive here; otherwise the
            // flag would stay set and block start-button updates on the next enable.
            ResetTooltips();
            _invitedUsers.Clear();
        }
        #endregion

        #region Comm Events Handlers
        /// <summary>
        /// On user entered the lobby, update the group start button
        /// </summary>
        /// <param name="roomid"></param>
        /// <param name="user"></param>
        private void OnUserEnterRoom(int roomid, User user) {
            CheckUsersCountStatus();
        }

        private void OnUserLeaveRoom(int roomId, int userId, string userName)
        {
            // Breaking right after Remove matters: continuing to enumerate an ArrayList after
            // modifying it would throw.
            foreach(User_Entry_Panel invitedUser in _invitedUsers)
            {
                if(Util.Text.AreUsersTheSame(invitedUser.User.GetName(), userName))
                {
                    _invitedUsers.Remove(invitedUser);
                    break;
                }
            }

            // When the leaving name is the local user per Util.Text.IsThisMe, the count isn't
            // rechecked.
            if(!Util.Text.IsThisMe(userName))
           {
                CheckUsersCountStatus();
            }
        }
        #endregion

        #region Check Users Status
        /// <summary>
        /// Check current the user count and start button active
        /// </summary>
        private void CheckUsersCountStatus() {

            // No lobby room yet: nothing is queued and the start button keeps its current state.
            if(Comm.Get.LobbyRoom == null)
                return;

            // The lobby user count is boxed and passed as StartButtonActive's object argument.
            Executor.QueueExecution(StartButtonActive, Comm.Get.LobbyRoom.GetUserCount());
        }
        #endregion

        #region Start Button Status
        private void StartButtonActive(object startButtonActive) {
            // While a notification is showing, the button stays as StartNotification left it;
            // DisableNotification rechecks afterward.
            if(_animationActive)
                return;

            // The argument is the boxed lobby user count; e.g. a count of 1 gives tooFewPlayers,
            // while 3 with two invites shows the button.
            bool tooFewPlayers = (int) startButtonActive <= MIN_PLAYERS;
            bool noPlayersSelected = _invitedUsers.Count == 0;

            if(tooFewPlayers || noPlayersSelected) {
                _lobbyEmpty.SetActive(true);
                _startButton.SetActive(false);
                // Too few players takes priority over an empty selection; each message is Hebrew
                // or English by game language.
                _lobbyEmpty.GetComponentInChildren<RTLTextMeshPro>().text = tooFewPlayers
                    ? Util.IsGameHebrewLanguage() ? "חכו שיגיעו שחקנים נוספים ותוכלו להזמין אותם למשחק" : "Waiting for more players"
                    : Util.IsGameHebrewLanguage() ? "בחרו לפחות שחקן אחד \n שיצטרף למשחק שלך" : "choose players to play with";
                return;
            }

            _startButton.SetActive(true);
            _lobbyEmpty.SetActive(false);
        }
        #endregion

        #region Add User To Game
        /// <summary>
        /// Add a user to the invite list
        /// </summary>
        /// <param name="user">Users entry panel</param>
        public void AddToInviteList(User_Entry_Panel user)
        {
            // Selecting an already invited entry toggles it off and refreshes the button.
            if(_invitedUsers.Contains(user))
            {
                _invitedUsers.Remove(user);
                user.UncheckTheBox();
                Executor.QueueExecution(StartButtonActive, Comm.Get.LobbyRoom.GetUserCount());
                return;
            }

            // When the count already equals MAX_PLAYERS (3), the add is refused and a Hebrew
            // notice shown, unless a notification is already playing.
            if(_invitedUsers.Count == MAX_PLAYERS)
            {
                if(!_animationActive)
                    StartNotification("ניתן להזמין עד 3 משתתפים בכל משחק", true);
            }
            else
            {
                Executor.QueueExecution(StartButtonActive, Comm.Get.LobbyRoom.GetUserCount());
                _invitedUsers.Add(user);
                user.CheckTheBox();
            }
        }

        /// <summary>
        /// Remove all users from the invite list.
        /// </summary>
        private void RemoveAllUsersFromInviteList() {
            foreach(User_Entry_Panel user in _invitedUsers) {
                user.UncheckTheBox();
            }

            _invitedUsers.Clear();
        }

        /// <summary>
        /// Remove user from invite list.
        /// </summary>
        /// <param name="userToRemove">User to remove.</param>
        public void RemoveUserFromInviteList(User_Entry_Panel userToRemove) {

            // Guards calls made before the first OnEnable created the list.
            if(_invitedUsers != null) {
                // Iterates a clone so Remove on the real list doesn't break enumeration; the break
                // stops after the first match.
                foreach(User_Entry_Panel userEntry in _invitedUsers.Clone() as ArrayList) {
                    if(userToRemove == userEntry) {
                        _invitedUsers.Remove(userToRemove);
                        userEntry.UncheckTheBox();
                        break;
                    }
                }
            }
        }
        #endregion

        #region Start Private Game
        /// <summary>
        /// Send game request and start a new game, London
        /// </summary>
        public void SendGameRequestLondon() {
            Hashtable vars = new Hashtable();
            vars.Add("g", "l");
            SendInvitationRequestsAndStartGame(vars);
        }

        /// <summary>
        /// Send game request and start a new game, New York
        /// </summary>
        public void SendGameRequestNewYork() {
            Hashtable vars = new Hashtable();
            vars.Add("g", "y");
            SendInvitationRequestsAndStartGame(vars);
        }

        /// <summary>
        /// Send game request
        /// </summary>
        private void SendInvitationRequestsAndStartGame(Hashtable vars) {
            // An empty list shows a prompt and returns; this also guarantees the name string below
            // is nonempty before its trailing comma is cut.
            if(_invitedUsers.Count == 0) {
                UI_Manager.Instance.GetPrompt<Prompt_Accept>(n => {
                    n.Setup("בחרו לפחות שחקן אחד \n שיצטרף למשחק שלך", null, null, null, true, false);
                });
                return;
            }

            string buildMultipleUsersForSFS = string.Empty;
            foreach(User_Entry_Panel userEntry in _invitedUsers) {
                // Text used to build comma separated list that will be sent to server
                buildMultipleUsersForSFS += userEntry.User.GetName() + ",";
            }

            // Drops the trailing comma: names "a" and "b" build "a,b," and become "a,b".
            buildMultipleUsersForSFS = buildMultipleUsersForSFS.Substring(0, buildMultipleUsersForSFS.Length - 1);
            vars["name"] = buildMultipleUsersForSFS;

            // Sends the "g" selector and the "name" list as the multi_sendRequest extension call.
            Comm.Get.SendExtension("multi_sendRequest", vars, "ExtManager", "json");


            // Hebrew message in plural for several invitees, singular for one.
            string message = _invitedUsers.Count > 1
                ? "נשלחו בקשות לשחקנים. \n ממתין לאישור שלהם"
                : "נשלחה בקשה לשחקן. \n ממתין לאישור שלו";

            if(!_animationActive)
                StartNotification(message, true);

            // Clears the selection and unticks every box after sending.
            RemoveAllUsersFromInviteList();
        }
        #endregion

        #region Notification & Reset
        /// <summary>
        /// _animationActive is set first so queued StartButtonActive calls can't re-show a button
        /// hidden by disable during the animation.
        /// </summary>
        private void StartNotification(string message, bool disable) {
            _animationActive = true;

            if(disable)
                _startButton.SetActive(false);

            _requestNotification.text = message;
            _requestNotification.transform.parent.gameObject.SetActive(true);
            // GetComponentInParent searches from the notification's parent upward, including the
            // parent itself.
            _requestNotification.transform.parent.GetComponentInParent<Animator>().SetTrigger("notification");
            StartCoroutine(DisableNotification(disable));
        }

        /// <summary>
        /// After 3.5 s hides the notification, clears _animationActive and re-runs
        /// CheckUsersCountStatus so the start button reflects the current lobby.
        /// </summary>
        IEnumerator DisableNotification(bool enable) {
            yield return new WaitForSeconds(3.5f);
            _requestNotification.transform.parent.gameObject.SetActive(false);
            _animationActive = false;

            CheckUsersCountStatus();
        }

        /// <summary>
        /// Also re-shows the start button; the count check in OnEnable corrects it on the next
        /// enable.
        /// </summary>
        private void ResetTooltips() {
            _requestNotification.transform.parent.gameObject.SetActive(false);
            _animationActive = false;
            _startButton.SetActive(true);
        }
        #endregion
    }
}
