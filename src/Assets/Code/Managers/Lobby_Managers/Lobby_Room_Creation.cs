/*
 * Starts a multiplayer trivia game. EnterRoomMulti suspends the Room_Manager, remembers the
 * current room, sends a multi_join request, and waits for either a room join event or a
 * joinGameFailed reply. Both outcomes remove the join listener and lift the suspension, but only a
 * successful join moves on to the Trivia_Intro scene.
 */
namespace Assets.Code.Managers.Lobby_Managers
{
    using System;
    using System.Collections;
    using Auxiliary;
    using static Auxiliary.Globals;
    using JetBrains.Annotations;
    using Network;
    using SmartFoxClientAPI.Data;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using static Auxiliary.Globals.Player;

    public class Lobby_Room_Creation : MonoBehaviour, IResponse_Handler
    {
        public System.Collections.Generic.Dictionary<string, System.Action<object>> ResponseHandlers { get; set; }

        public void InitializeHandlers()
        {
            ResponseHandlers = new System.Collections.Generic.Dictionary<string, System.Action<object>>
            {
                { "joinGameFailed", JoinGameFailed },
            };
        }

        public void SubscribeToResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this);
        }
        
        private void OnEnable()
        {
            InitializeHandlers();
            SubscribeToResponses();
        }
        
        private void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        private void JoinGameFailed(object obj)
        {
            Comm.Get.OnJoinedRoomEvent -= OnReadyForMulti;
            // Lifts the suspension through Executor's queue rather than directly inside the
            // response handler.
            Executor.QueueExecution(() => Object_Mapper.FindObjectOfType<Room_Manager>().SetSuspension(false));
        }

        #region Multiplayer
        
        private void EnterRoomMulti()
        {
            // The request carries the player's database id as nameExtended.
            Hashtable hash = new Hashtable
            {
                ["name"]         = "apptrivia",
                ["type"]         = "york",
                ["nameExtended"] = Myself._databaseId
            };

            Room_Manager rm = Object_Mapper.FindObjectOfType<Room_Manager>();
            rm.SetSuspension(true);
            // Stores the room being left as ReturnRoom before the request goes out.
            rm.ReturnRoom = Comm.Get.CurrentRoom;
            
            Comm.Get.SendExtension("multi_join", hash, "ExtManager", "json");
            // Subscribed after the send. JoinGameFailed and OnReadyForMulti are the two paths that
            // detach it again.
            Comm.Get.OnJoinedRoomEvent += OnReadyForMulti;
        }

        private void OnReadyForMulti([NotNull] Room roomJoined) // must subscribe as initial event may arrive from different source
        {
            // Detaches first, so later room joins do not trigger the scene change a second time.
            Comm.Get.OnJoinedRoomEvent -= OnReadyForMulti;
            Executor.QueueExecution(ProceedToRoom);
        }

        private void ProceedToRoom()
        {
            // The suspension is lifted before the scene change to Trivia_Intro is started.
            Object_Mapper.FindObjectOfType<Room_Manager>().SetSuspension(false);
            Object_Mapper.FindObjectOfType<Scene_Traversal>().GoTo("Trivia_Intro", true, true, true, null);
        }
        #endregion

    }
}
