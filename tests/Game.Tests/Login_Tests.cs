using System.IO;
using Assets.Code.Auxiliary;
using Code.solnonia.Code.Cache.Users;
using Xunit;

namespace Game.Tests
{
    /// <summary>The login scene's jobs, each from the player's start against the server stand-in.</summary>
    public class Login_Tests
    {
        /// <summary>
        /// Waits for the login scene, opens the sign-in form, then gives it a moment to appear;
        /// Refused_sign_ins passes the same three steps one by one to the second player.
        /// </summary>
        private static readonly string[] LoginForm = { "wait 3", "call Login_Manager_View.StartLogin", "wait 0.2" };

        /// <summary>
        /// Only types both fields and connects, then waits 3 seconds for the answer; it does not
        /// open the form, so LoginForm must come first.
        /// </summary>
        private static string[] SignIn(string name, string password) => new[]
        {
            "type Canvas/Login_View/Username " + name, "type Canvas/Login_View/Password " + password, "call Login_View.Connect", "wait 3",
        };

        [Fact]
        public void Signing_in_with_name_and_password_reaches_the_lobby()
        {
            using var run = new Game_Run();
            run.Do(LoginForm);
            // Reaching the lobby with this upper-case pair, while UserName comes back lower case,
            // shows the pair is matched without regard to case.
            var lobby = run.Do(SignIn("Dana", "TAXI1234"));

            // The trailing space makes this match only the scene named l, not a longer scene name
            // that starts with l.
            Assert.Contains("scene: l ", lobby);
            Assert.True(run.Server.WaitFor("'dana' joined room 1 'l'"));
            Assert.Equal("dana", Globals.Player.Myself.UserName);
            Assert.Equal(500, Globals.Player.Myself._coins);
            Assert.False(Globals.Player.Myself._guest);
        }

        [Fact]
        public void Tab_goes_from_the_name_to_the_password_where_enter_signs_in()
        {
            using var run = new Game_Run();
            run.Do(LoginForm);
            // Return pressed while the name field is active does not sign in, so the scene is
            // still login.
            Assert.Contains("scene: login ", run.Do("type Canvas/Login_View/Username dana", "type Canvas/Login_View/Password taxi1234", "key Return", "wait 3"));
            // Tab moves focus to the password field, where the same Return key now connects.
            Assert.Contains("scene: l ", run.Do("key Tab", "wait 0.2", "key Return", "wait 3"));
            Assert.True(run.Server.WaitFor("'dana' joined room 1 'l'"));
        }

        [Fact]
        public void A_wrong_password_shows_its_message_and_is_not_sent_again_and_an_empty_one_is_caught_before_sending()
        {
            using var run = new Game_Run();
            run.Do(LoginForm);
            // Only the name is typed, so Connect meets an empty password and shows its message.
            var empty = run.Do("type Canvas/Login_View/Username dana", "call Login_View.Connect", "wait 1");
            Assert.Contains("הזינו את הסיסמה שלכם במיקמק", empty);
            // Nothing containing "login" in the server output proves the empty password was caught
            // before any request was sent.
            Assert.DoesNotContain("login", run.Server.Output);

            var wrong = run.Do(SignIn("dana", "taxi9999"));
            Assert.Contains("scene: login", wrong);
            Assert.Contains("שם מיקמק/סיסמה לא נכונים", wrong);
            Assert.Contains("login refused (incorrect)", run.Server.Output);

            // The refused pair is refused again on the device, and not sent.
            Assert.Contains("שם מיקמק/סיסמה לא נכונים", run.Do("call Login_View.Connect", "wait 3"));
            // A single "incorrect" in the server output shows the second Connect with the same
            // pair was answered on the device.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(run.Server.Output, "incorrect"));
        }

