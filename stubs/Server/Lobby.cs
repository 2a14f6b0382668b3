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
