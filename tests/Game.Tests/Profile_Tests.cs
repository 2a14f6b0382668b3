using System.Linq;
using Assets.Code.Auxiliary;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The lobby's profile, daily bonus, rating and keep-alive, from the player's start.</summary>
    public class Profile_Tests
    {
        /// <summary>noam cycles its colour and skin, which closing the profile saves; mutes; blocks invitations; logs off.</summary>
        [Fact]
        public void The_profile_saves_the_colour_and_skin_and_mutes_blocks_and_logs_off()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("noam", "abcd1234"));
            var profile = run.Do("call Lobby/Profile Profile_Manager.ToggleProfile", "wait 0.5", "call Profile_Manager.ChangeMyColor",
                "call Profile_Manager.ChangeMyColor", "call Profile_Manager.ChangeSkin", "call Profile_Manager.MuteSound", "call Profile_Manager.MuteInvites");
            Assert.Contains("_starsStart  [TextMeshProUGUI \"400\"]", profile);
            Assert.Contains("_message  [RTLTextMeshPro \"הזמנות פרטיות למשחק נחסמו\"]", profile);
            Assert.True(Globals.General.MUTE);

            run.Do("call Profile_Manager.ToggleProfile", "wait 1");
            Assert.True(run.Server.WaitFor("'noam' wears 102,17090"));
            Assert.Contains("'noam' blocks invitations", run.Server.Output);
            Assert.Equal(102, Globals.Player.Myself._colorCode);
            Assert.Equal(17090, Globals.Player.Myself._equipped);

            run.Do("call Lobby/Profile Profile_Manager.ToggleProfile", "wait 0.5", "call Profile_Manager.DisconnectUser", "wait 1",
                "click Prompt_User_Exit(Clone)/_disconnectButton", "wait 3");
            Assert.True(run.Server.WaitFor("'guest1' joined room 1 'l'"));
            Assert.True(Globals.Player.Myself._guest);
        }

        /// <summary>maya's colour is not one of the app's: closing the profile unchanged keeps it, and the colours come back to it after the app's last.</summary>
        [Fact]
        public void A_colour_of_ones_own_stays_unless_changed_and_comes_after_the_apps_last()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("maya", "maya1234"));
            run.Do("call Lobby/Profile Profile_Manager.ToggleProfile", "wait 0.5", "call Profile_Manager.ToggleProfile", "wait 0.5",
                "call Lobby/Profile Profile_Manager.ToggleProfile", "wait 0.5");
            run.Do(Enumerable.Repeat("call Profile_Manager.ChangeMyColor", 12).Append("call Profile_Manager.ToggleProfile").ToArray());
            Assert.True(run.Server.WaitFor("'maya' wears 150"));
            Assert.DoesNotContain("'maya' wears 99", run.Server.Output);
            Assert.Equal("", run.Output.ToString());
        }

        /// <summary>dana's data grants a daily bonus: its prompt shows at the day's first sign-in only.</summary>
        [Fact]
        public void The_daily_bonus_shows_at_the_days_first_sign_in_only()
        {
            using var run = new Game_Run();
            Assert.Contains("prompts: Mikcash_Daily_Bonus_Prompt", run.Do(Game_Run.Then(Game_Run.SignIn("dana", "taxi1234"), "wait 1.5")));
            run.Restart();
            Assert.DoesNotContain("Mikcash_Daily_Bonus_Prompt", run.Do(Game_Run.Then(Game_Run.SignIn("dana", "taxi1234"), "wait 1.5")));
        }

        /// <summary>After a game the lobby asks for a rating, then for words; words too short are not sent.</summary>
        [Fact]
        public void After_a_game_the_rating_and_the_feedback_are_sent()
        {
            using var run = new Game_Run();
            Globals.ShowGameFeedback = true;
            var rating = run.Do(Game_Run.Then(Game_Run.SignIn("noam", "abcd1234"), "wait 2.5", "click Prompt_Game_Feedback(Clone)/Window/Star_4"));
            Assert.Contains("Rating  [RTLTextMeshPro \"אהבתי\"]", rating);

            run.Do("click Prompt_Game_Feedback(Clone)/Window/Send", "wait 1", "type Prompt_Feedback(Clone)/Window/Panel/Input ok",
                "click Prompt_Feedback(Clone)/Window/Panel/Send", "wait 1");
            Assert.Contains("'noam' rates the game 4 stars", run.Server.Output);
            Assert.DoesNotContain("writes", run.Server.Output);

            var thanks = run.Do("type Prompt_Feedback(Clone)/Window/Panel/Input a fine game", "click Prompt_Feedback(Clone)/Window/Panel/Send", "wait 1");
            Assert.Contains("'noam' writes: a fine game", run.Server.Output);
            Assert.Contains("      Thanks\n", thanks);
            Globals.ShowGameFeedback = false;
        }

        /// <summary>After nine idle minutes that follow a press, the keep-alive pings the server.</summary>
        [Fact]
        public void An_idle_user_who_pressed_a_key_pings_the_server()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            var moment = Engine_Loop.NetworkMomentMs;
            Engine_Loop.NetworkMomentMs = 0;
            try { run.Do("click Lobby/Play", "wait 545"); }
            finally { Engine_Loop.NetworkMomentMs = moment; }

            Assert.True(run.Server.WaitFor("'dana' pings"));
        }
    }
}
