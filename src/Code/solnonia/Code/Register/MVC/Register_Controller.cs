/*
 * Keeps the client-side state of account registration and turns user input and server replies into
 * Input_Availability results for the view. PickName and PickPassword run local checks first. A
 * name that passes them and is not already recorded is sent to the server as "rg_chkName", and the
 * answer comes back later through RegisteredNameResponse, which records the name as accepted or
 * occupied so that a repeat pick needs no round trip. RegisterNewUser sends the current name and a
 * password as "rg_details", answered by RegisterUserResponse. Name and password suggestions are
 * requested while no cache exists, connecting a temporary user first when not logged in, and are
 * then drawn at random from the cache.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using static Assets.Code.Auxiliary.Util;
using static Assets.Code.Network.Comm;
using Code.solnonia.Code.Login;
using UnityEngine;
using LitJson;
using Code.solnonia.Code.Misc;

namespace Code.solnonia.Code.Register.MVC
{
    public class Register_Controller
    {

        /// <summary>
        /// Names the server approved, plus every name it offered as a suggestion. PickName approves
        /// a name found here without asking the server again. The list is created on the first add.
        /// </summary>
        private List<string> _acceptedNames;
        /// <summary>
        /// Names for which an "rg_chkName" reply had no "res" value, whatever the error code.
        /// PickName refuses these locally with CHANGE_USERNAME.
        /// </summary>
        private List<string> _occupiedNames;
        /// <summary>
        /// Passwords recorded by RegisterUserResponse. RegisterNewUser refuses any of them before
        /// sending a request.
        /// </summary>
        private List<string> _rejectedPasswords;
        /// <summary>
        /// Maps each suggested prefix to its possible suffixes. It stays null until the first
        /// "rg_gNames" reply, and that null is what makes SuggestUsername send a request. Each
        /// reply replaces the whole map.
        /// </summary>
        private Dictionary<string, List<string>> _suggestedNames;
        /// <summary>
        /// Suggested passwords, appended to on every "rg_gPwd" reply rather than replaced. While it
        /// is null, SuggestPassword requests more.
        /// </summary>
        private List<string> _suggestedPasswords;
        /// <summary>
        /// The name from the last PickName call. The server check, registration, the password
        /// comparisons and the hello message all use it. PickPassword calls ToLower on it, so
        /// PickName must have run first.
        /// </summary>
        private string _currentName;
        /// <summary>
        /// Set only when the server or the accepted list approves the current name. PickName and
        /// UsernameChanged clear it, and CheckUsername skips every check while it is set.
        /// </summary>
        private bool _usernameApproved;
        /// <summary>
        /// Set only when all of PickPassword's local rules pass. PasswordChanged clears it, which
        /// makes CreateAccount in the view run PickPassword again.
        /// </summary>
        private bool _passwordApproved = false;
        private bool _connected;

        /// <summary>
        /// Keys read from each registration reply: a "res" value marks a result, and an "err" value
        /// names the failure.
        /// </summary>
        const string RESULTS_KEY = "res";
        const string ERROR_KEY = "err";

        /// <summary>
        /// User-facing texts. They are returned as Input_Availability.Message and shown by the view
        /// as given.
        /// </summary>
        private const string NAME_TAKEN = "השם שבחרתם תפוס. הנה הצעה לשם אחר";
        private const string NAME_TAKEN_ALREADY = "השם שבחרתם תפוס. נסו שם אחר";
        private const string USERNAME_TOO_SHORT = "בחרו שם מיקמק המורכב לפחות מ4- תווים )אותיות וספרות(";
        private const string USERNAME_TOO_LONG = "שם המיקמק שבחרתם ארוך מדי \n שנו את השם ונסו שנית";
        private const string MUST_CONTAIN_ALPHA = "בחרו שם שמכיל אותיות וספרות \n לדוגמה: מיקמק78";
        private const string INVALID_NAME = "שם המיקמק שבחרת לא תקין \n אנא שנו את השם ונסו שנית";
        private const string MAX_DIGITS_IN_USERNAME_ERROR = "שם המיקמק שבחרתם לא יכול להכיל יותר מ5 ספרות";
        const string USERNAME_CENSOR = "השם שבחרתם לא מקובל במיקמק \n יש לבחור שם אחר";
        private const string IP_BAN = "הינך מורחק, אין באפשרותך ליצור מיקמק חדש";
        private const string NO_USERNAME_ENTERED = "איך נדע איך לקרוא למיקמק שלכם אם לא בחרתם לו שם? :-)";
        private const string CHANGE_USERNAME = "לא ניתן להשתמש בשם זה, אנא נסו שם אחר";
        private const string GENERAL_ERROR = "אופס קרתה תקלה. \n הצוות של מיקמק בודק את התקלה..";

        private const string EASY_PASSWORD = "בחרו סיסמה שאינה מכילה רצף של ספרות 123 \n דוגמה לסיסמה תקינה: שוקו387";
        private const string USERNAME_PASSWORD_IDENTICAL = "בחרו סיסמה שונה משם המיקמק שלכם";
        private const string PASSWORD_TOO_SHORT = "בחרו סיסמה המורכבת לפחות מ4- תווים )אותיות וספרות(";
        private const string INVALID_PASSWORD = "הסיסמה שבחרתם לא תקינה \n אנא שנו שם ונסו שוב";
        private const string PASSWORD_ALPHANUMERIC = "בחרו סיסמה המורכבת מאותיות וספרות \n דוגמה לסיסמה תקינה: שוקו387";
        private const string NO_PASSWORD_ENTERED = "איך תשמרו על המיקמק שלכם אם לא בחרתם לו סיסמה? :-)";
        /// <summary>
        /// Limits for the local checks. A name must reach MIN_CHARS_IN_USERNAME, so "abc" (3
        /// characters) is refused. PickPassword uses the same constant as its minimum password
        /// length.
        /// </summary>
        private const int MAX_DIGITS_IN_USERNAME = 5;
        private const int MAX_CHARS_IN_USERNAME = 10;
        private const int MIN_CHARS_IN_USERNAME = 4;

        /// <summary>
        /// The last password given to PickPassword or RegisterNewUser. RegisterUserResponse records
        /// this value when the server blames the password.
        /// </summary>
        private string _currentPassword = string.Empty;

        /// <summary>
        /// A template whose "X" is replaced with the bold current name by GetHelloMessage.
        /// </summary>
        private string _helloMessage = "היי X\nמה תהיה הסיסמה שלך?";

        /// <summary>
        /// Interprets the reply to the "rg_chkName" request. The reply is credited to whatever
        /// _currentName holds when it arrives. An argument that is not JsonData, a "res" other than
        /// "ok", or a missing or unknown "err" all end in GENERAL_ERROR.
        /// </summary>
        public Input_Availability RegisteredNameResponse(object jsonDataObject)
        {
            JsonData jsonData = jsonDataObject as JsonData;
            if (jsonData == null)
            {
                Debug.LogError(" >> Register_Manager >>  RegisteredNameResponse >> Wrong parameter type!");
                return new Input_Availability(GENERAL_ERROR, false);
            }

            string results = (jsonData[RESULTS_KEY] != null) ? (string)jsonData[RESULTS_KEY] : null;
            string error = (jsonData[ERROR_KEY] != null) ? (string)jsonData[ERROR_KEY] : null;

            if (results != null)
            {
                if (results.Equals("ok"))
                {
                    // Recording the name as accepted lets a later PickName with the same text
                    // approve it locally.
                    AddToAcceptedList(_currentName);
                    _usernameApproved = true;

                    return new Input_Availability(string.Empty, true);
                }
            }
            else 
            {
                // Any reply without "res" marks the name occupied, including censor and general
                // errors. PickName will then answer CHANGE_USERNAME for that text without another
                // request.
                AddToOccupiedList(_currentName);

                if (error != null)
                {
                    switch(error)
                    {
                        case "nameTaken":
                            // "suggest" is a comma-separated list, e.g. "dan7,dan8" becomes
                            // ["dan7","dan8"]. Each entry is added to the accepted list, so
                            // choosing one later approves it without a server check. The array is
                            // also attached to the result so the view can build a button for each.
                            string[] suggest = ((string)jsonData["suggest"]).Split(',');
                            foreach (string name in suggest)
                            {
                                AddToAcceptedList(name);
                            }

                            var availabilityObject = new Input_Availability(NAME_TAKEN, false);
                            availabilityObject.SetSuggested(suggest);
                            return availabilityObject;

                        case "nameFailedCensor":
                            return new Input_Availability(USERNAME_CENSOR, false);

                        case "nameTooDigitized":
                            return new Input_Availability(MAX_DIGITS_IN_USERNAME_ERROR, false);

                        case "nameNonAlpha":
                            return new Input_Availability(MUST_CONTAIN_ALPHA, false);

                        case "nameTooShort":
                            return new Input_Availability(USERNAME_TOO_SHORT, false);

                        case "nameInvalid":
                            return new Input_Availability(INVALID_NAME, false);

                        case "general":
                            return new Input_Availability(GENERAL_ERROR, false);
                    }
                }
            }

            return new Input_Availability(GENERAL_ERROR, false);
        }

        /// <summary>
        /// Creates the list on first use and ignores duplicates, so each name is stored once.
        /// </summary>
        private void AddToAcceptedList(string username)
        {
            if (_acceptedNames == null)
            {
                _acceptedNames = new List<string>();
            }

            if (_acceptedNames.Contains(username)) return;
            _acceptedNames.Add(username);
        }

        /// <summary>
        /// Same lazy creation and duplicate skip as AddToAcceptedList, for refused names.
        /// </summary>
        private void AddToOccupiedList(string username)
        {
            if (_occupiedNames == null)
            {
                _occupiedNames = new List<string>();
            }

            if (_occupiedNames.Contains(username)) return;
            _occupiedNames.Add(username);
        }

        /// <summary>
        /// A null list means nothing has been refused yet, so the answer is false.
        /// </summary>
        private bool FindInOccupied(string username)
        {
            if (_occupiedNames == null) return false;

            return _occupiedNames.Contains(username);
        }

        /// <summary>
        /// A null list means nothing has been accepted yet, so the answer is false.
        /// </summary>
        private bool FindInAccepted(string username)
        {
            if (_acceptedNames == null) return false;

            return _acceptedNames.Contains(username);
        }

        public bool IsUsernameApproved()
        {
            return _usernameApproved;
        }

        public bool IsPasswordApproved()
        {
            return _passwordApproved;
        }

        /// <summary>
        /// Handles the "rg_details_res" reply. A reply without "res" puts the last password into
        /// the rejected list only when the error is about the password.
        /// </summary>
        public Input_Availability RegisterUserResponse(object jsonDataObject)
        {
            JsonData jsonData = jsonDataObject as JsonData;
            if (jsonData == null)
            {
                Debug.LogError(" >> Register_Controller >>  RegisterUserResponse >> Wrong parameter type!");
                return new Input_Availability(GENERAL_ERROR, false);
            }

            // Reads the reply in the same way as RegisteredNameResponse: a "res" other than "ok"
            // and a missing or unknown "err" fall through to GENERAL_ERROR.
            string results = (jsonData[RESULTS_KEY] != null) ? (string)jsonData[RESULTS_KEY] : null;
            string error = (jsonData[ERROR_KEY] != null) ? (string)jsonData[ERROR_KEY] : null;

            if (results != null)
            {
                if (results.Equals("ok"))
                {
                    // Success has a null message. The view checks Available before it reads
                    // Message.
                    return new Input_Availability(null, true);
                }
            }
            else
            {
                if (error == "passwordTooShort" || error == "userNamePasswordTheSame" ||
                    error == "passwordNotAlphaNumeric" || error == "passwordInvalid")
                {
                    if ( _rejectedPasswords == null)
                    {
                        _rejectedPasswords = new List<string>();
                    }
                    // _currentPassword holds the text RegisterNewUser just sent, so that exact
                    // text is recorded. Sending the same text again fails in RegisterNewUser
                    // before any request is made.
                    _rejectedPasswords.Add(_currentPassword);
                }

                if (error != null)
                {
                    switch (error)
                    {
                        case "user_banned":
                            return new Input_Availability(IP_BAN, false);

                        case "nameFailedCensor":
                            return new Input_Availability(USERNAME_CENSOR, false);

                        case "passwordTooShort":
                            return new Input_Availability(PASSWORD_TOO_SHORT, false);
                            
                        case "nameInvalid":
                            return new Input_Availability(INVALID_NAME, false);

                        case "userNamePasswordTheSame":
                            return new Input_Availability(USERNAME_PASSWORD_IDENTICAL, false);

                        case "passwordNotAlphaNumeric":
                            return new Input_Availability(PASSWORD_ALPHANUMERIC, false);

                        case "passwordInvalid":
                            return new Input_Availability(INVALID_PASSWORD, false);

                        case "general":
                            return new Input_Availability(GENERAL_ERROR, false);
                    }
                }
            }

            return new Input_Availability(GENERAL_ERROR, false);

        }

        /// <summary>
        /// Clearing approval makes the next CheckUsername run PickName, and with it the server
        /// check, again.
        /// </summary>
        public void UsernameChanged()
        {
            _usernameApproved = false;
        }

        /// <summary>
        /// Clearing approval makes the next CreateAccount in the view run PickPassword again.
        /// </summary>
        public void PasswordChanged()
        {
            _passwordApproved = false;
        }

        /// <summary>
        /// An already approved name returns Available with a null message and no further checks.
        /// Otherwise PickName decides, and its null-message result means a server reply is pending.
        /// </summary>
        public Input_Availability CheckUsername(string username)
        {
            if (_usernameApproved) return new Input_Availability(null, true);
            return PickName(username);
        }


        /// <summary>
        /// Runs local password rules in order, and the first rule that fails decides the message. A
        /// password that passes all of them sets _passwordApproved. Nothing is sent to the server
        /// here.
        /// </summary>
        public Input_Availability PickPassword(string inputFieldText)
        {
            // Stored before the checks, so even a refused password becomes the current one.
            _currentPassword = inputFieldText;

            if (inputFieldText.Length < MIN_CHARS_IN_USERNAME)
            {
                return new Input_Availability(PASSWORD_TOO_SHORT, false);
            }

            if (!Verification.IncludesAlphaChars(inputFieldText) ||
                Verification.GetDigitCount(inputFieldText) == 0)
            {
                return new Input_Availability(PASSWORD_ALPHANUMERIC, false);
            }

            if (inputFieldText.Length < MIN_CHARS_IN_USERNAME)
            {
                return new Input_Availability(PASSWORD_TOO_SHORT, false);
            }

            // The comparison ignores case and works in both directions. With the name "shoko387",
            // both "Shoko387x" and the shorter "ko38" are refused.
            if (inputFieldText.ToLower().Contains(_currentName.ToLower()) ||
                _currentName.ToLower().Contains(inputFieldText.ToLower()))
            {
                return new Input_Availability(USERNAME_PASSWORD_IDENTICAL, false);
            }

            if (inputFieldText.ToLower().Equals(_currentName.ToLower()))
            {
                return new Input_Availability(USERNAME_PASSWORD_IDENTICAL, false);
            }

            // "123" anywhere in the text is refused, e.g. "cat1234".
            if (inputFieldText.Contains("123"))
            {
                return new Input_Availability(EASY_PASSWORD, false);
            }

            _passwordApproved = true;
            return new Input_Availability(null, true);
        }


        /// <summary>
        /// Stores the name, clears approval, and runs the local rules in order. A name in the
        /// occupied list is refused and one in the accepted list is approved at once. Anything else
        /// is sent to the server, and the result is a null message with Available false, telling
        /// the view to wait for RegisteredNameResponse.
        /// </summary>
        public Input_Availability PickName(string inputFieldText)
        {
            // The later server reply is credited to this field. If PickName runs again before the
            // reply arrives, the reply applies to the newer name.
            _currentName = inputFieldText;
            _usernameApproved = false;

            if (inputFieldText.Length < MIN_CHARS_IN_USERNAME)
            {
                return new Input_Availability(USERNAME_TOO_SHORT, false);
            }

            if (!Verification.IncludesAlphaChars(inputFieldText))
            {
                return new Input_Availability(MUST_CONTAIN_ALPHA, false);
            }

            if (Verification.GetDigitCount(inputFieldText) > MAX_DIGITS_IN_USERNAME)
            {
                return new Input_Availability(MAX_DIGITS_IN_USERNAME_ERROR, false);
            }

            // The occupied list is checked before the accepted one, so a name found in both is
            // refused.
            if (FindInOccupied(inputFieldText))
            {
                return new Input_Availability(CHANGE_USERNAME, false);
            }

            if (FindInAccepted(inputFieldText))
            {
                _usernameApproved = true;
                return new Input_Availability(string.Empty, true);
            }

            // When logged in, the check is sent now. Otherwise a temporary user is connected first
            // and the check goes out from its callback. In both cases the answer arrives through
            // RegisteredNameResponse.
            if(Object_Mapper.FindObjectOfType<Temp_Connection_Handler>().IsLoggedIn())
            {
                CheckUsernameAvailability();
            }
            else
            {
                Object_Mapper.FindObjectOfType<Temp_Connection_Handler>().ConnectToTempUser(() => CheckUsernameAvailability());
            }

            return new Input_Availability(null, false);
        }

        /// <summary>
        /// Reads _currentName when it runs. When sent from the connection callback, that is the
        /// value at callback time, not at PickName time.
        /// </summary>
        private void CheckUsernameAvailability()
        {
            Hashtable hash = new Hashtable()
                            {
                                { "name",_currentName }
                            };

            Get.SendExtension("rg_chkName", hash, "ExtManager", "json");
        }

        /// <summary>
        /// A password the server already refused is not sent again and gets its message at once;
        /// otherwise the null message tells the view the answer will arrive in RegisterUserResponse.
        /// </summary>
        public Input_Availability RegisterNewUser(string password)
        {
            if (_rejectedPasswords != null && _rejectedPasswords.Contains(password))
            {
                Debug.LogError("password is in rejected list");
                return new Input_Availability(INVALID_PASSWORD, false);
            }

            // Stored so that RegisterUserResponse can record this exact text if the server blames
            // it.
            _currentPassword = password;

            Hashtable hash = new Hashtable()
                            {
                                { "name",_currentName },
                                { "pwd",_currentPassword },
                                { "color",100 }
                            };

            // Player and device IDs are attached only when a player ID exists.
            if(General.PLAYER_ID != null)
            {
                hash.Add("pId", General.PLAYER_ID);
                hash.Add("dId", General.DEVICE_ID);
            }

            Get.SendExtension("rg_details", hash, "ExtManager", "json");
            // A null message tells the view a request is in flight. The outcome comes through
            // RegisterUserResponse.
            return new Input_Availability(null, false);
        }


        /// <summary>
        /// Handles the "rg_gPwd" reply. "p" is a comma-separated list appended to the cache, and
        /// the method then returns a random cached password. If "p" is missing and the cache is
        /// still null, SuggestPassword sends another request and the result is null.
        /// </summary>
        public string SuggestedPasswordResponse(object jsonDataObject)
        {
            JsonData jsonData = jsonDataObject as JsonData;
            if (jsonData == null)
            {
                Debug.LogError("Wrong parameter type for SuggestedPasswordResponse!");
                return null;
            }

            if (jsonData["p"] != null)
            {
                string[] suggested = ((string)jsonData["p"]).Split(',');
                for (int i = 0; i < suggested.Length; i++)
                {
                    if (_suggestedPasswords == null)
                    {
                        _suggestedPasswords = new List<string>();
                    }
                    _suggestedPasswords.Add(suggested[i]);
                }
            }

            return SuggestPassword();
        }


        /// <summary>
        /// Returns null while no cache exists, after requesting one. Split always yields at least
        /// one element, so a created list is never empty. Random.Range with int bounds excludes the
        /// maximum, so with 3 entries the index is 0, 1 or 2.
        /// </summary>
        public string SuggestPassword()
        {
            if (_suggestedPasswords == null)
            {
                if(Object_Mapper.FindObjectOfType<Temp_Connection_Handler>().IsLoggedIn())
                {
                    GeneratePassword();
                }
                else
                {
                    Object_Mapper.FindObjectOfType<Temp_Connection_Handler>().ConnectToTempUser(() => GeneratePassword());
                }

                return null;
            }

            var index = UnityEngine.Random.Range(0, _suggestedPasswords.Count);
            return _suggestedPasswords[index];
        }

        /// <summary>
        /// Handles the "rg_gNames" reply. "n" holds comma-separated entries of the form
        /// prefix@suffix|suffix. For example, "Blue@Cat|Dog" becomes the key "Blue" with the
        /// suffixes ["Cat","Dog"]. The map is rebuilt from scratch, and the result is a fresh
        /// random suggestion.
        /// </summary>
        public string SuggestedNameResponse(object jsonDataObject)
        {
            JsonData jsonData = jsonDataObject as JsonData;
            if (jsonData == null)
            {
                Debug.LogError("Wrong parameter type for SuggestedNameResponse!");
                return null;
            }

            _suggestedNames = new Dictionary<string, List<string>>();
            if (jsonData["n"] != null)
            {
                string[] suggested = ((string)jsonData["n"]).Split(',');
                foreach (string name in suggested)
                {
                    string[] wordPro = name.Split('@');
                    List<string> suffixes = new List<string>();
                    string[] words = wordPro[1].Split('|');
                    for (int j = 0; j < words.Length; j++)
                    {
                        suffixes.Add(words[j]);
                    }
                    _suggestedNames.Add(wordPro[0], suffixes);
                }
            }

            return SuggestUsername();
        }


        /// <summary>
        /// Returns null while no map exists, after requesting one. Otherwise the prefix and suffix
        /// are chosen independently. With {"Blue":["Cat","Dog"],"Red":["Fox"]}, prefix index 0 and
        /// suffix index 1 give "BlueDog". ElementAt follows the dictionary's enumeration order.
        /// </summary>
        public string SuggestUsername()
        {
            if (_suggestedNames == null)
            {
                if(Object_Mapper.FindObjectOfType<Temp_Connection_Handler>().IsLoggedIn())
                {
                    GenerateUsername();
                }
                else
                {
                    Object_Mapper.FindObjectOfType<Temp_Connection_Handler>().ConnectToTempUser(() => GenerateUsername());
                }

                return null;
            }

            var prefixIndex = UnityEngine.Random.Range(0, _suggestedNames.Count);
            var suffixIndex =
                UnityEngine.Random.Range(0, _suggestedNames.ElementAt(prefixIndex).Value.Count);

            return _suggestedNames.ElementAt(prefixIndex).Key + _suggestedNames.ElementAt(prefixIndex).Value[suffixIndex];
        }

        /// <summary>
        /// Sends a request with no parameters. The view routes the "rg_gNames_res" reply to
        /// SuggestedNameResponse.
        /// </summary>
        private void GenerateUsername()
        {
            Get.SendExtension("rg_gNames", null, "ExtManager", "json");
        }

        /// <summary>
        /// Sends a request with no parameters. The view routes the "rg_gPwd_res" reply to
        /// SuggestedPasswordResponse.
        /// </summary>
        private void GeneratePassword()
        {
            Get.SendExtension("rg_gPwd", null, "ExtManager", "json");
        }

        /// <summary>
        /// Replaces every "X" in the template with the current name as wrapped by
        /// RichText.BoldText.
        /// </summary>
        public string GetHelloMessage()
        {
            return _helloMessage.Replace("X", RichText.BoldText(_currentName));
        }
    }
}
