/*
 * Checks the login and sign-up rules that the controllers apply on the device, and the list of
 * saved users on disk, mostly without a server. Field wraps text in an input field, because
 * Connect reads from input fields. Answer parses a server reply so that the controllers' reply
 * handlers can be fed by hand. Users gives each saved-user test an empty temporary data folder.
 * The taken-name test runs a full Game_Run and waits three seconds before it uses its controller.
 */
using System.IO;
using Assets.Code.Player;
using Code.solnonia.Code.Cache.Users;
using Code.solnonia.Code.Login.MVC;
using Code.solnonia.Code.Register.MVC;
using LitJson;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The checks that the login and sign-up screens make on the device, and the saved users.</summary>
    public class Login_Rules_Tests
    {
        /// <summary>
        /// Each call adds a new GameObject, so fields from earlier calls or earlier tests are never
        /// reused.
        /// </summary>
        private static TMP_InputField Field(string text)
        {
            var field = new GameObject("field").AddComponent<TMP_InputField>();
            field.text = text;
            return field;
        }

        /// <summary>
        /// Builds the JsonData that LoginResolutionCommand and RegisteredNameResponse take, in the
        /// shape the server would send.
        /// </summary>
        private static JsonData Answer(string json) => JsonMapper.ToObject(new JsonReader(json));

        /// <summary>Both fields empty ask for nothing; a missing field is asked for before a short one.</summary>
        [Theory]
        [InlineData("dana", "", Connection_Status.Password_Error, "הזינו את הסיסמה שלכם במיקמק")]
        [InlineData("", "taxi1234", Connection_Status.Username_Error, "הזינו את שם המיקמק שלכם")]
        [InlineData("dan", "", Connection_Status.Username_Error, "שם מיקמק צריך להכיל לפחות 4 תווים")]
        [InlineData("dana", "abc", Connection_Status.Password_Error, "סיסמה צריכה להכיל לפחות 4 תווים")]
        public void The_sign_in_form_is_checked_in_order_before_anything_is_sent(string name, string password, Connection_Status status, string message)
        {
            var controller = new Login_Controller();
            // Two empty fields yield null, meaning no failure to show, before the case's own pair
            // is tried.
            Assert.Null(controller.Connect(Field(""), Field("")));
            // The name is checked before the password: "dan" with an empty password fails on the
            // name's length, not on the missing password.
            var failure = controller.Connect(Field(name), Field(password));
            Assert.Equal(status, failure.Status);
            // StartsWith, because the controller may add more text after this prefix.
            Assert.StartsWith(message, failure.Message);
        }

        /// <summary>
        /// The reply's "res" chooses the status; for membersOnly the message is the "info" value,
        /// so 3 becomes "3", and any unknown "res" falls back to General_Error.
        /// </summary>
        [Theory]
        [InlineData("{\"res\":\"membersOnly\",\"info\":3}", Connection_Status.Members_Only, "3")]
        [InlineData("{\"res\":\"banned_for_ever\"}", Connection_Status.Banned, "המיקמק מורחק לצמיתות")]
        [InlineData("{\"res\":\"alreadyLogin\"}", Connection_Status.Already_Logged_In, "המיקמק כבר מחובר למיקמק")]
        [InlineData("{\"res\":\"something\"}", Connection_Status.General_Error, "קרתה תקלה, נסו שנית מאוחר יותר")]
        public void A_refused_login_answer_maps_to_its_status_and_message(string answer, Connection_Status status, string message)
        {
            var failure = new Login_Controller().LoginResolutionCommand(Answer(answer));
            Assert.Equal(status, failure.Status);
            Assert.Equal(message, failure.Message);
        }

        /// <summary>
        /// Checked in turn: fewer than 4 characters, digits only, then more than 5 digits
        /// ("a123456" has six).
        /// </summary>
        [Theory]
        [InlineData("abc", "בחרו שם מיקמק המורכב לפחות מ4- תווים")]
        [InlineData("123456", "בחרו שם שמכיל אותיות וספרות")]
        [InlineData("a123456", "שם המיקמק שבחרתם לא יכול להכיל יותר מ5 ספרות")]
        public void A_name_is_checked_on_the_device_first(string name, string message)
        {
            var availability = new Register_Controller().PickName(name);
            Assert.False(availability.Available);
            Assert.StartsWith(message, availability.Message);
        }

        /// <summary>The name here is "ab1": a password may not hold it, nor be short, letters only or hold 123.</summary>
        [Theory]
        [InlineData("ab", "בחרו סיסמה המורכבת לפחות מ4- תווים")]
        [InlineData("abcdef", "בחרו סיסמה המורכבת מאותיות וספרות")]
        [InlineData("xab1y2", "בחרו סיסמה שונה משם המיקמק שלכם")]
        [InlineData("x123yz", "בחרו סיסמה שאינה מכילה רצף של ספרות 123")]
        [InlineData("kite88", null)]
        public void A_password_is_checked_against_the_rules_and_the_name(string password, string message)
        {
            var controller = new Register_Controller();
            // The name must be picked first because the password is compared with it: "xab1y2"
            // holds "ab1".
            controller.PickName("ab1");
            var availability = controller.PickPassword(password);
            Assert.Equal(message == null, availability.Available);
            // Available and IsPasswordApproved must agree. "kite88" passes every rule: 6
            // characters, letters and digits, no "ab1" and no "123".
            Assert.Equal(message == null, controller.IsPasswordApproved());
            if (message != null) Assert.StartsWith(message, availability.Message);
        }

        /// <summary>A refused name is refused on the device from then on; a suggested one is approved without asking.</summary>
        [Fact]
        public void A_taken_name_gives_suggestions_that_need_no_second_check()
        {
            using var run = new Game_Run();
            run.Do("wait 3");
            var controller = new Register_Controller();
            // A name that the server has not yet refused passes the device checks with no message.
            Assert.Null(controller.PickName("dana").Message);
            // The "suggest" value is split at commas into Suggested.
            var taken = controller.RegisteredNameResponse(Answer("{\"err\":\"nameTaken\",\"suggest\":\"dana12,dana34\"}"));

            Assert.Equal(new[] { "dana12", "dana34" }, taken.Suggested);
            Assert.True(controller.PickName("dana34").Available);
            // A suggested name counts as approved at once, with no second round trip.
            Assert.True(controller.IsUsernameApproved());
            // After the nameTaken reply, "dana" is refused on the device with the taken-name
            // message.
            Assert.Equal("לא ניתן להשתמש בשם זה, אנא נסו שם אחר", controller.PickName("dana").Message);
        }

        private static Cached_User_Manager Users()
        {
            // The folder is set before AddComponent so that the manager reads and writes its file
            // in the fresh folder.
            Engine_Settings.DataFolder = Directory.CreateTempSubdirectory().FullName;
            return new GameObject("users").AddComponent<Cached_User_Manager>();
        }

        [Fact]
        public void Saved_users_are_newest_first_and_three_at_most_and_a_new_password_replaces_the_old()
        {
            var users = Users();
            Assert.Null(users.GetCachedUsers());
            foreach (var name in new[] { "a", "b", "c", "d" }) users.SaveUser(new Login_Details(name, "pw"));
            users.SaveUser(new Login_Details("C", "PW"));
            // The four saves leave only the newest three, d c b. Saving "C" leaves that list
            // unchanged: it neither adds an entry nor moves c to the front.
            Assert.Equal(new[] { "d", "c", "b" }, users.GetCachedUsers().ConvertAll(u => u._username));

            users.SaveUser(new Login_Details("b", "other"));
            // Saving b again moves it to the front without dropping anything: d c b becomes b d c.
            Assert.Equal(new[] { "b", "d", "c" }, users.GetCachedUsers().ConvertAll(u => u._username));
            // The last logged user is the front entry, with the password from its latest save.
            Assert.Equal("other", users.GetLastLoggedUserIfExists()._password);
        }

        [Fact]
        public void Deleting_a_saved_user_removes_it_and_the_last_one_removes_the_file()
        {
            var users = Users();
            foreach (var name in new[] { "a", "b" }) users.SaveUser(new Login_Details(name, "pw"));
            users.DeleteUser(new Login_Details("b", "pw"));
            Assert.Equal(new[] { "a" }, users.GetCachedUsers().ConvertAll(u => u._username));

            users.DeleteUser(new Login_Details("a", "pw"));
            // Removing the last user deletes avatar.gd from the data folder, so nothing is left to
            // load afterwards.
            Assert.False(File.Exists(Path.Combine(Engine_Settings.DataFolder, "avatar.gd")));
            Assert.Null(users.GetLastLoggedUserIfExists());
        }
    }
}
