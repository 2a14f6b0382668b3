using System.IO;
using Player;
using Xunit;

namespace Game.Tests
{
    public class Start_Job_Tests
    {
        /// <summary>
        /// From Startpoint: the boot scene switches to the splash, whose bar fills while the next
        /// scene loads; the managers outlive both loads.
        /// </summary>
        [Fact]
        public void Boot_switches_to_the_splash_and_its_bar_fills_while_the_next_scene_loads()
        {
            var output = new StringWriter();
            var player = new Player_Session(output);
            player.Start(new[] { "--data", Directory.CreateTempSubdirectory().FullName });

            Assert.Contains("scene: boot", Player_Session.Show());
            player.Execute("wait 1");
            var splash = Player_Session.Show();
            Assert.Contains("scene: splash", splash);
            Assert.Contains("Loading_Bar  [Image fill=0.00]", splash);

            player.Execute("call Scene_Traversal.SwitchToLogin");
            player.Execute("wait 0.2");
            var filling = Player_Session.Show();
            Assert.Contains("scene: splash", filling);
            Assert.DoesNotContain("fill=0.00", filling);

            player.Execute("wait 1");
            var login = Player_Session.Show();
            Assert.Contains("scene: login", login);
            Assert.Contains("Managers  [Executor, Scene_Traversal, Sound_Manager, UI_Manager]", login);
            Assert.Equal("", output.ToString());
        }
    }
}
