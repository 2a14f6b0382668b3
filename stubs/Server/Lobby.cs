// Part of the game's server stand-in (see Program.cs): the lobby "l" and its game rooms, as the
// client's Lobby_Room_Manager, Rooms_List_Panel and Room_Entry_Panel ask for them.
//   multi_joinLobby {owner?}   → the user joins "l" (joinOK, as SmartFox answers a join), then
//                                roomList {list}: list is the waiting game rooms, [ROOM, ...], as
//                                JSON text; joinKO {res:"full"} when "l" is full
//   multi_join {name, type, nameExtended}
//                              type is york, london or gameshow. nameExtended names the room's
//                              owner (a registered user's database id, a guest's name): the user's
//                              own makes a new game room ("apptny<N>_<owner>", "apptl<N>_<owner>",
//                              "apptg<N>_<owner>": the client reads its owner there; four seats)
//                              with the user in it, for which a user with no cab for that
//                              city spends a free game (gln / gll of users.txt); another user's
//                              names the waiting room that user owns, which the user joins for its
//                              mikcash price (d: London 10, New York 30). Else joinGameFailed
//                              {type, ne: the room id or "0", info: NOT_ENOUGH_COINS,
//                              GAME_ALREADY_STARTED_OR_FULL or USER_ALREADY_IN_GAME_ROOM}.
//   ru ROOM                    to everyone in "l" when a game room is made, its users change, its
//                              destination is set or its game starts (c 0) or it goes (c 0).
//   On joining "l" the user also gets chart {pos: its place in the New York table, 0 if none} and
//   avt_update_coins {c: coins, c4: mikcash}.
//   multi_sendRequest {g, name}  a private game: g "l" London, else New York; name the invited
//                              users, "a,b". The sender gets a new game room that lists them (p)
//                              and joins it; each invited user who is logged in and does not block
//                              invitations (user variable req "block") gets multi_request {sender, g}.
//   multi_requestReply {sender, g}  an invited user accepts: it joins the sender's private room while
//                              that waits; else multi_requestReply_res {err: "NOT_ACTIVE"}.
//   multi_setRequest {status}  block / unblock invitations: user variable req "block" / "on".
//   scr_getTop {game}          app_triviayork or app_trivialondon → getTop_res {g, list}: list is
//                              [{name, userid, score, e}] as JSON text, best first, at most 100,
//                              from users.txt's topNY / topLD.
//   ROOM = {ri: room id, nE: the owner's nameExtended, o: the owner's name, r: the owner's rank,
//           n: "l" London or "y", c: users, t: destination (once set), p: invited names (a
//           private room)}
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server_Stand_In
{
    public static class Lobby
    {
        /// <summary>What multi_join's nameExtended is for this user: its database id, or a guest's name.</summary>
        public static string Identity(Session s) =>
            s.Variables.TryGetValue("i", out var id) && !s.IsGuest ? id.ToString() : s.Name;

        /// <summary>Joins the user to "l", leaving its other rooms, then sends it the waiting game rooms.</summary>
        public static void JoinLobby(Request r)
        {
            if (!r.Zone.JoinRoom(r.User, r.Zone.Lobby))
            {
                r.Reply("joinKO", new JsonObject { ["res"] = "full" });
                return;
            }
            var list = new JsonArray();
            foreach (var room in r.Zone.Rooms.Where(g => g.Kind != null && !g.Started && g.Owner != null)) list.Add(Entry(room));
            r.Reply("roomList", new JsonObject { ["list"] = list.ToJsonString(Json.Options) });
            var place = Table(r.Zone, "topNY").FindIndex(u => u == r.User.Record) + 1;
            r.Reply("chart", new JsonObject { ["pos"] = place.ToString() });
            var fields = r.User.Record?.Fields;
            r.Reply("avt_update_coins", new JsonObject { ["c"] = Json.Number(fields?.GetValueOrDefault("c")), ["c4"] = Json.Number(fields?.GetValueOrDefault("d")) });
        }

        /// <summary>The users with a score in the field, best first.</summary>
        private static List<User_Record> Table(Zone zone, string field) =>
            zone.Users.Where(u => Json.Number(u.Fields.GetValueOrDefault(field)) > 0)
                .OrderByDescending(u => Json.Number(u.Fields.GetValueOrDefault(field))).ToList();

        public static void TopScores(Request r)
        {
            var game = r.Str("game") ?? "app_triviayork";
            var field = game == "app_trivialondon" ? "topLD" : "topNY";
            var list = new JsonArray();
            foreach (var u in Table(r.Zone, field).Take(100))
            {
                var entry = new JsonObject
                {
                    ["name"] = u.Name.ToLowerInvariant(),
                    ["userid"] = Json.Number(u.Variables.GetValueOrDefault("i")),
                    ["score"] = Json.Number(u.Fields.GetValueOrDefault(field)),
                };
                if (u.Variables.TryGetValue("e", out var e)) entry["e"] = e.ToString();
                list.Add(entry);
            }
            r.Reply("getTop_res", new JsonObject { ["g"] = game, ["list"] = list.ToJsonString(Json.Options) });
        }

        public static void SendInvitations(Request r)
        {
            var london = r.Str("g") == "l";
            var invited = (r.Str("name") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            var room = new Room { Name = london ? "apptl" : "apptny", IsGame = true, MaxUsers = 4, Kind = london ? "london" : "york", Owner = r.User };
            room.Invited.AddRange(invited);
            r.Zone.AddRoom(room);
            room.Name += room.Id + "_" + Identity(r.User);
            Log.Line(r.User + " made private " + room + " for " + string.Join(",", invited));
            r.Zone.JoinRoom(r.User, room);
            foreach (var name in invited)
            {
                var to = r.Zone.FindUser(name);
                if (to == null || to.Variables.GetValueOrDefault("req")?.ToString() == "block") continue;
                r.Zone.SendExtension(to, "multi_request", new JsonObject { ["sender"] = r.User.Name, ["g"] = london ? "l" : "y" });
            }
        }

        public static void AcceptInvitation(Request r)
        {
            var room = r.Zone.Rooms.FirstOrDefault(g => g.Owner?.Name == r.Str("sender") && g.Invited.Contains(r.User.Name) && !g.Started && !g.IsFull);
            if (room == null)
            {
                r.Reply("multi_requestReply_res", new JsonObject { ["err"] = "NOT_ACTIVE" });
                return;
            }
            r.Zone.JoinRoom(r.User, room);
        }

        public static void BlockInvitations(Request r)
        {
            Log.Line(r.User + " " + (r.Str("status") == "block" ? "blocks" : "allows") + " invitations");
            r.Zone.SetUserVariables(r.User, new JsonObject { ["req"] = r.Str("status") == "block" ? "block" : "on" });
        }

        public static void JoinGame(Request r)
        {
            var kind = r.Str("type") ?? "york";
            var owner = r.Data["nameExtended"]?.ToString() ?? "";
            var london = kind == "london";
            if (r.User.Rooms.Any(g => g.Kind != null))
            {
                Refuse(r, kind, 0, "USER_ALREADY_IN_GAME_ROOM");
                return;
            }
            if (owner == Identity(r.User))
            {
                var freeGames = london ? "gll" : "gln";
                var cab = Json.Number(r.User.Variables.GetValueOrDefault("o"));
                var hasCab = cab == 1 || cab == 4 || cab == (london ? 3 : 2);
                var fields = r.User.Record?.Fields;
                if (!hasCab && kind != "gameshow")
                {
                    var left = Json.Number(fields?.GetValueOrDefault(freeGames));
                    if (left <= 0)
                    {
                        Refuse(r, kind, 0, "NOT_ENOUGH_COINS");
                        return;
                    }
                    fields[freeGames] = left - 1;
                }
                var prefix = london ? "apptl" : kind == "gameshow" ? "apptg" : "apptny";
                var room = r.Zone.AddRoom(new Room { Name = prefix, IsGame = true, MaxUsers = 4, Kind = kind, Owner = r.User });
                room.Name = prefix + room.Id + "_" + owner;
                Log.Line(r.User + " made " + room);
                r.Zone.JoinRoom(r.User, room);
                return;
            }
            var target = r.Zone.Rooms.FirstOrDefault(g => g.Kind == kind && g.Owner != null && Identity(g.Owner) == owner);
            if (target == null || target.Started || target.IsFull)
            {
                Refuse(r, kind, target?.Id ?? 0, "GAME_ALREADY_STARTED_OR_FULL");
                return;
            }
            var price = london ? 10 : 30;
            var mikcash = Json.Number(r.User.Record?.Fields.GetValueOrDefault("d"));
            if (mikcash < price)
            {
                Refuse(r, kind, target.Id, "NOT_ENOUGH_COINS");
                return;
            }
            r.User.Record.Fields["d"] = mikcash - price;
            r.Zone.JoinRoom(r.User, target);
        }

        private static void Refuse(Request r, string kind, int room, string info)
        {
            Log.Line(r.User + ": multi_join refused: " + info);
            r.Reply("joinGameFailed", new JsonObject { ["type"] = kind, ["ne"] = room.ToString(), ["info"] = info });
        }

        /// <summary>A game room as the rooms list reads it.</summary>
        public static JsonObject Entry(Room room)
        {
            var owner = room.Owner;
            var entry = new JsonObject
            {
                ["ri"] = room.Id,
                ["nE"] = owner == null ? "" : Identity(owner),
                ["o"] = owner?.Name,
                ["r"] = owner != null && owner.Variables.TryGetValue("r", out var rank) ? rank.DeepClone() : 1,
                ["n"] = room.Kind == "london" ? "l" : "y",
                ["c"] = room.Started || !room.Users.Any() ? 0 : room.Users.Count,
            };
            if (room.Destination != null) entry["t"] = room.Destination;
            if (room.Invited.Count > 0) entry["p"] = string.Join(",", room.Invited);
            return entry;
        }

        /// <summary>Tells everyone in "l" what changed in a game room (ru).</summary>
        public static void RoomChanged(Zone zone, Room room)
        {
            if (room.Kind == null || zone.Lobby == null) return;
            var entry = Entry(room);
            foreach (var u in zone.Lobby.Users) zone.SendExtension(u, "ru", (JsonObject)entry.DeepClone());
        }
    }
}
