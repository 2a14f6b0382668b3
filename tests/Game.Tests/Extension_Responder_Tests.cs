/*
 * Checks how Extension_Responder delivers extension responses to subscribed handlers, each matched
 * by the "_cmd" field of the response. A started Player_Session provides the Game_Manager that
 * handles "turn" and "startIntro", and a test handler also registers "turn". Responses pass
 * through Comm.Get.OnExtensionResponseEvent and reach the handlers only on later frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Code.Managers;
using Assets.Code.Network;
using LitJson;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class Extension_Responder_Tests
    {
        private class Turn_Handler : IResponse_Handler
        {
            public readonly List<object> Seen = new List<object>();
            public Dictionary<string, Action<object>> ResponseHandlers { get; set; }
            public void InitializeHandlers() => ResponseHandlers = new Dictionary<string, Action<object>> { { "turn", Seen.Add } };
            public void SubscribeToResponses() => Extension_Responder.Instance.Subscribe(this);
            public void UnsubscribeFromResponses() => Extension_Responder.Instance.Unsubscribe(this);
        }

        private static JsonData Response(string json) => JsonMapper.ToObject(new JsonReader(json));

        /// <summary>
        /// A response goes, by its "_cmd", to every subscribed handler that registered that
        /// command (here the boot's Game_Manager and a second handler), once each, on a later frame.
        /// </summary>
        [Fact]
        public void A_response_reaches_every_handler_of_its_command_and_no_other()
        {
            // A temporary data directory gives the session a fresh place to start, and one frame
            // lets the boot create Game_Manager.
            new Player_Session(new StringWriter()).Start(new[] { "--data", Directory.CreateTempSubdirectory().FullName });
            Engine_Loop.Frame();
            var gameManager = UnityEngine.Object.FindObjectOfType<Game_Manager>();
            var handler = new Turn_Handler();
            handler.InitializeHandlers();
            handler.SubscribeToResponses();
            // The second subscription must not cause a second delivery, because the test expects
            // "turn" to arrive only once.
            handler.SubscribeToResponses();

            var turn = Response("{\"_cmd\":\"turn\",\"q\":\"1\"}");
            Comm.Get.OnExtensionResponseEvent(turn);
            Comm.Get.OnExtensionResponseEvent(Response("{\"_cmd\":\"other\"}"));
            // Nothing has arrived yet because delivery waits for the engine loop. The "other"
            // command has no handler, so it is dropped.
            Assert.Empty(handler.Seen);
            Engine_Loop.Run(0.5f);

            Assert.Equal(new object[] { turn }, handler.Seen);
            Assert.Same(turn, gameManager.RoundObject);
            Assert.False(gameManager.IntroStarted);

            handler.UnsubscribeFromResponses();
            Comm.Get.OnExtensionResponseEvent(Response("{\"_cmd\":\"startIntro\"}"));
            Comm.Get.OnExtensionResponseEvent(Response("{\"_cmd\":\"turn\"}"));
            Engine_Loop.Run(0.5f);
            // Once unsubscribed, the test handler misses the second "turn", while Game_Manager
            // still takes "startIntro".
            Assert.True(gameManager.IntroStarted);
            Assert.Single(handler.Seen);
        }
    }
}