        [Fact]
        public void A_signed_in_user_is_listed_on_the_next_start_signs_in_with_one_click_and_can_be_deleted()
        {
            using var run = new Game_Run();
            run.Do(LoginForm);
            run.Do(SignIn("dana", "taxi1234"));

            // The client starts again with what the sign-in above saved, so the account appears in
            // the users list.
            run.Restart();
            var listed = run.Do("wait 3");
            Assert.Contains("User_Login(Clone)  [User_Login]", listed);
            Assert.Contains("_username  [RTLTextMeshPro \"dana\"]", listed);
            Assert.Contains("scene: l ", run.Do("call User_Selection_View/Users/User_Login(Clone) User_Login.SignIn", "wait 3"));
            // Two logins: one through the form before the restart and one through the list's
            // one-click SignIn.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(run.Server.Output, "'dana' logged in").Count);

            run.Restart();
            run.Do("wait 3", "call User_Login.DeleteUser", "wait 0.5");
            var deleted = run.Do("call Delete_User_Popup.YesAction", "wait 0.5");
            Assert.DoesNotContain("User_Login(Clone)", deleted);
            Assert.Contains("Login_View  [Login_View]", deleted);
            // After the deletion is confirmed, avatar.gd is absent from the client's data folder.
            Assert.False(File.Exists(Path.Combine(run.Data, "avatar.gd")));
        }

        [Fact]
        public void Creating_an_account_checks_the_name_and_password_then_saves_and_signs_in_the_new_user()
        {
            using var run = new Game_Run();
            run.Do("wait 3", "call Login_Manager_View.StartRegister", "wait 0.2");
            var taken = run.Do("type Canvas/Register_View/Name_Panel/Name dana", "call Register_View.CreatePassword", "wait 1");
            Assert.Contains("השם שבחרתם תפוס. הנה הצעה לשם אחר", taken);
            // The offered name is the taken name followed by two digits.
            Assert.Matches("Suggested_Name_Button\\(Clone\\)  \\[Suggested_Name_Button\\]\\s+_name  \\[RTLTextMeshPro \"dana\\d\\d\"\\]", taken);

            // An approved suggestion, then back to the name: the name typed after it is checked anew.
            run.Do("call Suggested_Name_Button.SelectName", "call Register_View.CreatePassword", "wait 0.5", "call Register_View.ReturnToUsername");
            var password = run.Do("type Canvas/Register_View/Name_Panel/Name shira7", "call Register_View.CreatePassword", "wait 1");
            Assert.Contains("היי <b>shira7</b>", password);
            var same = run.Do("type Canvas/Register_View/Password_Panel/Password shira7x", "call Register_View.CreateAccount");
            Assert.Contains("בחרו סיסמה שונה משם המיקמק שלכם", same);

            // A password the server refused is not sent again: its message shows, and another one can be sent.
            run.Do("type Canvas/Register_View/Password_Panel/Password kite8!", "call Register_View.CreateAccount");
            // The refusal must reach the client before the same password is typed again below.
            Game_Play.Until(run, "refused: passwordInvalid");
            // The field is changed to another password and then back to the refused one, so the
            // refusal is remembered for that password and not just for the field's last value.
            var again = run.Do("type Canvas/Register_View/Password_Panel/Password kite88", "type Canvas/Register_View/Password_Panel/Password kite8!", "call Register_View.CreateAccount");
            Assert.Contains("הסיסמה שבחרתם לא תקינה", again);

            var lobby = run.Do("type Canvas/Register_View/Password_Panel/Password kite88", "call Register_View.CreateAccount", "wait 4");
            Assert.Contains("scene: l ", lobby);
            // The new account's line in the server's users.txt holds the name, the password and
            // var.i=108.
            Assert.Contains("shira7 kite88 var.i=108", File.ReadAllText(Path.Combine(run.Server.Data, "users.txt")));
            Assert.True(run.Server.WaitFor("'shira7' joined room 1 'l'"));
            // Assert.Single requires the new account to be the only cached user.
            Assert.Equal("shira7", Assert.Single(UnityEngine.Object.FindObjectOfType<Cached_User_Manager>().GetCachedUsers())._username);
        }

