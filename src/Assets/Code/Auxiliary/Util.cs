using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Assets.Code.Network;
using SmartFoxClientAPI.Data;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Auxiliary
{
    /// <summary>
    /// Shared helpers: text, colours, hashing, hosts and small app-wide actions.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Game rooms are created as "apptrivia" plus the creator's database id, or a guest's name.
        /// </summary>
        private const string GAME_ROOM_PREFIX = "apptrivia";

        private static readonly JsonSerializerOptions SerializerOptions = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// True when the device language is Hebrew; the texts then use their Hebrew version.
        /// </summary>
        public static bool IsGameHebrewLanguage()
        {
            return Application.systemLanguage == SystemLanguage.Hebrew;
        }

        /// <summary>
        /// The id in the current room's name: an int for a database id, the name string for a
        /// guest, null outside a room. "apptrivia_123" and "apptrivia123" both give 123.
        /// </summary>
        public static object GetRoomsPlayerId()
        {
            var room = Comm.Get.CurrentRoom;
            if (room == null || room.GetName() == null)
            {
                return null;
            }

            string id = room.GetName();
            if (id.Contains('_'))
            {
                id = id.Substring(id.LastIndexOf('_') + 1);
            }
            else if (id.StartsWith(GAME_ROOM_PREFIX, StringComparison.OrdinalIgnoreCase))
            {
                id = id.Substring(GAME_ROOM_PREFIX.Length);
            }

            if (int.TryParse(id, out int databaseId))
            {
                return databaseId;
            }
            return id;
        }

        /// <summary>
        /// Base64 of the object's JSON, public fields included.
        /// </summary>
        public static string SerializeToString<T>(T data)
        {
            var json = JsonSerializer.Serialize(data, SerializerOptions);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Reverses SerializeToString. An empty string (a missing key) gives the default value.
        /// </summary>
        public static T DeserializeFromString<T>(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return default;
            }
            var json = Encoding.UTF8.GetString(Convert.FromBase64String(data));
            return JsonSerializer.Deserialize<T>(json, SerializerOptions);
        }

        /// <summary>
        /// Extension form of Text.IsThisMe, for name.IsThisMe().
        /// </summary>
        public static bool IsThisMe(this string userName)
        {
            return Text.IsThisMe(userName);
        }

        /// <summary>
        /// Extension form of Text.AreUsersTheSame, for name.AreUsersTheSame(other).
        /// </summary>
        public static bool AreUsersTheSame(this string userName, string otherUserName)
        {
            return Text.AreUsersTheSame(userName, otherUserName);
        }

        /// <summary>
        /// Extension form of Text.ContainsEnglishLetters, for text.ContainsEnglishLetters().
        /// </summary>
        public static bool ContainsEnglishLetters(this string text)
        {
            return Text.ContainsEnglishLetters(text);
        }

        public static class Text
        {
            private const char FIRST_HEBREW_LETTER = 'א';
            private const char LAST_HEBREW_LETTER = 'ת';

            /// <summary>
            /// What each key gives on the Hebrew keyboard layout, mapped to its English letter.
            /// </summary>
            private const string HEBREW_KEYS = "/'קראטוןםפשדגכעיחלךזסבהנמצ";
            private const string ENGLISH_KEYS = "qwertyuiopasdfghjklzxcvbnm";

            private static readonly string[] Units =
            {
                "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten",
                "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen",
                "eighteen", "nineteen"
            };

            private static readonly string[] Tens =
            {
                "zero", "ten", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety"
            };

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
            /// Replaces the entities and typographic quotes that server text carries with the plain
            /// characters the fonts show; Base64 text passes through unchanged.
            /// </summary>
            public static string ReplaceIllegalChars(string text)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return text;
                }

                return text
                    .Replace("&quot;", "\"")
                    .Replace("&apos;", "'")
                    .Replace("&#39;", "'")
                    .Replace("&lt;", "<")
                    .Replace("&gt;", ">")
                    .Replace("&amp;", "&")
                    .Replace('\u201C', '"')
                    .Replace('\u201D', '"')
                    .Replace('\u05F4', '"')
                    .Replace('\u2018', '\'')
                    .Replace('\u2019', '\'')
                    .Replace('\u05F3', '\'');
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
            /// Prepares text for speech synthesis: plain characters, and the '|' line marks,
            /// line breaks and '_' blanks read as pauses between words.
            /// </summary>
            public static string FixSpeech(string text)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return text;
                }

                var fixedText = ReplaceIllegalChars(text)
                    .Replace('|', ' ')
                    .Replace('_', ' ')
                    .Replace('\r', ' ')
                    .Replace('\n', ' ');
                return string.Join(" ", fixedText.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            }

            /// <summary>
            /// Turns the Hebrew final letters (ך ם ן ף ץ) into their regular forms, as the server
            /// does before checking a password.
            /// </summary>
            public static string FixHebrewCharacters(string text)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return text;
                }

                return text
                    .Replace('ך', 'כ')
                    .Replace('ם', 'מ')
                    .Replace('ן', 'נ')
                    .Replace('ף', 'פ')
                    .Replace('ץ', 'צ');
            }

            /// <summary>
            /// Turns what was typed on the Hebrew keyboard layout into the English letters of the
            /// same keys, so "ןא" gives "it".
            /// </summary>
            public static string FixHebrewCharactersToEnglishCharacters(string text)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return text;
                }

                var builder = new StringBuilder(text.Length);
                foreach (var character in text)
                {
                    int index = HEBREW_KEYS.IndexOf(character);
                    builder.Append(index >= 0 ? ENGLISH_KEYS[index] : character);
                }
                return builder.ToString();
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

            /// <summary>
            /// Writes a whole number in English words, so "21" gives "twenty-one"; text that is not
            /// a whole number is returned unchanged.
            /// </summary>
            public static string ConvertWholeNumber(string number)
            {
                if (!long.TryParse(number, out long value))
                {
                    return number;
                }
                return NumberToWords(value);
            }

            /// <summary>
            /// True when the text has at least one Latin letter (a to z, A to Z).
            /// </summary>
            public static bool ContainsEnglishLetters(string text)
            {
                return !string.IsNullOrEmpty(text) && text.Any(c => c < 128 && char.IsLetter(c));
            }

            /// <summary>
            /// True when the text has at least one Hebrew letter (א to ת).
            /// </summary>
            public static bool ContainsHebrewLetters(string text)
            {
                return text != null && text.Any(c => c >= FIRST_HEBREW_LETTER && c <= LAST_HEBREW_LETTER);
            }

            /// <summary>
            /// One minus the edit distance over the longer length: 1 for equal strings, 0 for null
            /// or empty ones; "grey" and "gray" give 0.75.
            /// </summary>
            public static double CalculateSimilarity(string source, string target)
            {
                if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(target))
                {
                    return 0.0;
                }
                if (source == target)
                {
                    return 1.0;
                }

                var distance = new int[source.Length + 1, target.Length + 1];
                for (int i = 0; i <= source.Length; i++)
                {
                    distance[i, 0] = i;
                }
                for (int j = 0; j <= target.Length; j++)
                {
                    distance[0, j] = j;
                }
                for (int i = 1; i <= source.Length; i++)
                {
                    for (int j = 1; j <= target.Length; j++)
                    {
                        int cost = source[i - 1] == target[j - 1] ? 0 : 1;
                        distance[i, j] = Math.Min(Math.Min(distance[i - 1, j] + 1, distance[i, j - 1] + 1), distance[i - 1, j - 1] + cost);
                    }
                }

                return 1.0 - (double)distance[source.Length, target.Length] / Math.Max(source.Length, target.Length);
            }

            private static string NumberToWords(long number)
            {
                if (number == 0)
                {
                    return Units[0];
                }
                if (number < 0)
                {
                    return "minus " + NumberToWords(-number);
                }

                var words = new StringBuilder();
                AppendGroup(words, ref number, 1000000000000, "trillion");
                AppendGroup(words, ref number, 1000000000, "billion");
                AppendGroup(words, ref number, 1000000, "million");
                AppendGroup(words, ref number, 1000, "thousand");
                AppendGroup(words, ref number, 100, "hundred");

                if (number > 0)
                {
                    if (words.Length > 0)
                    {
                        words.Append("and ");
                    }
                    if (number < 20)
                    {
                        words.Append(Units[number]);
                    }
                    else
                    {
                        words.Append(Tens[number / 10]);
                        if (number % 10 > 0)
                        {
                            words.Append('-').Append(Units[number % 10]);
                        }
                    }
                }

                return words.ToString().Trim();
            }

            private static void AppendGroup(StringBuilder words, ref long number, long groupSize, string groupName)
            {
                if (number / groupSize > 0)
                {
                    words.Append(NumberToWords(number / groupSize)).Append(' ').Append(groupName).Append(' ');
                    number %= groupSize;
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
            /// The avatar colour for a colour id given as text ("105", or "105,14214" with the
            /// equipped item); an unknown id gives Color.clear.
            /// </summary>
            public static Color ChangeSolmevikColor(string colorId)
            {
                if (colorId == null || !int.TryParse(colorId.Split(',')[0], out int id))
                {
                    return Color.clear;
                }
                return GetSolmevikColor(id);
            }

            /// <summary>
            /// Tints the avatar skeleton with the colour of the given id.
            /// </summary>
            public static void ChangeSolmevikColor(SkeletonGraphic solmevik, string colorId)
            {
                if (solmevik == null)
                {
                    return;
                }
                solmevik.color = ChangeSolmevikColor(colorId);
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
            /// Lower-case hex SHA-256 of the text's bytes in the named encoding.
            /// </summary>
            public static string GetSHA256HashString(string text, string encoding = "utf-8")
            {
                return ToHex(SHA256.HashData(Encoding.GetEncoding(encoding).GetBytes(text)));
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

        public static class Vector
        {
            /// <summary>
            /// Reads "x,y" (invariant numbers) as a Vector2; anything else gives Vector2.zero.
            /// </summary>
            public static Vector2 FromString(string text)
            {
                var parts = (text ?? string.Empty).Split(',');
                if (parts.Length == 2
                    && float.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float x)
                    && float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float y))
                {
                    return new Vector2(x, y);
                }
                return Vector2.zero;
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
            /// <summary>
            /// User names that unlock every topic.
            /// </summary>
            private static readonly string[] AdminUsers = { "admin" };

            private static float _watchStart;
            private static float? _watchStop;

            public static void OpenURL(string url)
            {
                Application.OpenURL(url);
            }

            /// <summary>
            /// Starts timing; StopWatch gives the seconds since.
            /// </summary>
            public static void StartWatch()
            {
                _watchStart = Time.realtimeSinceStartup;
                _watchStop = null;
            }

            /// <summary>
            /// Stops timing and returns the seconds since StartWatch; calling it again before the
            /// next StartWatch returns the same value.
            /// </summary>
            public static float StopWatch()
            {
                if (_watchStop == null)
                {
                    _watchStop = Time.realtimeSinceStartup;
                }
                return _watchStop.Value - _watchStart;
            }

            public static bool IsAdminUser(string userName)
            {
                return AdminUsers.Any(admin => Text.AreUsersTheSame(admin, userName));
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
