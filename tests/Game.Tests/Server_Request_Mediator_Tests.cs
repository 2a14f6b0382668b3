/*
 * Drives Server_Request_Mediator's timeouts by stepping Engine_Loop through simulated seconds.
 * Request counts each send in _sent; xUnit makes a new class instance for each test, so every
 * count starts at zero.
 */
using System.IO;
using Assets.Code.Auxiliary;
using Assets.Code.UI.Prompts;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class Server_Request_Mediator_Tests
    {
        private int _sent;

        private Server_Request_Mediator Mediator()
        {
            new Player_Session(new StringWriter()).Start(new[] { "--data", Directory.CreateTempSubdirectory().FullName });
            Engine_Loop.Run(1);
            return new GameObject("Mediator").AddComponent<Server_Request_Mediator>();
        }

        private void Request(params object[] args) => _sent++;

        [Fact]
        public void A_retried_request_is_sent_again_after_each_timeout_then_opens_the_retry_prompt()
        {
            var mediator = Mediator();
            mediator.InvokeMethodRetry(Request, true);
            Assert.Equal(1, _sent);
            // One timeout of about ten seconds passes, so the request is sent a second time.
            Engine_Loop.Run(10.1f);
            Assert.Equal(2, _sent);
            Engine_Loop.Run(20);
            Assert.Equal(3, _sent);
            // By thirty seconds there have been three sends, and the retry prompt appears.
            Assert.NotNull(Object.FindObjectOfType<Prompt_Accept>());
        }

        [Fact]
        public void An_answered_request_is_not_sent_again()
        {
            var mediator = Mediator();
            mediator.InvokeMethodRetryKardinal(Request);
            Engine_Loop.Run(5);
            // Stopping after five seconds, before the first timeout, cancels every later send.
            mediator.StopTimeout();
            Engine_Loop.Run(30);
            Assert.Equal(1, _sent);
        }

        [Fact]
        public void A_kardinal_request_keeps_being_sent_and_a_single_one_is_sent_once()
        {
            var mediator = Mediator();
            mediator.InvokeMethodRetryKardinal(Request);
            Engine_Loop.Run(50.5f);
            // 50.5 seconds gives 6 sends: the first, then one at each of 10, 20, 30, 40 and 50
            // seconds.
            Assert.Equal(6, _sent);

            _sent = 0;
            // Prompts left over from the kardinal run are counted first, so only new ones would
            // change the total.
            var prompts = Object.FindObjectsOfType<Prompt_Accept>().Length;
            mediator.InvokeMethod(Request);
            Engine_Loop.Run(30);
            Assert.Equal(1, _sent);
            Assert.Equal(prompts, Object.FindObjectsOfType<Prompt_Accept>().Length);
        }
    }
}