        /// <summary>The eye's sprites are loaded by their keys: the eye shows the password, then hides it again.</summary>
        [Fact]
        public void The_eye_shows_and_hides_the_typed_password()
        {
            using var run = new Game_Run();
            run.Do(LoginForm);
            run.Do("type Canvas/Login_View/Password taxi1234");
            Assert.Contains("Text  [RTLTextMeshPro \"taxi1234\"]", run.Do("call Canvas/Login_View/Password_Status Input_Status_Password_View.ChangeVisibility"));
            Assert.Contains("Text  [RTLTextMeshPro \"********\"]", run.Do("call Canvas/Login_View/Password_Status Input_Status_Password_View.ChangeVisibility"));
            // Empty output means toggling the eye logged nothing, such as a failed sprite load.
            Assert.Equal("", run.Output.ToString());
        }

        [Fact]
        public void A_suggested_password_shows_in_clear_text_and_creates_the_account()
        {
            using var run = new Game_Run();
            run.Do("wait 3", "call Login_Manager_View.StartRegister", "wait 0.2", "type Canvas/Register_View/Name_Panel/Name shira7",
                "call Register_View.CreatePassword", "wait 1");
            var shown = System.Text.RegularExpressions.Regex.Match(run.Do("call Register_View.SuggestPassword", "wait 1"),
                "Password  \\[TMP_InputField \"(\\w+)\"\\]\\s+Text  \\[RTLTextMeshPro \"(\\w+)\"");
            Assert.True(shown.Success);
            // The input field's value and the displayed text are equal, so the suggested password
            // is shown unmasked.
            Assert.Equal(shown.Groups[1].Value, shown.Groups[2].Value);
            Assert.Equal("", run.Output.ToString());

            run.Do("call Register_View.CreateAccount", "wait 4");
            // The account is created with the password read from the screen, which proves the
            // suggestion was the one sent.
            Assert.Contains("shira7 " + shown.Groups[1].Value + " var.i=108", File.ReadAllText(Path.Combine(run.Server.Data, "users.txt")));
        }

        [Fact]
        public void Playing_as_a_guest_reaches_the_lobby_as_a_guest()
        {
            using var run = new Game_Run();
            var lobby = run.Do("wait 3", "call Login_Manager_View.SignAsGuest", "wait 3");

            Assert.Contains("scene: l ", lobby);
            Assert.True(run.Server.WaitFor("'guest1' joined room 1 'l'"));
            Assert.True(Globals.Player.Myself._guest);
        }

        /// <summary>membersOnly shows its info, full and alreadyLogin their messages (a second player signs tester in).</summary>
        [Fact]
        public void Refused_sign_ins_show_what_the_server_refused()
        {
            using var run = new Game_Run();
            // The second player signs tester in and then waits 600 seconds, so tester stays
            // connected while this client tries the same name.
            using var other = new Player_Process(run, LoginForm[0], LoginForm[1], LoginForm[2],
                "type Canvas/Login_View/Username tester", "type Canvas/Login_View/Password test1234", "call Login_View.Connect", "wait 600");
            run.Do(LoginForm);

            // This account is refused as membersOnly, and the test checks the info shown for it.
            Assert.Contains("RTLTextMeshPro \"3\"", run.Do(SignIn("gili", "gili1234")));
            // This account's sign-in is refused because the server is full.
            Assert.Contains("השרת עמוס כרגע, נסו להתחבר לשרת אחר", run.Do(SignIn("ofer", "ofer1234")));
            // The second player must be logged in first, or the refusal below would not be
            // alreadyLogin.
            Assert.True(run.Server.WaitFor("'tester' logged in"));
            var already = run.Do(SignIn("tester", "test1234"));
            Assert.Contains("המיקמק כבר מחובר למיקמק", already);
            // After the alreadyLogin refusal the client stays on the login scene.
            Assert.Contains("scene: login", already);
        }

