// Part of the game's server stand-in (see Program.cs): random keys and the zone's custom login, as
// the client's Comm.Login and the login scripts (Login_Page, Connect_To_Server, Login_Controller)
// drive and read them.
//
// The client sends the name "[<hash>_<device>]_src5_<user>", where hash is the lower-case MD5 hex of
// device + device[0] + device[last] + "SALT_PLACEHOLDER"; the hash is checked. Then by <user>:
//   "temp_room"  a connection for the login screens: answer temp_ok, then the room list.
//   "TEMP_USER"  a guest: answer logOK {name: "guestN"}, then the room list; user variable guest=true.
//                logOK and login_res carry the competition of zone.txt (see Competition).
//   otherwise    a registered user of users.txt (name case does not matter). The password sent is
//                SHA-256 (lower-case hex, UTF-8) of random key + the password lower-cased with final
//                Hebrew letters made plain (ך→כ ם→מ ן→נ ף→פ ץ→צ). Answer login_res with the user's
//                fields (c, sC, sK default to 0; dailyb only at the day's first login), then the
//                room list; the user gets its var.*
//                variables. A wrong name or password: login_res {res:"incorrect"}; a user already
//                logged in elsewhere: login_res {res:"alreadyLogin"}; a bad name or zone:
//                login_res {res:"general"}. A user whose line in users.txt sets res (membersOnly,
//                banned, banned_for_ever, full...) gets login_res {res, info} with its info, and
//                is not logged in.
// A new login on a connection that is logged in replaces the old identity once the new one passes.
// No room is joined: the client asks for the lobby (ExtManager "multi_joinLobby", Extensions.cs).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Server_Stand_In
{
    public static class Login
    {
        private const string Marker = "]_src5_";
        private static int _guests;

        public static string NewKey()
        {
            const string letters = "abcdefghijklmnopqrstuvwxyz0123456789";
            var bytes = RandomNumberGenerator.GetBytes(16);
            return new string(bytes.Select(b => letters[b % letters.Length]).ToArray());
        }

        public static void Handle(Zone zone, Session s, string zoneName, string fullName, string password)
        {
            if (zoneName != zone.Name)
            {
                Refuse(zone, s, "general", "zone '" + zoneName + "' does not exist");
                return;
            }
            int mark = fullName.IndexOf(Marker, StringComparison.Ordinal);
            int under = fullName.IndexOf('_');
            if (!fullName.StartsWith("[", StringComparison.Ordinal) || mark < 0 || under < 0 || under > mark)
            {
                Refuse(zone, s, "general", "malformed login name '" + fullName + "'");
                return;
            }
            var hash = fullName.Substring(1, under - 1);
            var device = fullName.Substring(under + 1, mark - under - 1);
            var user = fullName.Substring(mark + Marker.Length);
            if (device.Length == 0 || !string.Equals(hash, DeviceHash(device), StringComparison.OrdinalIgnoreCase))
            {
                Refuse(zone, s, "general", "device hash does not match device '" + device + "'");
                return;
            }

            if (user == "temp_room")
            {
                Start(zone, s, "temp_" + s.Id, device);
                s.IsTemp = true;
                Log.Line(s + " logged in for the login screens");
                zone.SendExtension(s, "temp_ok");
                zone.SendRoomList(s);
                return;
            }

            if (user == "TEMP_USER")
            {
                Guest(zone, s, device);
                return;
            }

            var record = zone.Users.FirstOrDefault(u => string.Equals(u.Name, user, StringComparison.OrdinalIgnoreCase));
            if (record == null || s.RandomKey == null
                || !string.Equals(password, PasswordHash(s.RandomKey, record.Password), StringComparison.OrdinalIgnoreCase))
            {
                Refuse(zone, s, "incorrect", record == null ? "no user '" + user + "'" : s.RandomKey == null ? "no random key asked" : "wrong password for '" + user + "'");
                return;
            }
            var other = zone.FindUser(record.Name);
            if (other != null && other != s)
            {
                Refuse(zone, s, "alreadyLogin", "'" + record.Name + "' is already logged in");
                return;
            }
            if (record.Fields.TryGetValue("res", out var res))
            {
                Refuse(zone, s, res.ToString(), "users.txt refuses '" + record.Name + "'", record.Fields.TryGetValue("info", out var info) ? info : null);
                return;
            }
            Start(zone, s, record.Name.ToLowerInvariant(), device);
            s.Record = record;
            foreach (var pair in record.Variables) s.Variables[pair.Key] = pair.Value.DeepClone();
            var answer = new JsonObject { ["c"] = 0, ["sC"] = 0, ["sK"] = 0 };
            foreach (var pair in record.Fields) answer[pair.Key] = pair.Value.DeepClone();
            // The daily bonus (dailyb) comes with the day's first login only.
            if (record.BonusDay == DateTime.Today) answer.Remove("dailyb");
            else if (answer["dailyb"] != null) record.BonusDay = DateTime.Today;
            Log.Line(s + " logged in");
            zone.SendExtension(s, "login_res", Competition(zone, answer));
            Lobby_Coins.LoggedIn(zone, s); // what waits for the user: mikcash timer, spin, mikboxes, prize
            zone.SendRoomList(s);
        }

        /// <summary>Logs the connection in as a new guest: logOK, then the room list.</summary>
        public static void Guest(Zone zone, Session s, string device)
        {
            Start(zone, s, "guest" + (++_guests), device);
            s.IsGuest = true;
            s.Variables["guest"] = true;
            Log.Line(s + " logged in as a guest");
            zone.SendExtension(s, "logOK", Competition(zone, new JsonObject { ["name"] = s.Name }));
            zone.SendRoomList(s);
        }

        /// <summary>
        /// The competition of zone.txt, as the login answers carry it: before it, WKComing (minutes
        /// to its start), WKstart and WKend; during it, WKActive (minutes to its end) and both
        /// dates; after it, DFCO.
        /// </summary>
        private static JsonObject Competition(Zone zone, JsonObject answer)
        {
            var start = zone.Settings.CompetitionStart;
            var end = zone.Settings.CompetitionEnd;
            if (start == null || end == null) return answer;
            var now = DateTime.Now;
            if (now >= end) answer["DFCO"] = 1;
            else
            {
                answer[now < start ? "WKComing" : "WKActive"] = (int)Math.Ceiling(((now < start ? start : end).Value - now).TotalMinutes);
                answer["WKstart"] = start.Value.ToString("dd/MM/yyyy HH:mm");
                answer["WKend"] = end.Value.ToString("dd/MM/yyyy HH:mm");
            }
            return answer;
        }

        /// <summary>Drops the connection's old identity, if any, and logs it in under this name.</summary>
        private static void Start(Zone zone, Session s, string name, string device)
        {
            if (s.LoggedIn) zone.LogOut(s, true);
            s.LoggedIn = true;
            s.Name = name;
            s.Device = device;
            s.Send(Json.Message("me", ("id", s.Id), ("name", name)));
        }

        private static void Refuse(Zone zone, Session s, string res, string why, JsonNode info = null)
        {
            Log.Line(s + ": login refused (" + res + "): " + why);
            var answer = new JsonObject { ["res"] = res };
            if (info != null) answer["info"] = info.DeepClone();
            zone.SendExtension(s, "login_res", Competition(zone, answer));
        }

        public static string DeviceHash(string device) =>
            Hex(MD5.HashData(Encoding.UTF8.GetBytes(device + device[0] + device[device.Length - 1] + "SALT_PLACEHOLDER")));

        public static string PasswordHash(string key, string password) =>
            Hex(SHA256.HashData(Encoding.UTF8.GetBytes(key + PlainHebrew(password.ToLowerInvariant()))));

        /// <summary>Final Hebrew letters made plain, as the client's Text.FixHebrewCharacters.</summary>
        public static string PlainHebrew(string text) =>
            text.Replace('ך', 'כ').Replace('ם', 'מ').Replace('ן', 'נ').Replace('ף', 'פ').Replace('ץ', 'צ');

        private static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();
    }
}
