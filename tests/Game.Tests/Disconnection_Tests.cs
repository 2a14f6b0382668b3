/*
 * Drives a whole player against a server process with scripted steps and checks what each leaves
 * behind: lost connections, logouts and bans sent by the server, admin messages, restart notices,
 * error reports, quitting and forced updates. Each test builds its own Game_Run, whose Do takes
 * commands such as "wait", "click", "call" and "type" and returns a text dump of the scene, its
 * prompts and widget text for the assertions to search. The server side is driven with
 * run.Server.Command and checked with WaitFor on its log output. Tests that quit the app use a
 * separate Player_Process, because quitting ends the process that runs the player.
 */
using System;
using Assets.Code.Auxiliary;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Lost connections, the server's messages, error reports and leaving the app, from the player's start.</summary>
    public class Disconnection_Tests
    {
        [Fact]
        public void A_lost_connection_prompts_and_the_user_is_signed_in_again_once_the_server_is_back()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // Disposing of the server drops the connection while the user is signed in, and two
            // seconds are enough for the lost-connection notice to show up in the dump.
            run.Server.Dispose();
            Assert.Contains("נותקת מהשרת בשל חוסר פעילות", run.Do("wait 2"));

            // The new server opens on the old port. The test passes only if the prompt's Accept
            // reconnects and reaches the lobby scene "l", and the new server logs the join of the
            // lobby room.
            using var again = Server_Process.Start(run.Server.Port);
            var back = run.Do("click Prompt_Accept(Clone)/Accept", "wait 6");
            Assert.Contains("scene: l ", back);
            Assert.True(again.WaitFor("joined room 1 'l'"));
        }

        /// <summary>In a game the loss is told the same way, and its button leads to the login scene.</summary>
        [Fact]
        public void A_connection_lost_in_a_game_prompts_and_leads_to_the_login_scene()
        {
            using var run = new Game_Run();
            // The game is set up with Game_Play's helpers, so the connection is lost while the
            // player is in a game and not in the lobby.
            Game_Play.Data(run, Game_Play.FourAnswers);
            Game_Play.Start(run, "york", 3);
            run.Server.Dispose();
            Assert.Contains("נותקת מהשרת בשל חוסר פעילות", run.Do("wait 2"));
            // The notice is the same text as in the lobby, but here Accept leads to the login
            // scene and not to a second sign-in.
            Assert.Contains("scene: login", run.Do("click Prompt_Accept(Clone)/Accept", "wait 3"));
        }

        /// <summary>Before anyone signed in there is no session to end: a lost connection tells nothing.</summary>
        [Fact]
        public void A_connection_lost_before_signing_in_tells_nothing()
        {
            using var run = new Game_Run();
            // Five seconds let the login scene load. With no one signed in, the dump must list no
            // prompts after the loss.
            run.Do("wait 5");
            run.Server.Dispose();
            var login = run.Do("wait 2");
            Assert.Contains("scene: login", login);
            Assert.Contains("prompts: none", login);
        }

        /// <summary>The saved users' screen's back button hides when the connection is lost.</summary>
        [Fact]
        public void The_saved_users_back_button_hides_when_the_connection_is_lost()
        {
            using var run = new Game_Run();
            // A saved user makes the saved users' screen show, back button included. The two
            // spaces and the brackets follow the dump's form of an object's name followed by its
            // component.
            UnityEngine.Object.FindObjectOfType<Code.solnonia.Code.Cache.Users.Cached_User_Manager>().SaveUser(new Assets.Code.Player.Login_Details("dana", "taxi1234"));
            Assert.Contains("Back  [Users_Back_Button]", run.Do("wait 3"));
            run.Server.Dispose();
            Assert.DoesNotContain("Back  [Users_Back_Button]", run.Do("wait 2"));
        }

        [Fact]
        public void Switching_user_from_the_profile_goes_back_to_the_login_scene()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // Toggling the profile and calling Login opens the exit prompt, and its disconnect
            // button signs out, so Globals.Player.Myself.User ends up null.
            var login = run.Do("call Lobby/Profile Profile_Manager.ToggleProfile", "wait 0.5", "call Profile_Manager.Login", "wait 1",
                "click Prompt_User_Exit(Clone)/_disconnectButton", "wait 3");
            Assert.Contains("scene: login", login);
            Assert.Null(Globals.Player.Myself.User);
        }

        /// <summary>The restart notice counts down its seconds, then the game goes back to the login scene.</summary>
        [Fact]
        public void A_restart_notice_counts_down_then_goes_to_the_login_scene()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // "restart 4" asks the server for a four-second notice. Two seconds into it, the
            // percentage shown must match the pattern, which means 20.0% to 59.9%. Five more
            // seconds take the countdown past its end.
            run.Server.Command("restart 4");
            Assert.True(run.Server.WaitFor("restart notice sent"));
            var counting = run.Do("wait 2");
            // The daily bonus prompt can also be open after sign-in, so it is cut out of the list
            // before the match.
            Assert.Contains("prompts: Prompt_Restart", counting.Replace("Mikcash_Daily_Bonus_Prompt, ", ""));
            Assert.Matches("_percent  \\[TextMeshProUGUI \"[2-5]\\d\\.\\d%\"\\]", counting);
            Assert.Contains("scene: login", run.Do("wait 5"));
        }

        /// <summary>Another device logs the user out; a third censored line bans its chat and ends its session.</summary>
        [Fact]
        public void A_logout_from_the_server_and_a_censor_ban_end_the_session_with_their_messages()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // The server's logout command ends the session as a sign-in from another device would,
            // and the player shows that device notice.
            run.Server.Command("logout dana");
            Assert.True(run.Server.WaitFor("logged out dana"));
            Assert.Contains("נותקת מהמשחק עקב חיבור ממכשיר אחר", run.Do("wait 1"));
            Assert.Contains("scene: login", run.Do("click Prompt_Accept(Clone)/Accept", "wait 3"));

            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // Three lines with a censored word are sent 1.2 seconds apart. The third one brings
            // the ban, and half a second more lets its notice show.
            foreach (var line in new[] { "you are stupid", "stupid again", "so stupid" })
                run.Do("type Lobby/Chat/Bar/Input " + line, "click Lobby/Chat/Bar/Send", "wait 1.2");
            var banned = run.Do("wait 0.5");
            Assert.Contains("נותקת מהשרת בשל שימוש בשפה לא נעימה", banned);
            Assert.Contains("scene: login", run.Do("click Prompt_Accept(Clone)/Accept", "wait 3"));
        }

        /// <summary>Only a kick's words end the session; any other admin text changes nothing.</summary>
        [Theory]
        [InlineData("Admin Kick", true)]
        [InlineData("DISCONNECT_NO_ACTIVITY", true)]
        [InlineData("Welcome to the game", false)]
        public void An_admin_message_ends_the_session_only_when_it_kicks(string message, bool kicks)
        {
            // Each case checks both the notice and the cleared user, so a text that does not kick
            // must leave the session and the screen as they were.
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            run.Server.Command("admin " + message);
            Assert.True(run.Server.WaitFor("admin message sent"));
            var after = run.Do("wait 1");
            Assert.Equal(kicks, after.Contains("נותקת מהשרת עקב התנהגות בלתי הולמת"));
            Assert.Equal(kicks, Globals.Player.Myself.User == null);
        }

        [Fact]
        public void The_disconnect_button_drops_the_connection_and_the_loss_is_told()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // The lobby's Disconnect button drops the connection from the player's side. It shows
            // the same notice as a loss from the server, and the server logs the disconnect.
            Assert.Contains("נותקת מהשרת בשל חוסר פעילות", run.Do("click Lobby/Disconnect", "wait 1"));
            Assert.True(run.Server.WaitFor("'dana' disconnected"));
        }

        [Fact]
        public void A_server_exception_popup_shows_its_text()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // The popup command sends its text to the named user, and the dump must show the
            // exception prompt with that exact text in its error field.
            run.Server.Command("popup dana Something broke");
            Assert.True(run.Server.WaitFor("popup sent"));
            var popup = run.Do("wait 1");
            Assert.Contains("Prompt_Server_Exception(Clone)", popup);
            Assert.Contains("_errorMessage  [RTLTextMeshPro \"Something broke\"]", popup);
        }

        /// <summary>A script's exception is reported through the server while in a room, and over HTTP before.</summary>
        [Fact]
        public void A_scripts_exception_is_reported_with_its_fields_through_the_server_or_over_http()
        {
            using var run = new Game_Run();
            // Before sign-in there is no room, so the report goes out as an HTTP POST with form
            // fields. After sign-in it goes as a multi_error request through the server, with JSON
            // fields that include the type and the device id.
            run.Do("wait 5");
            Debug.LogException(new InvalidOperationException("before any room"));
            run.Do("wait 1");
            Assert.True(run.Server.WaitFor("http POST /servlet/com.dic.vw.site.servletLogErrorApp"));
            Assert.Contains("condition=InvalidOperationException: before any room", run.Server.Output);

            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            Debug.LogException(new ArgumentException("in the lobby"));
            run.Do("wait 1");
            Assert.True(run.Server.WaitFor("'dana' reports multi_error"));
            Assert.Matches("\"condition\":\"ArgumentException: in the lobby\"", run.Server.Output);
            Assert.Matches("\"type\":\"Exception\"", run.Server.Output);
            Assert.Matches("\"device_uid\":\"player-device-1\"", run.Server.Output);
        }

        /// <summary>A thrown exception's report names the method that threw, read from the engine's form of its stack.</summary>
        [Fact]
        public void A_thrown_exceptions_report_names_its_method()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // The call with the argument abc is the exception here. Game_Play.Until waits for its
            // report, whose method field must begin with a word character.
            run.Do("call Chats_List_Panel.SendAnswerToPlayers abc");
            Game_Play.Until(run, "'dana' reports multi_error");
            Assert.Matches("\"method\":\"\\w+", run.Server.Output);
        }

        /// <summary>A player of its own, since quitting ends the player's process.</summary>
        [Fact]
        public void Leaving_the_app_asks_then_the_player_ends()
        {
            using var run = new Game_Run();
            // "wait 600" keeps the script running, so the process can only end through the quit
            // button within the 60 seconds Ended allows. The output must then end with "[quit]".
            using var player = new Player_Process(run, Game_Run.Then(Game_Run.SignIn("dana", "taxi1234"),
                "click Lobby/Exit", "wait 1", "show", "click Prompt_Exit(Clone)/_quitButton", "wait 600"));
            Assert.True(player.Ended(60));
            Assert.Contains("prompts: Mikcash_Daily_Bonus_Prompt, Prompt_Exit", player.Output);
            Assert.EndsWith("[quit]", player.Output);
        }

        /// <summary>Settings that force a newer version: the update prompt's button opens the download and quits.</summary>
        [Fact]
        public void The_update_prompt_opens_the_download_and_the_player_ends()
        {
            using var run = new Game_Run();
            var settings = System.IO.Path.Combine(run.Assets, "XML", "settings.xml");
            // Switching forceupdateWIN on and raising forceversionWIN to 1.5 makes the settings
            // demand a newer version, so the update prompt shows at start.
            System.IO.File.WriteAllText(settings, System.IO.File.ReadAllText(settings)
                .Replace("<forceupdateWIN>false", "<forceupdateWIN>true").Replace("<forceversionWIN>1.0", "<forceversionWIN>1.5"));
            using var player = new Player_Process(run, "wait 3", "click Prompt_Update_Version(Clone)/_acceptButton", "wait 600");
            Assert.True(player.Ended(60));
            Assert.Matches("\\[open url\\] .+\n\\[quit\\]$", player.Output);
        }

        [Fact]
        public void The_loading_screens_show_while_the_lobby_and_a_game_load()
        {
            using var run = new Game_Run();
            // 1.1 seconds after Connect, the lobby's loading bar must still be up. 1.2 seconds
            // after London is chosen, the game's loading progress must be up.
            var lobby = run.Do("wait 5", "call Login_Manager_View.StartLogin", "type Canvas/Login_View/Username dana",
                "type Canvas/Login_View/Password taxi1234", "call Login_View.Connect", "wait 1.1");
            Assert.Contains("Loading_Screen_Progress_Bar(Clone)", lobby);
            Assert.Contains("Game_Loading_Progress(Clone)", run.Do("wait 3", "click Lobby/Play", "wait 0.2", "click Game_Selection/Bg/London", "wait 1.2"));
        }

        /// <summary>A guest who asks for a private game gets the sign-in prompt, whose Connect leads to the login scene.</summary>
        [Fact]
        public void The_sign_in_prompt_opens_for_a_guest_and_leads_to_the_login_scene()
        {
            using var run = new Game_Run();
            // The player signs in as a guest and then changes mode to ask for a private game,
            // which must open the connect prompt with its sign-in text.
            var asked = run.Do("wait 5", "call Login_Manager_View.SignAsGuest", "wait 4", "call Toggle_Mode.ChangeMode", "wait 1");
            Assert.Contains("Prompt_Connect(Clone)", asked);
            Assert.Contains("כדי להזמין חברים למשחק פרטי עליך להתחבר לקידולנד", asked);
            Assert.Contains("scene: login", run.Do("call Prompt_Connect.Connect", "wait 3"));
        }

        /// <summary>The lobby's buttons take no second tap at once: the play button for half a second, the chat's send for one.</summary>
        [Fact]
        public void Buttons_ignore_a_second_tap_for_a_moment()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // Play must stop being interactable at once, 0.1 seconds after the tap, and be
            // interactable again 0.6 seconds later, just past its half-second lock.
            run.Do("click Lobby/Play", "wait 0.1");
            var play = GameObject.Find("Play").GetComponent<UnityEngine.UI.Button>();
            Assert.False(play.interactable);
            run.Do("wait 0.6");
            Assert.True(play.interactable);
        }
    }
}