        /// <summary>A saved user whom the server bans gets the agent's prompt over the users list.</summary>
        [Fact]
        public void A_banned_saved_user_gets_the_agent_prompt()
        {
            using var run = new Game_Run();
            // The user is saved before the scene's first wait, so the users list starts with an
            // entry for User_Login.SignIn to use.
            UnityEngine.Object.FindObjectOfType<Cached_User_Manager>().SaveUser(new Assets.Code.Player.Login_Details("rami", "rami1234"));
            var banned = run.Do("wait 3", "call User_Login.SignIn", "wait 3");

            Assert.Contains("prompts: Prompt_Agent", banned);
            Assert.Contains("המיקמק חסום", banned);
            Assert.Contains("login refused (banned)", run.Server.Output);
        }

        /// <summary>The saved users' screen's buttons open the sign-in form (whose back returns to the list) and sign-up.</summary>
        [Fact]
        public void The_saved_users_screens_buttons_open_the_sign_in_form_and_sign_up()
        {
            using var run = new Game_Run();
            UnityEngine.Object.FindObjectOfType<Cached_User_Manager>().SaveUser(new Assets.Code.Player.Login_Details("dana", "taxi1234"));
            Assert.Contains("Login_View  [Login_View]", run.Do("wait 3", "click Canvas/User_Selection_View/Add_Account", "wait 0.2"));
            // Back from the sign-in form returns to the users list, where Create_Account is then
            // found and clicked.
            var register = run.Do("click Canvas/Top_Bar/Back_Holder/Back", "wait 0.2", "click Canvas/User_Selection_View/Create_Account", "wait 0.2");
            Assert.Contains("Register_View  [Register_View]", register);
            // Sign-up replaces the users list rather than opening over it.
            Assert.DoesNotContain("User_Selection_View  [User_Selection_View]", register);
        }

        [Fact]
        public void Login_Page_signs_a_guest_in_then_a_registered_user()
        {
            using var run = new Game_Run();
            // The guest sign-in comes first, so the Login_Page sign-in below must replace a guest
            // session.
            run.Do("wait 3", "call Login_Manager_View.SignAsGuest", "wait 3");
            run.Do("call Login_Page.set_UserName dana", "call Login_Page.set_Password taxi1234", "call Login_Page.OnLoginButtonPress", "wait 3");

            Assert.True(run.Server.WaitFor("'dana' joined room 1 'l'"));
            // _guest is false and UserName is set, so the registered user took the guest's place.
            Assert.False(Globals.Player.Myself._guest);
            Assert.Equal("dana", Globals.Player.Myself.UserName);
        }

        [Fact]
        public void The_connection_details_move_the_sign_in_to_another_server()
        {
            using var run = new Game_Run();
            using var other = Server_Process.Start();
            // Host and port are typed and applied before the form opens, so the sign-in below goes
            // to the second server.
            run.Do("wait 3", "type Connection_Details/Host 127.0.0.1", "type Connection_Details/Port " + other.Port,
                "call Set_Connection_Details.SetHost field", "call Set_Connection_Details.SetPort 0");
            run.Do(LoginForm);
            run.Do(SignIn("dana", "taxi1234"));

            Assert.True(other.WaitFor("'dana' logged in"));
            // The first server never logs a login, so the sign-in went only to the second server.
            Assert.DoesNotContain("logged in", run.Server.Output);
        }

        [Fact]
        public void The_screens_links_open_their_pages()
        {
            using var run = new Game_Run();
            run.Do(LoginForm);
            // The name is typed first so that the customer-service link carries it as userName.
            run.Do("type Canvas/Login_View/Username dana", "call Login_View.RequestRecoveryMethods", "call Login_View.ContantCustomerService");
            run.Do("call Login_Manager_View.StartRegister", "wait 0.2", "call Register_View.TermsOfUse");

            var opened = run.Output.ToString();
            // Each link is checked by its full URL in the run's output, one for each of the three
            // calls above.
            Assert.Contains("[open url] https://www.playworld.example/jsp/users/recoverPWD.jsp?source=app_york_pwd", opened);
            Assert.Contains("[open url] https://www.playworld.example/jsp/help/contact_techincal.jsp?tem=pwd&userName=dana", opened);
            Assert.Contains("[open url] http://www.kidsgame.example/html/terms.html", opened);
        }
    }
}
