/*
 * Starts the client from its first scene against a separate server process, with a copy of
 * StreamingAssets whose servers files point at that server's port. The tests follow boot, splash
 * and login; the retry prompt when nothing listens on the port; and the update prompt when the
 * settings force a newer version. Each client gets its own empty data folder.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class Start_Job_Tests
    {
        private static Player_Session Start(string assets)
        {
            Game_Run.New_Client();
            var player = new Player_Session(new StringWriter());
            player.Start(new[] { "--data", Directory.CreateTempSubdirectory().FullName, "--assets", assets });
            return player;
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port. Stopping the listener leaves that port free
            // and unused, so the client finds no server there.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// From Startpoint: boot, then the splash, which connects to the server that the servers
        /// file names and goes on to the login scene; its bar fills while the login scene loads.
        /// </summary>
        [Fact]
        public void The_start_connects_to_the_server_and_goes_on_to_the_login_scene()
        {
            using var server = Server_Process.Start();
            var player = Start(Server_Process.Assets(server.Port));

            Assert.Contains("scene: boot", Player_Session.Show());
            player.Execute("wait 0.5");
            Assert.Contains("scene: splash", Player_Session.Show());
            var barFilled = false;
            // Stepping frame by frame, for at most 60 frames, lets the loading bar be sampled
            // while the login scene loads.
            for (int frame = 0; frame < 60 && !Player_Session.Show().Contains("scene: login"); frame++)
            {
                Engine_Loop.Frame();
                // The pattern matches a fill from 0.1 up to below 1, so it catches a bar that is
                // partly filled, not one that is empty or already full.
                barFilled |= Regex.IsMatch(Player_Session.Show(), @"Loading_Bar  \[Image fill=0\.[1-9]");
            }

            var login = Player_Session.Show();
            Assert.True(barFilled);
            Assert.Contains("scene: login", login);
            Assert.Contains("prompts: none", login);
            Assert.Contains("user 1 connected", server.Output);
        }

        [Fact]
        public void With_no_server_the_retry_prompt_shows_and_its_retry_connects_once_the_server_is_up()
        {
            var port = FreePort();
            var player = Start(Server_Process.Assets(port));
            player.Execute("wait 2");
            var splash = Player_Session.Show();
            Assert.Contains("scene: splash", splash);
            Assert.Contains("ישנה בעיה בשרת, נסו שנית מאוחר יותר", splash);

            // The server starts on the same port only after the retry prompt shows, so the Accept
            // click is what connects.
            using var server = Server_Process.Start(port);
            player.Execute("click Canvas/Prompt_Accept(Clone)/Accept");
            player.Execute("wait 3");
            var login = Player_Session.Show();
            Assert.Contains("scene: login", login);
            Assert.Contains("prompts: none", login);
        }

        [Fact]
        public void Settings_that_force_a_newer_version_open_the_update_prompt_and_nothing_connects()
        {
            using var server = Server_Process.Start();
            // Only the two WIN settings change: a forced update, to a version above the shipped
            // 1.0.
            var player = Start(Server_Process.Assets(server.Port, settings => settings
                .Replace("<forceupdateWIN>false", "<forceupdateWIN>true")
                .Replace("<forceversionWIN>1.0", "<forceversionWIN>1.5")));
            player.Execute("wait 3");

            var splash = Player_Session.Show();
            Assert.Contains("scene: splash", splash);
            Assert.Contains("prompts: Prompt_Update_Version", splash);
            // Not even a "connected" line appears, so the update check stops the client before any
            // connection.
            Assert.DoesNotContain("connected", server.Output);
        }
    }
}
