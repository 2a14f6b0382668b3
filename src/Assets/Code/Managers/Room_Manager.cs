/*
 * Reacts to the server's joined-room event by moving the app between the lobby and the game. The
 * event handler only queues JoinedRoom on Executor, so the decision runs on the main thread. A
 * room named "l" is treated as the lobby and refreshes the competition countdown. Any other room
 * has the lobby room manager's listeners removed and, through a further queued step, records the
 * room name and may switch scene. SetSuspension lets other code make incoming joins be ignored.
 */
using System;
using SmartFoxClientAPI.Data;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using Assets.Code.Network;
using Assets.Code.UI;
using UnityEngine;

namespace Assets.Code.Managers
{
    [DisallowMultipleComponent]
    public class Room_Manager : MonoBehaviour
    {
        public Room ReturnRoom { get; set; }
        /// <summary>
        /// Set in JoinedRoom and read later by MoveToIntro, which runs in a later Executor step.
        /// </summary>
        private string sceneName;
        private bool _isSuspended;

        private void OnEnable()
        {
            Comm.Get.OnJoinedRoomEvent += OnJoinedRoom;
        }

        private void OnDisable()
        {
            Comm.Get.OnJoinedRoomEvent -= OnJoinedRoom;
        }

        private void OnJoinedRoom(Room roomJoined)
        {
            Executor.QueueExecution(JoinedRoom, roomJoined);
        }

        private void OnJoinedRoomBackDoor()
        {
        }

        private void JoinedRoom(object roomObject)
        {
            // While suspended, joins are dropped rather than deferred.
            if (_isSuspended)
            {
                return;
            }
            // The as cast gives null for anything that is not a Room, and that input is dropped.
            Room room = roomObject as Room;

            if (room == null)
            {
                return;
            }
            sceneName = room.GetName();
            if (!sceneName.Equals("l"))
            {
                if (Object_Mapper.FindObjectOfType<Lobby_Room_Manager>() != null)
                {
                    // Both calls use the parameterless queue, so the listener removal runs one
                    // Update before MoveToIntro.
                    Executor.QueueExecution(Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().RemoveListerens);
                }
                Executor.QueueExecution(MoveToIntro);
            }
            // Back in the lobby, the competition countdown finds the new lobby's texts.
            else Object_Mapper.FindObjectOfType<Game_Manager>().OnJoinRoom();
        }

        private void MoveToIntro()
        {
            if (!General.IS_DENY_JOIN)
            {
                Object_Mapper.FindObjectOfType<Scene_Traversal>().LastScene = sceneName;
                // Rooms whose name contains "appt" go to "Trivia_Intro"; any other name keeps
                // the current scene.
                if (sceneName.Contains("appt"))
                {
                    Object_Mapper.FindObjectOfType<Scene_Traversal>().GoTo("Trivia_Intro");
                }
            }
            // This runs even when joining is denied, so the pending request timeout is stopped
            // either way.
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
        }

        public void SetSuspension(bool suspended)
        {
            _isSuspended = suspended;
        }
    }
}
