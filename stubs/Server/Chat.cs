// Part of the game's server stand-in (see Program.cs): the chat, as the client's Chats_List_Panel
// reads it. A public message (the client's SendPublicMessage) is checked, then goes to everyone in
// the room as the extension response msg {sender, msg}; a canned line (msg_e {id}) goes to the
// room as msg_e {sender, id}. A refused line goes back to its sender alone as msg {err[, info]}:
//   chat_min_chars           under two letters
//   chatBlockedTomorrow      the sender's chat is blocked (users.txt cs -1 or -2, or a censor ban)
//   censor_ban_alert info N  the line holds a word of zone.txt's censor line: the first and second
//                            time (N = 1, 2); the third time the sender gets censor_ban and its
//                            chat is blocked
//   chat_floating_warning    the same line a third time in a row; from the fourth on,
//                            chat_blocked_session
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server_Stand_In
{
    public static class Chat
    {
        public static void PublicMessage(Zone zone, Session from, Room room, string text)
        {
            text = text.Trim();
            var error = Refusal(zone, from, text);
            if (error == "censor_ban")
            {
                Log.Line(from + ": chat banned for censored words");
                zone.SendExtension(from, "censor_ban");
                return;
            }
            if (error != null)
            {
                Log.Line(from + ": chat line refused (" + error + "): " + text);
                var refusal = new JsonObject { ["err"] = error };
                if (error == "censor_ban_alert") refusal["info"] = from.CensorStrikes.ToString();
                zone.SendExtension(from, "msg", refusal);
                return;
            }
            Log.Line(from + " says in " + room + ": " + text);
            foreach (var to in room.Users) zone.SendExtension(to, "msg", new JsonObject { ["sender"] = from.Name, ["msg"] = text });
        }

        private static string Refusal(Zone zone, Session from, string text)
        {
            var status = Json.Number(from.Record?.Fields.GetValueOrDefault("cs"));
            if (from.ChatBanned || status == -1 || status == -2) return "chatBlockedTomorrow";
            if (text.Length < 2) return "chat_min_chars";
            if (zone.Settings.Censor.Any(w => text.Contains(w, StringComparison.OrdinalIgnoreCase)))
            {
                if (++from.CensorStrikes < 3) return "censor_ban_alert";
                from.ChatBanned = true;
                return "censor_ban";
            }
            from.Repeats = text == from.LastLine ? from.Repeats + 1 : 1;
            from.LastLine = text;
            if (from.Repeats == 3) return "chat_floating_warning";
            if (from.Repeats > 3) return "chat_blocked_session";
            return null;
        }

        /// <summary>msg_e {id}: a canned line, to everyone in the sender's room.</summary>
        public static void CannedLine(Request r)
        {
            var room = r.Room ?? r.User.Rooms.FirstOrDefault();
            if (room == null) return;
            Log.Line(r.User + " sends msg_e " + r.Data["id"]);
            foreach (var to in room.Users)
                r.Zone.SendExtension(to, "msg_e", new JsonObject { ["sender"] = r.User.Name, ["id"] = r.Data["id"]?.DeepClone() });
        }
    }
}
