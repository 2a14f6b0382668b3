// Part of the game's server stand-in (see Program.cs): the zone — its connections, users and rooms —
// and the requests that SmartFox itself answers (joins, variables, public messages). Every request
// and operator command runs under the zone's lock, one at a time. Extension handlers (Extensions.cs)
// use the public members here to answer, move users between rooms and set variables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;

namespace Server_Stand_In
{
    public sealed class Zone
    {
        public readonly object Sync = new object();
        public readonly ManualResetEventSlim Quit = new ManualResetEventSlim();
        public readonly string Name;
        public readonly List<User_Record> Users;
        /// <summary>Where Users came from: a user made by sign-up is added to it.</summary>
        public string UsersFile;
        public readonly Zone_Settings Settings;
        public readonly List<Session> Sessions = new List<Session>();
        public readonly List<Room> Rooms = new List<Room>();
        public readonly Extensions Extensions = new Extensions();
        private int _lastRoomId;

        public Zone(Zone_Settings settings, List<User_Record> users)
        {
            Name = settings.Name;
            Settings = settings;
            Users = users;
            foreach (var room in settings.Rooms) AddRoom(room);
            if (Lobby == null) AddRoom(new Room { Name = "l", MaxUsers = 300, Static = true });
            Extensions_Register.Register(Extensions);
        }

        /// <summary>The lobby room, "l".</summary>
        public Room Lobby => Rooms.FirstOrDefault(r => r.Name == "l");

        public IEnumerable<string> RoomNames() => Rooms.Select(r => r.Name);

        public Room FindRoom(int id) => Rooms.FirstOrDefault(r => r.Id == id);
        public Room FindRoom(string name) => Rooms.FirstOrDefault(r => r.Name == name);

