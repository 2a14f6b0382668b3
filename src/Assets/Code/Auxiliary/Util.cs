using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Assets.Code.Network;
using SmartFoxClientAPI.Data;
using UnityEngine;

namespace Assets.Code.Auxiliary
{
    /// <summary>
    /// Shared helpers: text, colours, hashing, hosts and small app-wide actions.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// True when the device language is Hebrew; the texts then use their Hebrew version.
        /// </summary>
        public static bool IsGameHebrewLanguage()
        {
            return Application.systemLanguage == SystemLanguage.Hebrew;
        }

        public static class Text
        {
            private const char FIRST_HEBREW_LETTER = 'א';
            private const char LAST_HEBREW_LETTER = 'ת';

            /// <summary>
            /// Moves a final '?' to the start of text that contains Hebrew, where right-to-left
            /// display shows it at the end; other text is returned unchanged.
            /// </summary>
            public static string ChangeQuestionMarkPosition(string text)
            {
                if (string.IsNullOrEmpty(text) || !ContainsHebrewLetters(text))
                {
                    return text;
                }

                var trimmed = text.TrimEnd();
                if (!trimmed.EndsWith("?"))
                {
                    return text;
                }

                var withoutMarks = trimmed.TrimEnd('?');
                return new string('?', trimmed.Length - withoutMarks.Length) + withoutMarks;
            }

            /// <summary>
            /// True when the name is the logged-in player's (case and outer spaces ignored).
            /// </summary>
            public static bool IsThisMe(string userName)
            {
                var myself = Globals.Player.Myself;
                return myself != null && AreUsersTheSame(userName, myself.UserName);
            }

            /// <summary>
            /// Compares two user names ignoring case and outer spaces; a null name matches nothing.
            /// </summary>
            public static bool AreUsersTheSame(string firstUserName, string secondUserName)
            {
                if (firstUserName == null || secondUserName == null)
                {
                    return false;
                }
                return string.Equals(firstUserName.Trim(), secondUserName.Trim(), StringComparison.OrdinalIgnoreCase);
            }

            /// <summary>
            /// True when the text has at least one Hebrew letter (א to ת).
            /// </summary>
            public static bool ContainsHebrewLetters(string text)
            {
                return text != null && text.Any(c => c >= FIRST_HEBREW_LETTER && c <= LAST_HEBREW_LETTER);
            }

            /// <summary>
            /// Logs the message ("error", "warning", anything else as a plain line) and keeps it in
            /// the debug panel's log while that is on.
            /// </summary>
            public static void DebugMessage(string type, string message)
            {
                if (Globals.General.ENABLE_LOG)
                {
                    Globals.General.LOG.Add(type + ": " + message);
                }

                switch (type)
                {
                    case "error":
                        Debug.LogError(message);
                        break;
                    case "warning":
                        Debug.LogWarning(message);
                        break;
                    default:
                        Debug.Log(message);
                        break;
                }
            }

        }

        public static class Colors
        {
            /// <summary>
            /// The colour of a player without an equipped colour.
            /// </summary>
            private const int DEFAULT_COLOR_ID = 100;

            private static readonly Colors_Pallete Pallete = new Colors_Pallete();

            /// <summary>
            /// "FFCE00" (or "#FFCE00", "0xFFCE00") as an opaque colour, or with the given alpha.
            /// </summary>
            public static Color HexToColor(string hex, byte alpha = 255)
            {
                return Colors_Pallete.HexToColor(hex.TrimStart('#'), alpha);
            }

            /// <summary>
            /// The avatar colour of a colour id; an unknown id gives Color.clear.
            /// </summary>
            public static Color GetSolmevikColor(int colorId)
            {
                return Pallete.GetSolmevikColor(colorId);
            }

            /// <summary>
            /// The avatar colour that the user has equipped (user variable "e"), 100 when unset.
            /// </summary>
            public static Color GetSolmevikColor(User user)
            {
                if (user == null)
                {
                    return GetSolmevikColor(DEFAULT_COLOR_ID);
                }
                return GetSolmevikColor(user.GetUserEquipped().Color ?? DEFAULT_COLOR_ID);
            }

            /// <summary>
            /// Wraps the text in a rich-text colour tag, so ("78FFF1", "x") gives
            /// "&lt;color=#78FFF1&gt;x&lt;/color&gt;".
            /// </summary>
            public static string ChangeTextColor(string hex, string text)
            {
                return "<color=#" + hex.TrimStart('#') + ">" + text + "</color>";
            }
        }

        public static class Crypto
        {
            /// <summary>
            /// Lower-case hex MD5 of the text's bytes in the named encoding.
            /// </summary>
            public static string GetMD5HashString(string text, string encoding = "utf-8")
            {
                return ToHex(MD5.HashData(Encoding.GetEncoding(encoding).GetBytes(text)));
            }

            /// <summary>
            /// Decodes Base64 text into a string in the named encoding.
            /// </summary>
            public static string Base64Decode(string base64, string encoding = "utf-8")
            {
                return Encoding.GetEncoding(encoding).GetString(Convert.FromBase64String(base64));
            }

            private static string ToHex(byte[] hash)
            {
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static class Internet
        {
            /// <summary>
            /// The server host from the servers setting, which also serves the question audio,
            /// pictures and error reports.
            /// </summary>
            public static string GetHost()
            {
                return Comm.InitialHost;
            }
        }

        public static class Common
        {
            public static void OpenURL(string url)
            {
                Application.OpenURL(url);
            }

            /// <summary>
            /// Opens the subscription page, tagged with where it was opened from.
            /// </summary>
            public static void Subscribe(string source)
            {
                OpenURL(Globals.Urls.SUBSCRIBE + source);
            }
        }
    }
}
