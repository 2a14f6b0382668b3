/*
 * Plain C# logic behind the login form, with no Unity component of its own. Connect checks the two
 * input fields locally and, when they pass, hands the credentials to Connect_To_Server. The
 * server's reply later reaches LoginResolutionCommand, which either turns the "res" error code
 * into a Connection_Failure through HandleErrors or fills in the local player and changes scene.
 * Username and password pairs the server called incorrect are remembered, so the same pair is
 * refused locally without another request.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.Network;
using Assets.Code.Player;
using Code.solnonia.Code.Login.MVC;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Code.solnonia.Code.Network;
using JetBrains.Annotations;
using LitJson;
using TMPro;
using UnityEngine;

namespace Code.solnonia.Code.Login.MVC
{
    public class Login_Controller
    {
        /// <summary>
        /// Each entry is the username followed directly by the password; the list is created on
        /// first use by AddRejectedLogin.
        /// </summary>
        List<string> _rejectedLogins;
        /// <summary>
        /// Kept from the last Connect call so HandleErrors can record the rejected pair when the
        /// reply arrives.
        /// </summary>
        TMP_InputField _usernameInput;
        TMP_InputField _passwordInput;

        /// <summary>
        /// Handles the payload of a "login_res" reply: a payload with a "res" field is treated as a
        /// failure, and one without it as a successful login.
        /// </summary>
        public Connection_Failure LoginResolutionCommand(object dataObject)
        {
            // A payload that is not JsonData produces a General_Error result instead of throwing.
            if (!(dataObject is JsonData jsonData))
            {
                Debug.LogError("Wrong parameter type for LoginResolutionCommand!");
                return new Connection_Failure(Connection_Status.General_Error, "קרתה תקלה, נסו שנית מאוחר יותר");
            }

            if( jsonData["res"] != null)
            {
                var result = (string)jsonData["res"];
                var error = HandleErrors(result);
                // For members-only rejections the message becomes the integer in "info" as a
                // string, and Login_View shows it as it is.
                if( error.Status == Connection_Status.Members_Only)
                {
                    error.Message = ((int)jsonData["info"]).ToString();
                }
                return error;
            }

            // Success path: the player is marked as not a guest, filled from the payload and given
            // the name held in TempUsername before the scene changes.
            Globals.Player.Myself._guest = false;
            Globals.Player.Myself.SetUsersInfo(jsonData);
            Globals.Player.Myself.UserName = Globals.Player.Myself.TempUsername;
            // The Success result returned after this tells Login_View to play the success sound
            // and hide the form.
            Object_Mapper.FindObjectOfType<Scene_Traversal>().GoTo("l");

            return new Connection_Failure(Connection_Status.Success, string.Empty);
        }

        void JoinLobby()
        {
            var parameters = new Hashtable();
            var command = "multi_joinLobby";
            if(Globals.General.OwnsIAP)
                parameters["owner"] = "3";
            Comm.Get.SendExtension(command, parameters, "ExtManager", "json");
        }

        /// <summary>
        /// Checks run in order and the first match wins. Example: username "ab" with an empty
        /// password is not caught by the password check, which needs at least 4 username
        /// characters, so it falls through to the Username_Error length check.
        /// </summary>
        public Connection_Failure Connect(TMP_InputField usernameInput, TMP_InputField passwordInput)
        {
            _usernameInput = usernameInput;
            _passwordInput = passwordInput;
            // Both fields empty returns null, which Login_View treats as nothing to do.
            if (usernameInput.text.Length == 0 && _passwordInput.text.Length == 0)
            {
                return null; //Return to main screen
            }
            else if (usernameInput.text.Length >= 4 && _passwordInput.text.Length == 0)
            {
                return new Connection_Failure(Connection_Status.Password_Error, "הזינו את הסיסמה שלכם במיקמק");
            }
            else if (usernameInput.text.Length == 0 && _passwordInput.text.Length >= 4)
            {
                return new Connection_Failure(Connection_Status.Username_Error, "הזינו את שם המיקמק שלכם");
            }
            else if (_rejectedLogins != null && _rejectedLogins.Contains(usernameInput.text + passwordInput.text))
            {
                return new Connection_Failure(Connection_Status.Incorrect, "שם מיקמק/סיסמה לא נכונים\nנסו שוב");
            }
            else if (usernameInput.text.Length < 4)
            {
                return new Connection_Failure(Connection_Status.Username_Error, "שם מיקמק צריך להכיל לפחות 4 תווים. \n שנו את השם ונסו שוב");
            }
            else if (passwordInput.text.Length < 4)
            {
                return new Connection_Failure(Connection_Status.Password_Error, "סיסמה צריכה להכיל לפחות 4 תווים \n שנו את הסיסמה ונסו שוב");
            }

            // Success here means only that the request was sent; the real outcome arrives later
            // through LoginResolutionCommand.
            var connectToServer = Object_Mapper.FindObjectOfType<Connect_To_Server>();
            connectToServer.ConnectToServer(usernameInput.text, passwordInput.text, false, true);
            return new Connection_Failure(Connection_Status.Success, string.Empty);
        }

        /// <summary>
        /// Maps the server's "res" code to a status and message, and null or unknown codes fall
        /// back to General_Error. Members_Only gets an empty message because LoginResolutionCommand
        /// fills it in.
        /// </summary>
        public Connection_Failure HandleErrors(string result)
        {
            if (result != null)
            {
                switch (result)
                {
                    case "membersOnly":
                        return new Connection_Failure(Connection_Status.Members_Only, "");
                    case "banned":
                        return new Connection_Failure(Connection_Status.Banned, "המיקמק מורחק ל24 שעות");
                    case "banned_for_ever":
                        return new Connection_Failure(Connection_Status.Banned, "המיקמק מורחק לצמיתות");
                    case "general":
                        return new Connection_Failure(Connection_Status.General_Error, "קרתה תקלה, נסו שנית מאוחר יותר");
                    case "incorrect":
                        // Records the pair typed in the last Connect call so Connect can refuse it
                        // next time.
                        if (_usernameInput != null || _passwordInput !=null)
                            AddRejectedLogin(_usernameInput.text, _passwordInput.text);
                        return new Connection_Failure(Connection_Status.Incorrect, "שם מיקמק/סיסמה לא נכונים\nנסו שוב");
                    case "full":
                        return new Connection_Failure(Connection_Status.Server_Full, "השרת עמוס כרגע, נסו להתחבר לשרת אחר");
                    case "alreadyLogin":
                        return new Connection_Failure(Connection_Status.Already_Logged_In, "המיקמק כבר מחובר למיקמק");
                }
            }
            return new Connection_Failure(Connection_Status.General_Error, "קרתה תקלה, נסו שנית מאוחר יותר");
        }
        /// <summary>
        /// Creates the list on first use; duplicates are allowed because Contains is the only
        /// reader.
        /// </summary>
        void AddRejectedLogin(string username, string passowrd)
        {
            if (_rejectedLogins == null)
                _rejectedLogins = new List<string>();
            _rejectedLogins.Add(username + passowrd);
        }
    }
}
