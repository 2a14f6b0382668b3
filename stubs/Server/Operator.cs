// Part of the game's server stand-in (see Program.cs): the operator's console, one command a line.
//   admin TEXT       an admin message (onAdminMessage) to every connected client
//   kick USER        the admin message "You are being kicked!" to that user, then its connection closes
//   restart SECONDS  a restart notice to every logged-in user: extension response
//                    {"_cmd":"restart","info":"SECONDS"} (as the client's Server_Restart reads it)
//   logout USER      the extension response {"_cmd":"logout","platform":"3"} (another device logged
//                    in as the user: Logged_Out), then the user is logged out
//   popup USER TEXT  a server exception's popup, {"_cmd":"popup","id":1003,"str1":TEXT}
//   object USER KEY=VALUE ...  an object (onObjectReceived) to that user, from no one (a VALUE as in
//                    users.txt)
//   users, rooms     list who is logged in / the rooms and who is in them
//   help, quit
// When the input closes the server keeps running until it is killed.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Server_Stand_In
{
    public static class Operator
    {
        public const string KickMessage = "You are being kicked!";

        public static void Run(Zone zone, TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                int space = line.IndexOf(' ');
                var command = space < 0 ? line : line.Substring(0, space);
                var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                try { Command(zone, command, rest); }
                catch (Exception ex) { Log.Line("operator: " + line + " failed: " + ex.Message); }
            }
        }

        private static void Command(Zone zone, string command, string rest)
        {
            switch (command)
            {
                case "admin":
                    lock (zone.Sync)
                        foreach (var s in zone.Sessions) zone.SendAdminMessage(s, rest);
                    Log.Line("admin message sent: " + rest);
                    break;
                case "kick":
                    Session user;
                    lock (zone.Sync)
                    {
                        user = zone.FindUser(rest);
                        if (user != null) zone.SendAdminMessage(user, KickMessage);
                    }
                    if (user == null) { Log.Line("kick: no user '" + rest + "' is logged in"); break; }
                    Log.Line("kicked " + user);
                    Task.Delay(1000).ContinueWith(_ => user.Close());
                    break;
                case "restart":
                    if (!int.TryParse(rest, out var seconds) || seconds < 0) { Log.Line("restart SECONDS"); break; }
                    lock (zone.Sync)
                        foreach (var s in zone.LoggedIn)
                            zone.SendExtension(s, "restart", new JsonObject { ["info"] = seconds.ToString() });
                    Log.Line("restart notice sent: " + seconds + " s");
                    break;
                case "logout":
                    lock (zone.Sync)
                    {
                        user = zone.FindUser(rest);
                        if (user == null) { Log.Line("logout: no user '" + rest + "' is logged in"); break; }
                        zone.SendExtension(user, "logout", new JsonObject { ["platform"] = "3" });
                        zone.LogOut(user);
                    }
                    Log.Line("logged out " + rest);
                    break;
                case "popup":
                    var space = rest.IndexOf(' ');
                    lock (zone.Sync)
                    {
                        user = zone.FindUser(space < 0 ? rest : rest.Substring(0, space));
                        if (user == null) { Log.Line("popup: no such user"); break; }
                        zone.SendExtension(user, "popup", new JsonObject { ["id"] = 1003, ["str1"] = space < 0 ? "" : rest.Substring(space + 1) });
                    }
                    Log.Line("popup sent");
                    break;
                case "object":
                    var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var obj = new JsonObject();
                    foreach (var word in words.Skip(1).Where(w => w.IndexOf('=') > 0))
                        obj[word.Substring(0, word.IndexOf('='))] = Data_Files.Value(word.Substring(word.IndexOf('=') + 1));
                    lock (zone.Sync)
                    {
                        user = zone.FindUser(words.FirstOrDefault() ?? "");
                        if (user == null) { Log.Line("object: no such user"); break; }
                        zone.SendObject(user, obj);
                    }
                    Log.Line("object sent to " + user + ": " + obj.ToJsonString());
                    break;
                case "users":
                    lock (zone.Sync)
                        foreach (var s in zone.Sessions)
                            Log.Line(s + (s.LoggedIn ? (s.IsGuest ? " guest" : s.IsTemp ? " temp" : " registered") : " not logged in")
                                + " rooms: " + string.Join(",", s.Rooms.Select(r => r.Name)));
                    break;
                case "rooms":
                    lock (zone.Sync)
                        foreach (var r in zone.Rooms)
                            Log.Line(r + " " + r.Users.Count + "/" + r.MaxUsers + ": " + string.Join(", ", r.Users.Select(u => u.Name)));
                    break;
                case "help":
                    Log.Line("commands: admin TEXT | kick USER | restart SECONDS | logout USER | popup USER TEXT | object USER KEY=VALUE ... | users | rooms | quit");
                    break;
                case "quit":
                    Log.Line("quitting");
                    zone.Quit.Set();
                    break;
                default:
                    Log.Line("unknown command '" + command + "' (help lists them)");
                    break;
            }
        }
    }
}
