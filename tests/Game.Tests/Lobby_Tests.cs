/*
 * Runs lobby scenarios end to end: each test opens a Game_Run, signs a player in with
 * Game_Run.SignIn, drives the client through run.Do scripts of clicks, calls, typing and waits,
 * and checks the scene dump that run.Do returns, along with Globals.Player state. Other players
 * run as Player_Process instances on the same run. run.Server.WaitFor blocks until the server's
 * output shows a line, and the tests use it to order their steps against those processes.
 * Disposing a Player_Process ends that player, which the server then logs as a disconnect.
 */
using System.Linq;
using Assets.Code.Auxiliary;
using Assets.Code.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The lobby's jobs, each from the player's start (signed in) against the server stand-in.</summary>
    public class Lobby_Tests
    {
        [Fact]
        public void The_lobby_fills_its_toolbar_and_users_and_a_second_player_comes_and_goes()
        {
            using var run = new Game_Run();
            var lobby = run.Do(Game_Run.SignIn("dana", "taxi1234"));
            Assert.Contains("_username  [RTLTextMeshPro \"dana\"]", lobby);
            Assert.Contains("_rank  [TextMeshProUGUI \"3\"]", lobby);
            Assert.Contains("_coins  [TextMeshProUGUI \"500\"]", lobby);
            Assert.Contains("_mikcash  [TextMeshProUGUI \"40\"]", lobby);
            // Position 2 matches the second place this player holds in the high-score table
            // checked further down.
            Assert.Equal(2, Globals.Player.Myself._chartPosition);

            // The script ends in "quit", so the second player signs in, stays two seconds and logs
            // out; the using block disposes the process afterwards.
            using (new Player_Process(run, Game_Run.Then(Game_Run.SignIn("yossi", "moshe99"), "wait 2", "quit")))
            {
                // Waiting for the server's join line first keeps the dump below from being taken
                // before the users list can hold the newcomer.
                Assert.True(run.Server.WaitFor("'yossi' joined room 1 'l'"));
                var both = run.Do("wait 1");
                // [\s\S]* spans line breaks, so this checks only order: the signed-in player's
                // entry comes before the second player's entry.
                Assert.Matches("_userName  \\[RTLTextMeshPro \"dana\"\\][\\s\\S]*_userName  \\[RTLTextMeshPro \"yossi\"\\]", both);
                Assert.True(run.Server.WaitFor("'yossi' logged out"));
            }
            // After the logout, one more second must be enough to remove the second player's
            // entry.
            Assert.DoesNotContain("\"yossi\"", run.Do("wait 1"));
        }

        /// <summary>Signed in from the lobby, the countdown shows again in the lobby joined after a game.</summary>
        [Fact]
        public void A_guest_sees_the_competition_count_down_and_again_after_a_game()
        {
            // The start is 2 days, 3 hours and 30 minutes ahead; the 30-minute margin keeps the
            // hours figure at 3 while the test runs, instead of slipping across a boundary.
            var start = System.DateTime.Now.AddDays(2).AddHours(3).AddMinutes(30);
            // The zone hook rewrites the server's competition line so it starts at that moment and
            // ends seven days later, in minute precision.
            using var run = new Game_Run(Server_Process.Start(zone: text => text.Replace("competition 2027-01-03T18:00 2027-01-10T18:00",
                "competition " + start.ToString("yyyy-MM-ddTHH:mm") + " " + start.AddDays(7).ToString("yyyy-MM-ddTHH:mm"))));
            // The guest sign-in is called after a 3-second wait, and 4 more seconds let the lobby
            // and its countdown appear.
            var lobby = run.Do("wait 3", "call Login_Manager_View.SignAsGuest", "wait 4");

            Assert.Contains("Days  [Text \"2\"]", lobby);
            Assert.Contains("Hours  [Text \"3\"]", lobby);

            // From the guest's lobby, the login page's setters and button sign in a registered
            // player, who then enters a game room and returns.
            run.Do("call Login_Page.set_UserName dana", "call Login_Page.set_Password taxi1234", "call Login_Page.OnLoginButtonPress", "wait 3",
                "call Lobby_Room_Manager.EnterRoomMulti york", "wait 3", "call Trivia_Intro_Logic.BackToLobby");
            // Game_Play.Until runs until the server logs the player leaving room 2, the game room,
            // and the dump it returns must show the countdown again.
            Assert.Contains("Days  [Text \"2\"]", Game_Play.Until(run, "'dana' left room 2"));
        }

        [Fact]
        public void A_game_started_from_the_game_selection_opens_the_game_scene()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // The 0.2-second wait gives the game selection panel time to open before its London
            // button is clicked.
            var game = run.Do("click Lobby/Play", "wait 0.2", "click Game_Selection/Bg/London", "wait 3");

            Assert.Contains("scene: Trivia_Intro", game);
            // Only the prefix of the room name is fixed: London rooms start 'apptl2_' here, while
            // a York room starts 'apptny2_' further down.
            Assert.True(run.Server.WaitFor("'dana' joined room 2 'apptl2_"));
        }

        /// <summary>tester has no cab and no free game: the server refuses the room.</summary>
        [Fact]
        public void A_game_that_the_server_refuses_for_coins_opens_the_coins_prompt()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("tester", "test1234"));
            // The city is passed straight to EnterRoomMulti rather than picked through the
            // selection panel.
            var refused = run.Do("call Lobby_Room_Manager.EnterRoomMulti york", "wait 2");

            // "scene: l " means the client stays in the lobby scene, which is room 1 'l' in the
            // server's join lines.
            Assert.Contains("scene: l ", refused);
            Assert.Contains("prompts: Buy_Wheel_Spin_Prompt", refused);
            // The refusal comes from the server with NOT_ENOUGH_COINS, and the client answers it
            // with the spin-buying prompt asserted above.
            Assert.Contains("multi_join refused: NOT_ENOUGH_COINS", run.Server.Output);
        }

        [Fact]
        public void A_listed_room_is_joined_from_its_entry()
        {
            using var run = new Game_Run();
            // The 600-second wait keeps the second player, and so its room, alive for the whole
            // test; using disposes it at the end.
            using var yossi = new Player_Process(run, Game_Run.Then(Game_Run.SignIn("yossi", "moshe99"), "call Lobby_Room_Manager.EnterRoomMulti london", "wait 600"));
            Assert.True(run.Server.WaitFor("'yossi' joined room 2 'apptl2_"));
            var lobby = run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // A listed room carries the name of the player who made it.
            Assert.Contains("_roomName  [RTLTextMeshPro \"yossi\"]", lobby);

            // Clicking the entry joins the same room 2 that the other player made.
            Assert.Contains("scene: Trivia_Intro", run.Do("click Rooms/List/Room_Entry_Panel(Clone)", "wait 3"));
            Assert.True(run.Server.WaitFor("'dana' joined room 2 'apptl2_"));
        }

        /// <summary>A listed room that is removed (its only rider gone) drives off the list.</summary>
        [Fact]
        public void A_listed_room_that_is_removed_leaves_the_list()
        {
            using var run = new Game_Run();
            // This process is not in a using statement, because the test disposes it midway to
            // empty the room.
            var yossi = new Player_Process(run, Game_Run.Then(Game_Run.SignIn("yossi", "moshe99"), "call Lobby_Room_Manager.EnterRoomMulti york", "wait 600"));
            Assert.True(run.Server.WaitFor("'yossi' joined room 2 'apptny2_"));
            Assert.Contains("Room_Entry_Panel(Clone)", run.Do(Game_Run.SignIn("dana", "taxi1234")));

            yossi.Dispose();
            Assert.True(run.Server.WaitFor("'yossi' disconnected"));
            // Three seconds give the list time to drop the entry once the server removes the room.
            Assert.DoesNotContain("Room_Entry_Panel(Clone)", run.Do("wait 3"));
        }

        /// <summary>tester has no mikcash for the room's price: the buy prompt, and nothing is sent.</summary>
        [Fact]
        public void Joining_a_listed_room_without_its_price_opens_the_buy_prompt()
        {
            using var run = new Game_Run();
            using var yossi = new Player_Process(run, Game_Run.Then(Game_Run.SignIn("yossi", "moshe99"), "call Lobby_Room_Manager.EnterRoomMulti london", "wait 600"));
            Assert.True(run.Server.WaitFor("'yossi' joined room 2 'apptl2_"));
            run.Do(Game_Run.SignIn("tester", "test1234"));

            Assert.Contains("prompts: Buy_Missing_Mikcash_Prompt", run.Do("click Rooms/List/Room_Entry_Panel(Clone)", "wait 1"));
            // No multi_join from this player reaches the server, so the price check and the prompt
            // come from the client alone.
            Assert.DoesNotContain("'tester': multi_join", run.Server.Output);
        }

        [Fact]
        public void A_typed_line_comes_back_as_the_rooms_chat_and_refused_lines_get_their_messages()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // SendAnswerToPlayers 81 posts a fixed line, whose text is checked two lines below.
            var said = run.Do("type Lobby/Chat/Bar/Input hello all", "click Lobby/Chat/Bar/Send", "wait 1",
                "call Chats_List_Panel.SendAnswerToPlayers 81", "wait 1");
            Assert.Contains("_chatToSend  [RTLTextMeshPro \"dana : hello all\"]", said);
            Assert.Contains("_chatToSend  [RTLTextMeshPro \"dana : בחרתי 2\"]", said);

            // An empty line is sent next and must not draw a refusal from the server.
            run.Do("type Lobby/Chat/Bar/Input ", "click Lobby/Chat/Bar/Send", "wait 1");
            Assert.DoesNotContain("chat line refused", run.Server.Output);
            // The second typing replaces "hi" before Send, so the same line goes out again within
            // about a second of the last one; the chat theory below maps chat_floating_warning to
            // the message checked here.
            var flooded = run.Do("type Lobby/Chat/Bar/Input hello all", "click Lobby/Chat/Bar/Send", "wait 1",
                "type Lobby/Chat/Bar/Input hi", "type Lobby/Chat/Bar/Input hello all", "click Lobby/Chat/Bar/Send", "wait 1");
            Assert.Contains("Prompt_Agent(Clone)", flooded);
            Assert.Contains("היי, ביקשנו להפסיק להציף!", flooded);
        }

        /// <summary>noam (a second player) invites dana to a private London game; dana accepts and joins it.</summary>
        [Fact]
        public void An_invitation_to_a_private_game_is_accepted_and_both_play_in_its_room()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // The inviter switches to private mode, ticks the first invite entry's checkbox, sends
            // a London request and then stays in its room.
            using var noam = new Player_Process(run, Game_Run.Then(Game_Run.SignIn("noam", "abcd1234"), "wait 1", "call Toggle_Mode.ChangeMode", "wait 1",
                "click Private/List/Invite_Entry_Panel(Clone)#1/_checkboxPanel", "call Private_Game_Controller.SendGameRequestLondon", "wait 600"));
            Assert.True(run.Server.WaitFor("'noam' joined room 2 'apptl2_"));
            var invited = run.Do("wait 0.5");
            Assert.Contains("Prompt_Notification(Clone)", invited);
            Assert.Contains("noam</color> רוצה לשחק איתך במונית לונדון", invited);
            // The invitee also sees the private room listed under the inviter's name; a player who
            // is not invited does not see it.
            Assert.Contains("_roomName  [RTLTextMeshPro \"noam\"]", invited);

            Assert.Contains("scene: Trivia_Intro", run.Do("click Prompt_Notification(Clone)/_acceptButton", "wait 3"));
            Assert.True(run.Server.WaitFor("'dana' joined room 2 'apptl2_"));
        }

        /// <summary>One who blocks invitations gets none; an invitation whose game is gone is no longer active.</summary>
        [Fact]
        public void Blocked_invitations_do_not_arrive_and_a_stale_one_is_refused()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // The block status is sent straight through Comm, with no UI involved, before the
            // inviter starts.
            Assets.Code.Network.Comm.Get.SendExtension("multi_setRequest", new System.Collections.Hashtable { ["status"] = "block" });
            using (new Player_Process(run, Game_Run.Then(Game_Run.SignIn("noam", "abcd1234"), "wait 1", "call Toggle_Mode.ChangeMode", "wait 1",
                "click Private/List/Invite_Entry_Panel(Clone)#1/_checkboxPanel", "call Private_Game_Controller.SendGameRequestLondon", "wait 2", "quit")))
            {
                // Waiting for the inviter's logout ensures its invitation attempt is over before
                // the dump is checked.
                Assert.True(run.Server.WaitFor("'noam' logged out"));
            }
            Assert.DoesNotContain("Prompt_Notification", run.Do("wait 0.5"));

            // Replying to an invitation from a player who has already logged out draws the message
            // that is checked next.
            Assets.Code.Network.Comm.Get.SendExtension("multi_requestReply", new System.Collections.Hashtable { ["sender"] = "noam", ["g"] = "l" });
            Assert.Contains("ההזמנה לא בתוקף", run.Do("wait 1"));
        }

        [Fact]
        public void High_scores_list_each_citys_table_best_first_with_its_podium()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // Show opens the York table first; the podium's First holds the top scorer, and rows
            // run best first, so 310 comes before 40.
            var york = run.Do("call High_Scores_Manager.Show", "wait 1");
            Assert.Matches("First  \\[Avatar_Equipp\\]\\s+Name  \\[RTLTextMeshPro \"noam\"\\]", york);
            Assert.Matches("_name  \\[RTLTextMeshPro \"noam\"\\]\\s+_score  \\[RTLTextMeshPro \"310\"\\][\\s\\S]*_name  \\[RTLTextMeshPro \"dana\"\\]\\s+_score  \\[RTLTextMeshPro \"40\"\\]", york);

            var london = run.Do("click High_Scores/Panel/London", "wait 1");
            Assert.Matches("_name  \\[RTLTextMeshPro \"noam\"\\]\\s+_score  \\[RTLTextMeshPro \"95\"\\]", london);
            // Switching to London must replace York's rows, not add to them.
            Assert.DoesNotContain("_score  [RTLTextMeshPro \"310\"]", london);
        }

        [Fact]
        public void The_instructions_and_the_competitions_terms_open()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            var instructions = run.Do("call Lobby/Profile Profile_Manager.ToggleProfile", "wait 0.5", "call Profile_Manager.CreateInstructions", "wait 1",
                "click Instructions_Manager(Clone)/London_Tab", "wait 0.5");
            // The indented London heading must appear, and no part of the New York instructions
            // may be present.
            Assert.Contains("      London\n", instructions);
            Assert.DoesNotContain("New_York", instructions);
            // Single throws unless exactly one image is named _presentor; the ?. operator turns a
            // missing sprite into a failed assertion instead of an exception.
            Assert.Equal("Benny", UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Image>().Single(i => i.name == "_presentor").sprite?.name);

            run.Do("call Lobby/Competition_Instructions Competition_Instructions_Manager.Show", "call Competition_Instructions_Manager.TermsAndConditions");
            Assert.Contains("[open url] http://www.solmevik.co.il/jsp/terms_summer.jsp", run.Output.ToString());
        }

        /// <summary>The podium dresses each avatar in the colour that its user wears (users.txt var.e).</summary>
        [Fact]
        public void The_podium_avatars_wear_their_users_colours()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.Then(Game_Run.SignIn("dana", "taxi1234"), "call High_Scores_Manager.Show", "wait 1"));
            // GameObject.Find returns active objects only, so the podium must be shown at this
            // point.
            var first = GameObject.Find("First").GetComponent<Avatar_Equipp>();
            var second = GameObject.Find("Second").GetComponent<Avatar_Equipp>();

            // Only the green channel of the skeleton's first slot is compared with the colour that
            // Util.Colors gives for each user's code.
            Assert.Equal(Util.Colors.GetSolmevikColor(101).g, first.Avatar.Skeleton.Slots.First().g);
            Assert.Equal(Util.Colors.GetSolmevikColor(100).g, second.Avatar.Skeleton.Slots.First().g);
        }

        /// <summary>Registered before guests, cab owners first, higher rank first, then by name.</summary>
        [Fact]
        public void The_users_list_puts_registered_users_first_then_owners_then_rank()
        {
            using var run = new Game_Run();
            using var noam = new Player_Process(run, Game_Run.Then(Game_Run.SignIn("noam", "abcd1234"), "wait 600"));
            using var yossi = new Player_Process(run, Game_Run.Then(Game_Run.SignIn("yossi", "moshe99"), "wait 600"));
            // This player never signs in; SignAsGuest makes it the guest the server names guest1.
            using var guest = new Player_Process(run, "wait 3", "call Login_Manager_View.SignAsGuest", "wait 600");
            // The && chain waits for each join in turn and stops at the first wait that fails.
            Assert.True(run.Server.WaitFor("'noam' joined room 1 'l'") && run.Server.WaitFor("'yossi' joined room 1 'l'") && run.Server.WaitFor("'guest1' joined room 1 'l'"));
            var lobby = run.Do(Game_Run.SignIn("dana", "taxi1234"));

            // Only the dump before the "    Rooms" heading is scanned, so names in the rooms list
            // are not counted.
            var names = System.Text.RegularExpressions.Regex.Matches(lobby.Substring(0, lobby.IndexOf("    Rooms")),
                "_userName  \\[RTLTextMeshPro \"(\\w+)\"\\]").Select(m => m.Groups[1].Value);
            // The guest comes last, after all registered users, as the summary's rule orders them.
            Assert.Equal(new[] { "noam", "dana", "yossi", "guest1" }, names);
        }

        /// <summary>A private room shows only to its invited users; a room's city sets its price.</summary>
        [Fact]
        public void The_rooms_list_hides_others_private_rooms_and_prices_each_city()
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("tester", "test1234"));
            // The tester signs in first; the other two come afterwards, and the one who stays in
            // the lobby is the invitation's target.
            using var yossi = new Player_Process(run, Game_Run.Then(Game_Run.SignIn("yossi", "moshe99"), "call Lobby_Room_Manager.EnterRoomMulti york", "wait 600"));
            using var dana = new Player_Process(run, Game_Run.Then(Game_Run.SignIn("dana", "taxi1234"), "wait 600"));
            Assert.True(run.Server.WaitFor("'dana' joined room 1 'l'"));
            using var noam = new Player_Process(run, Game_Run.Then(Game_Run.SignIn("noam", "abcd1234"), "wait 1", "call Toggle_Mode.ChangeMode", "wait 1",
                "click Private/List/Invite_Entry_Panel(Clone)#1/_checkboxPanel", "call Private_Game_Controller.SendGameRequestLondon", "wait 600"));
            // Room 2 is the public York room, and room 3 is the private London room that the
            // server makes for the invited player.
            Assert.True(run.Server.WaitFor("'yossi' joined room 2") && run.Server.WaitFor("made private room 3 'apptl3_103' for dana"));

            var lobby = run.Do("wait 1");
            Assert.Contains("_roomName  [RTLTextMeshPro \"yossi\"]", lobby);
            // The listed York room shows a price of 30.
            Assert.Contains("_mikcashCostText  [RTLTextMeshPro \"30\"]", lobby);
            // The private room is hidden from the tester, who was not invited to it.
            Assert.DoesNotContain("_roomName  [RTLTextMeshPro \"noam\"]", lobby);
        }

        /// <summary>The chat's refusals as the server sends them (msg with err), each with its prompt or message.</summary>
        [Theory]
        [InlineData("{\"_cmd\":\"msg\",\"err\":\"chat_floating_warning\"}", "היי, ביקשנו להפסיק להציף!")]
        [InlineData("{\"_cmd\":\"msg\",\"err\":\"chat_blocked_session\"}", "הצ'אט שלך נחסם ל5- דקות עקב הצפה")]
        [InlineData("{\"_cmd\":\"msg\",\"err\":\"chat_blocked\"}", "היי, הצ'אט חסום בשעות הלילה.")]
        [InlineData("{\"_cmd\":\"msg\",\"err\":\"censor_ban_alert\",\"info\":\"2\"}", "בפעם הבאה נאלץ לחסום את הצ'אט שלך עד מחר!")]
        [InlineData("{\"_cmd\":\"msg\",\"err\":\"chatBlockedTomorrow\"}", "הצ'אט שלך חסום עד מחר")]
        public void A_chat_refusal_opens_the_agent_with_its_message(string answer, string message)
        {
            using var run = new Game_Run();
            run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // The server's answer is fed straight into the client's response handler after
            // JsonReader parses it, so no request goes to the server.
            Assets.Code.Network.Comm.Get.OnExtensionResponseEvent(LitJson.JsonMapper.ToObject(new LitJson.JsonReader(answer)));
            Assert.Contains(message, run.Do("wait 1"));
        }

        /// <summary>The lobby's own decorations run as it opens: the toolbar's stars light one by one.</summary>
        [Fact]
        public void The_toolbars_stars_light_up_as_the_lobby_opens()
        {
            using var run = new Game_Run();
            var lobby = run.Do(Game_Run.SignIn("dana", "taxi1234"));
            // The stars must appear under Stars_Manager in order, from Star_1 to Star_3.
            Assert.Matches("Stars  \\[Stars_Manager\\]\\s+Star_1\\s+Star_2\\s+Star_3", lobby);
        }
    }
}
