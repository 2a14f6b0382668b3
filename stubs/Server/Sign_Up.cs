// Part of the game's server stand-in (see Program.cs): sign-up, as the login scene's
// Register_Controller asks for it on its "temp_room" connection.
//   rg_chkName {name}              → rg_chkName_res {res:"ok"}, or {err} with err one of nameTooShort,
//                                    nameInvalid (over 10 characters, or not letters and digits),
//                                    nameNonAlpha (no letter), nameTooDigitized (over 5 digits),
//                                    nameFailedCensor (holds a word of zone.txt's censor line), or
//                                    nameTaken with suggest: three free names made from it
//   rg_gNames {}                   → rg_gNames_res {n:"PREFIX@SUFFIX|SUFFIX,..."}: zone.txt's names
//                                    line, without the names that are taken
//   rg_gPwd {}                     → rg_gPwd_res {p:"PWD,PWD,..."}: five random passwords
//   rg_details {name, pwd, color}  → rg_details_res {res:"ok"}: the user is added to users.txt (rank 1,
//                                    no coins, colour as given); or {err}: a name error (a taken name:
//                                    nameInvalid), passwordTooShort, passwordInvalid (not letters
//                                    and digits), passwordNotAlphaNumeric (no letter or no digit),
//                                    userNamePasswordTheSame (one holds the other)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace Server_Stand_In
{
    public static class Sign_Up
    {
        private static bool IsLetter(char c) => char.IsAsciiLetter(c) || (c >= 'א' && c <= 'ת');

        private static bool Taken(Zone zone, string name) =>
            zone.Users.Any(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Why the name can't be a new user's name (taken aside), or null.</summary>
        public static string NameError(Zone zone, string name)
        {
            if (name.Length < 4) return "nameTooShort";
            if (name.Length > 10 || !name.All(c => IsLetter(c) || char.IsAsciiDigit(c))) return "nameInvalid";
            if (!name.Any(IsLetter)) return "nameNonAlpha";
            if (name.Count(char.IsAsciiDigit) > 5) return "nameTooDigitized";
            if (zone.Settings.Censor.Any(w => name.Contains(w, StringComparison.OrdinalIgnoreCase))) return "nameFailedCensor";
            return null;
        }

        private static bool Free(Zone zone, string name) => NameError(zone, name) == null && !Taken(zone, name);

        public static void CheckName(Request r)
        {
            var name = r.Str("name") ?? "";
            var error = NameError(r.Zone, name);
            if (error != null)
            {
                r.Reply("rg_chkName_res", new JsonObject { ["err"] = error });
                return;
            }
            if (!Taken(r.Zone, name))
            {
                r.Reply("rg_chkName_res", new JsonObject { ["res"] = "ok" });
                return;
            }
            var suggest = new List<string>();
            var stem = name.Length > 8 ? name.Substring(0, 8) : name;
            for (int tries = 0; tries < 100 && suggest.Count < 3; tries++)
            {
                var other = stem + RandomNumberGenerator.GetInt32(10, 100);
                if (Free(r.Zone, other) && !suggest.Contains(other)) suggest.Add(other);
            }
            r.Reply("rg_chkName_res", new JsonObject { ["err"] = "nameTaken", ["suggest"] = string.Join(",", suggest) });
        }

        public static void SuggestNames(Request r)
        {
            var entries = new List<string>();
            foreach (var entry in r.Zone.Settings.Names)
            {
                var at = entry.IndexOf('@');
                var prefix = entry.Substring(0, at);
                var suffixes = entry.Substring(at + 1).Split('|').Where(s => Free(r.Zone, prefix + s)).ToList();
                if (suffixes.Count > 0) entries.Add(prefix + "@" + string.Join("|", suffixes));
            }
            r.Reply("rg_gNames_res", new JsonObject { ["n"] = string.Join(",", entries) });
        }

        public static void SuggestPasswords(Request r)
        {
            const string letters = "abcdefghkmnprstuvwxyz";
            var passwords = new List<string>();
            while (passwords.Count < 5)
            {
                var word = new string(Enumerable.Range(0, 4).Select(_ => letters[RandomNumberGenerator.GetInt32(letters.Length)]).ToArray())
                    + RandomNumberGenerator.GetInt32(100, 1000);
                if (!word.Contains("123")) passwords.Add(word);
            }
            r.Reply("rg_gPwd_res", new JsonObject { ["p"] = string.Join(",", passwords) });
        }

        public static string PasswordError(string name, string password)
        {
            if (password.Length < 4) return "passwordTooShort";
            if (!password.All(c => IsLetter(c) || char.IsAsciiDigit(c))) return "passwordInvalid";
            if (!password.Any(IsLetter) || !password.Any(char.IsAsciiDigit)) return "passwordNotAlphaNumeric";
            if (password.Contains(name, StringComparison.OrdinalIgnoreCase) || name.Contains(password, StringComparison.OrdinalIgnoreCase))
                return "userNamePasswordTheSame";
            return null;
        }

        public static void CreateUser(Request r)
        {
            var name = r.Str("name") ?? "";
            var password = r.Str("pwd") ?? "";
            var error = NameError(r.Zone, name) ?? (Taken(r.Zone, name) ? "nameInvalid" : null) ?? PasswordError(name, password);
            if (error != null)
            {
                Log.Line(r.User + ": sign-up of '" + name + "' refused: " + error);
                r.Reply("rg_details_res", new JsonObject { ["err"] = error });
                return;
            }
            var id = r.Zone.Users.Select(u => Json.Number(u.Variables.GetValueOrDefault("i"), 100)).DefaultIfEmpty(100).Max() + 1;
            var color = Json.Int(r.Data, "color", 100);
            var line = name + " " + password + " var.i=" + id + " var.r=1 var.o=0 var.e=" + color + " c=0";
            var record = Data_Files.ReadUser(line);
            r.Zone.Users.Add(record);
            if (r.Zone.UsersFile != null) File.AppendAllText(r.Zone.UsersFile, line + "\n");
            Log.Line(r.User + ": signed up '" + name + "' (id " + id + ")");
            r.Reply("rg_details_res", new JsonObject { ["res"] = "ok" });
        }
    }
}
