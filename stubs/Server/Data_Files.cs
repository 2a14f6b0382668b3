// Part of the game's server stand-in (see Program.cs): reads the plain data files of Data/.
//   users.txt: NAME PASSWORD [KEY=VALUE ...]   (one registered user a line)
//   zone.txt:  zone NAME / room NAME [max=N] [game] [limbo] [private] [pass=P] [var.KEY=VALUE ...] /
//              names PREFIX@SUFFIX|SUFFIX ... / censor WORD ... / competition START END
// '#' starts a comment line. A VALUE is a number if it reads as one, true/false a boolean, "quoted"
// always a string (quotes removed), anything else a string. Values hold no spaces.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json.Nodes;

namespace Server_Stand_In
{
    public sealed class User_Record
    {
        public string Name;
        public string Password;
        /// <summary>var.KEY=VALUE: the user's SmartFox user variables once logged in (i, r, o, e…).</summary>
        public readonly Dictionary<string, JsonNode> Variables = new Dictionary<string, JsonNode>();
        /// <summary>Other KEY=VALUE: fields of the login answer (login_res: c, sC, sK, d, inv…).</summary>
        public readonly Dictionary<string, JsonNode> Fields = new Dictionary<string, JsonNode>();
        /// <summary>The day that the user last got its daily bonus (dailyb) with a login.</summary>
        public DateTime BonusDay;
    }

    public sealed class Zone_Settings
    {
        public string Name = "AppTriviaYork";
        public readonly List<Room> Rooms = new List<Room>();
        /// <summary>What sign-up suggests as names: PREFIX@SUFFIX|SUFFIX... (Sign_Up.cs).</summary>
        public readonly List<string> Names = new List<string>();
        /// <summary>Words that no new user name and no chat line may hold.</summary>
        public readonly List<string> Censor = new List<string>();
        /// <summary>The weekly competition's start and end (local time), if zone.txt names one.</summary>
        public DateTime? CompetitionStart, CompetitionEnd;
    }

    public static class Data_Files
    {
        public static List<User_Record> ReadUsers(string path)
        {
            var users = new List<User_Record>();
            int number = 0;
            foreach (var raw in File.ReadAllLines(path))
            {
                number++;
                if (Words(raw).Length > 0) users.Add(ReadUser(raw, path, number));
            }
            return users;
        }

        /// <summary>One line of users.txt.</summary>
        public static User_Record ReadUser(string line, string path = "users.txt", int number = 1)
        {
            var words = Words(line);
            if (words.Length < 2) throw new FormatException(path + ":" + number + ": NAME PASSWORD expected");
            var user = new User_Record { Name = words[0], Password = words[1] };
            for (int i = 2; i < words.Length; i++)
            {
                var (key, value) = Pair(words[i], path, number);
                if (key.StartsWith("var.", StringComparison.Ordinal)) user.Variables[key.Substring(4)] = value;
                else user.Fields[key] = value;
            }
            return user;
        }

        public static Zone_Settings ReadZone(string path)
        {
            var zone = new Zone_Settings();
            int number = 0;
            foreach (var raw in File.ReadAllLines(path))
            {
                number++;
                var words = Words(raw);
                if (words.Length == 0) continue;
                if (words[0] == "zone" && words.Length == 2) zone.Name = words[1];
                else if (words[0] == "names") zone.Names.AddRange(words[1..]);
                else if (words[0] == "censor") zone.Censor.AddRange(words[1..]);
                else if (words[0] == "competition" && words.Length == 3)
                {
                    zone.CompetitionStart = DateTime.Parse(words[1], CultureInfo.InvariantCulture);
                    zone.CompetitionEnd = DateTime.Parse(words[2], CultureInfo.InvariantCulture);
                }
                else if (words[0] == "room" && words.Length >= 2)
                {
                    var room = new Room { Name = words[1], Static = true };
                    for (int i = 2; i < words.Length; i++)
                    {
                        switch (words[i])
                        {
                            case "game": room.IsGame = true; continue;
                            case "limbo": room.IsLimbo = true; continue;
                            case "private": room.IsPrivate = true; continue;
                        }
                        var (key, value) = Pair(words[i], path, number);
                        if (key == "max") room.MaxUsers = (int)value.GetValue<long>();
                        else if (key == "pass") room.Password = value.ToString();
                        else if (key.StartsWith("var.", StringComparison.Ordinal)) room.Variables[key.Substring(4)] = value;
                        else throw new FormatException(path + ":" + number + ": unknown room setting " + key);
                    }
                    zone.Rooms.Add(room);
                }
                else throw new FormatException(path + ":" + number + ": 'zone', 'room', 'names', 'censor' or 'competition' expected");
            }
            return zone;
        }

        private static string[] Words(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal)) return Array.Empty<string>();
            return line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        private static (string, JsonNode) Pair(string word, string path, int number)
        {
            int eq = word.IndexOf('=');
            if (eq <= 0) throw new FormatException(path + ":" + number + ": KEY=VALUE expected, not " + word);
            return (word.Substring(0, eq), Value(word.Substring(eq + 1)));
        }

        public static JsonNode Value(string text)
        {
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"') return JsonValue.Create(text.Substring(1, text.Length - 2));
            if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var l)) return JsonValue.Create(l);
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return JsonValue.Create(d);
            if (text == "true") return JsonValue.Create(true);
            if (text == "false") return JsonValue.Create(false);
            return JsonValue.Create(text);
        }
    }
}