        /// <summary>A logged-in user by name (case does not matter).</summary>
        public Session FindUser(string name) =>
            Sessions.FirstOrDefault(s => s.LoggedIn && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        public IEnumerable<Session> LoggedIn => Sessions.Where(s => s.LoggedIn).ToList();

        // ---- connections ----

        public void Connected(Session session)
        {
            lock (Sync) Sessions.Add(session);
            Log.Line(session + " connected");
        }

        public void Disconnected(Session session)
        {
            lock (Sync)
            {
                if (!Sessions.Remove(session)) return;
                foreach (var room in session.Rooms.ToList()) LeaveRoom(session, room, false);
                session.LoggedIn = false;
            }
            Log.Line(session + " disconnected");
        }

        public void CloseAll()
        {
            lock (Sync)
                foreach (var s in Sessions.ToList()) s.Close();
            Thread.Sleep(100);
        }

        /// <summary>One request from a client.</summary>
        public void Receive(Session session, JsonObject m)
        {
            lock (Sync)
            {
                try { Handle(session, m); }
                catch (Exception ex) { Log.Line(session + ": request " + m.ToJsonString(Json.Options) + " failed: " + ex); }
            }
        }

        private void Handle(Session s, JsonObject m)
        {
            switch (Json.Str(m, "t"))
            {
                case "hello":
                    if (Json.Str(m, "api") == "sfs1-standin-1") s.Send(Json.Message("apiOK"));
                    else
                    {
                        s.Send(Json.Message("apiKO", ("error", "this server speaks api sfs1-standin-1")));
                        s.Close();
                    }
                    break;
                case "rndK":
                    s.RandomKey = Login.NewKey();
                    s.Send(Json.Message("rndK", ("key", s.RandomKey)));
                    break;
                case "login":
                    Login.Handle(this, s, Json.Str(m, "zone"), Json.Str(m, "name") ?? "", Json.Str(m, "pass") ?? "");
                    break;
                case "logout":
                    if (s.LoggedIn) Log.Line(s + " logged out");
                    LogOut(s);
                    s.Send(Json.Message("logout"));
                    break;
                case "xt":
                    if (!s.LoggedIn) { Log.Line(s + ": extension request before login: " + Json.Str(m, "cmd")); break; }
                    var roomId = Json.Int(m, "room");
                    Extensions.Route(new Request(this, s, Json.Str(m, "ext") ?? "", Json.Str(m, "cmd") ?? "",
                        m["data"] as JsonObject ?? new JsonObject(), s.Rooms.FirstOrDefault(r => r.Id == roomId)));
                    break;
                case "pubMsg":
                    var msgRoom = FindRoom(Json.Int(m, "room"));
                    if (!s.LoggedIn || msgRoom == null || !msgRoom.Users.Contains(s)) break;
                    Extensions.PublicMessage(this, s, msgRoom, Json.Str(m, "msg") ?? "");
                    break;
                case "joinRoom":
                    if (!s.LoggedIn) break;
                    var target = m["name"] != null ? FindRoom(Json.Str(m, "name")) : FindRoom(Json.Int(m, "room"));
                    if (target == null) { s.Send(Json.Message("joinKO", ("error", "The room does not exist"))); break; }
                    if (target.Password.Length > 0 && Json.Str(m, "pass") != target.Password)
                    {
                        s.Send(Json.Message("joinKO", ("error", "Wrong password")));
                        break;
                    }
                    JoinRoom(s, target, Json.Bool(m, "leave", true));
                    break;
                case "setUvars":
                    if (s.LoggedIn && m["vars"] is JsonObject uvars) SetUserVariables(s, uvars);
                    break;
                case "setRvars":
                    var varRoom = FindRoom(Json.Int(m, "room"));
                    if (s.LoggedIn && varRoom != null && varRoom.Users.Contains(s) && m["vars"] is JsonObject rvars)
                        SetRoomVariables(varRoom, rvars);
                    break;
                default:
                    Log.Line(s + ": unknown request " + m.ToJsonString(Json.Options));
                    break;
            }
        }

        // ---- users ----

        /// <summary>The user leaves every room (roomLeft if told) and is no longer logged in (the connection stays).</summary>
        public void LogOut(Session s, bool tellUser = false)
        {
            foreach (var room in s.Rooms.ToList()) LeaveRoom(s, room, tellUser);
            s.LoggedIn = false;
            s.IsGuest = s.IsTemp = false;
            s.Record = null;
            s.Name = "";
            s.Variables.Clear();
        }

        /// <summary>Sends an extension response of type json; data gets "_cmd".</summary>
        public void SendExtension(Session to, string cmd, JsonObject data = null)
        {
            data ??= new JsonObject();
            data["_cmd"] = cmd;
            to.Send(Json.Message("xt", ("type", "json"), ("data", data)));
        }

        public void SendAdminMessage(Session to, string text) => to.Send(Json.Message("dmnMsg", ("msg", text)));

        /// <summary>An object (onObjectReceived) to a user, from another user or from no one.</summary>
        public void SendObject(Session to, JsonObject obj, Session from = null) =>
            to.Send(Json.Message("obj", ("user", from?.Brief()), ("obj", obj)));

        /// <summary>Sets (null: deletes) user variables and tells the user and everyone in its rooms.</summary>
        public void SetUserVariables(Session s, JsonObject vars)
        {
            var changed = Apply(s.Variables, vars);
            if (changed.Count == 0) return;
            var line = Json.Message("uVars", ("user", s.Brief()), ("vars", changed)).ToJsonString(Json.Options);
            foreach (var to in Neighbours(s, true)) to.Send(line);
        }

        /// <summary>Sets (null: deletes) the plain variables among vars; returns those that were set.</summary>
        private static JsonObject Apply(Dictionary<string, JsonNode> variables, JsonObject vars)
        {
            var changed = new JsonObject();
            foreach (var pair in vars)
            {
                if (!Json.IsPlain(pair.Value)) continue;
                if (pair.Value == null) variables.Remove(pair.Key);
                else variables[pair.Key] = pair.Value.DeepClone();
                changed[pair.Key] = pair.Value?.DeepClone();
            }
            return changed;
        }

        /// <summary>Sets (null: deletes) room variables and tells the room's users.</summary>
        public void SetRoomVariables(Room room, JsonObject vars)
        {
            var changed = Apply(room.Variables, vars);
            if (changed.Count == 0) return;
            var line = Json.Message("rVars", ("room", room.Id), ("vars", changed)).ToJsonString(Json.Options);
            foreach (var to in room.Users) to.Send(line);
        }

        /// <summary>The users that share a room with s (and s itself if asked), each once.</summary>
        public IEnumerable<Session> Neighbours(Session s, bool self)
        {
            var all = new List<Session>();
            if (self) all.Add(s);
            foreach (var room in s.Rooms)
                foreach (var u in room.Users)
                    if (u != s && !all.Contains(u)) all.Add(u);
            return all;
        }

        // ---- rooms ----

        /// <summary>Adds a room (a game room, say) and tells every logged-in user.</summary>
        public Room AddRoom(Room room)
        {
            room.Id = ++_lastRoomId;
            Rooms.Add(room);
            var line = Json.Message("roomAdd", ("room", room.ToJson(false))).ToJsonString(Json.Options);
            foreach (var to in LoggedIn) to.Send(line);
            return room;
        }

        /// <summary>Removes a room; its users leave it first.</summary>
        public void RemoveRoom(Room room)
        {
            foreach (var u in room.Users.ToList()) LeaveRoom(u, room, true, false);
            Rooms.Remove(room);
            var line = Json.Message("roomDel", ("room", room.Id)).ToJsonString(Json.Options);
            foreach (var to in LoggedIn) to.Send(line);
            Server_Stand_In.Lobby.RoomChanged(this, room);
        }

        public void SendRoomList(Session to)
        {
            var rooms = new JsonArray();
            foreach (var room in Rooms) rooms.Add(room.ToJson(false));
            to.Send(Json.Message("rmList", ("rooms", rooms)));
        }

        /// <summary>
        /// Puts the user in the room (leaving its other rooms first if asked): joinOK to the user,
        /// uER to the others there. Joining a room the user is in sends joinOK again.
        /// </summary>
        public bool JoinRoom(Session s, Room room, bool leaveOthers = true)
        {
            if (room.Users.Contains(s))
            {
                s.Send(Json.Message("joinOK", ("room", room.ToJson(true))));
                return true;
            }
            if (room.IsFull)
            {
                s.Send(Json.Message("joinKO", ("error", "The room is full")));
                return false;
            }
            if (leaveOthers)
                foreach (var other in s.Rooms.ToList()) LeaveRoom(s, other, true);
            if (room.Kind != null) Game.Seat(this, room, s);
            room.Users.Add(s);
            s.Rooms.Add(room);
            s.Send(Json.Message("joinOK", ("room", room.ToJson(true))));
            var line = Json.Message("uER", ("room", room.Id), ("user", s.Full())).ToJsonString(Json.Options);
            foreach (var u in room.Users)
                if (u != s) u.Send(line);
            CountChanged(room);
            Log.Line(s + " joined " + room);
            Server_Stand_In.Lobby.RoomChanged(this, room);
            return true;
        }

        /// <summary>
        /// Takes the user out of the room: roomLeft to the user (if told), userGone to the others.
        /// A room not from zone.txt goes when its last user leaves.
        /// </summary>
        public void LeaveRoom(Session s, Room room, bool tellUser, bool removeEmpty = true)
        {
            if (!room.Users.Remove(s)) return;
            s.Rooms.Remove(room);
            if (room.Kind != null) Game.Left(room, s);
            if (tellUser) s.Send(Json.Message("roomLeft", ("room", room.Id)));
            var line = Json.Message("userGone", ("room", room.Id), ("id", s.Id), ("name", s.Name)).ToJsonString(Json.Options);
            foreach (var u in room.Users) u.Send(line);
            CountChanged(room);
            Log.Line(s + " left " + room);
            if (removeEmpty && !room.Static && room.Users.Count == 0 && Rooms.Contains(room)) RemoveRoom(room);
            else Server_Stand_In.Lobby.RoomChanged(this, room);
        }

        private void CountChanged(Room room)
        {
            var line = Json.Message("uCount", ("room", room.Id), ("u", room.Users.Count)).ToJsonString(Json.Options);
            foreach (var to in LoggedIn) to.Send(line);
        }
    }
}
