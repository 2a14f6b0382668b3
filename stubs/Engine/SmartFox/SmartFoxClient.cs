// Stand-in for SmartFox 1.x's SmartFoxClientAPI.SmartFoxClient, written from what the game's code
// calls. It talks over TCP to the game's server stand-in (stubs/Server) in the wire format of
// Wire.cs (JSON lines), reads on a background thread, keeps the rooms, users and variables as the
// server reports them, and raises every SFSEvent on the main thread between frames
// (UnityEngine.Engine_Loop.Post), in the order the server sent them.
// BlueBox / HTTP settings are only held: the stand-in always uses the socket.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using SmartFoxClientAPI.Data;

namespace SmartFoxClientAPI
{
    /// <summary>
    /// Keeps one Link per connection attempt. Connect claims the Link under _sync, and a background
    /// thread opens the socket, sends the hello line and reads one JSON line per message. Each
    /// message is posted to the main thread, where Receive updates the room and user tables and
    /// then raises the matching SFSEvent. Requests go through Send, which writes only after the
    /// server's apiOK has marked the client connected; before that a request becomes a warning.
    /// Drop, Lost and the reader's own failure path all set the Link's Closed flag under _sync,
    /// which keeps a later path from reporting the same loss again. Work posted from a Link that
    /// the client dropped is discarded, and CloseAll resets every client made in the process
    /// without raising events.
    /// </summary>
    public class SmartFoxClient : IDisposable
    {
        /// <summary>Real milliseconds that Connect waits for the socket before it reports failure.</summary>
        public static int ConnectTimeoutMs = 5000;

        /// <summary>With debug on, every line sent and received is also raised as onDebugMessage.</summary>
        public bool debug;
        public string blueBoxIpAddress;
        public int blueBoxPort = 80;
        public int httpPort = 8080;
        private int _httpPollSpeed = 750;

        /// <summary>This client's user, as the server reported it after login; -1 / "" before.</summary>
        public int myUserId = -1;
        public string myUserName = "";
        /// <summary>The room this client joined last (-1: none).</summary>
        public int activeRoomId = -1;

        private readonly object _sync = new object();
        private Link _link;
        private volatile bool _connected;
        private volatile bool _disposed;
        private readonly Dictionary<int, Room> _rooms = new Dictionary<int, Room>();
        private readonly Dictionary<int, User> _users = new Dictionary<int, User>();

        /// <summary>One connection: its socket, and whether the client itself dropped it.</summary>
        private sealed class Link
        {
            public TcpClient Tcp;
            public NetworkStream Stream;
            public bool Closed;
            public volatile bool Dropped;
            public bool Handshaken;
        }

        private static readonly List<SmartFoxClient> Made = new List<SmartFoxClient>();

        public SmartFoxClient() { lock (Made) Made.Add(this); }

        public SmartFoxClient(bool debug) : this()
        {
            this.debug = debug;
        }

        /// <summary>A new player process: the connections of the one before are gone, with no events.</summary>
        public static void CloseAll()
        {
            lock (Made)
                foreach (var client in Made)
                {
                    client.Drop(false);
                    client.ResetState();
                }
        }

        public string GetVersion() => "1.6.6";

        public void SetHttpPollSpeed(int sp) => _httpPollSpeed = sp;

        public bool IsConnected() => _connected;

        // ---- connection ----

        /// <summary>Connects in the background; onConnection tells how it went.</summary>
        public void Connect(string ipAdr, int port)
        {
            if (_disposed) return;
            var link = new Link();
            lock (_sync)
            {
                if (_link != null)
                {
                    Warn("Connect: already connected or connecting");
                    return;
                }
                _link = link;
            }
            new Thread(() => Run(link, ipAdr, port)) { IsBackground = true, Name = "SmartFox " + ipAdr + ":" + port }.Start();
            UnityEngine.Engine_Loop.AwaitReply();
        }

        /// <summary>Closes the connection; if it was up, onConnectionLost follows, as in SmartFox 1.x.</summary>
        public void Disconnect() => Drop(true);

        /// <summary>Closes the connection without events and drops every event not yet delivered.</summary>
        public void Dispose()
        {
            Drop(false);
            _disposed = true;
        }

        private void Drop(bool raiseLost)
        {
            Link link;
            bool wasConnected;
            lock (_sync)
            {
                link = _link;
                _link = null;
                if (link == null) return;
                link.Closed = true;
                link.Dropped = true;
                wasConnected = _connected;
                _connected = false;
            }
            Close(link);
            ResetState();
            if (raiseLost && wasConnected) Post(SFSEvent.ConnectionLost);
        }

        private static void Close(Link link)
        {
            try { link.Tcp?.Close(); } catch (Exception) { }
        }

        /// <summary>The reader thread: connect, version check, then one message a line until the socket closes.</summary>
        private void Run(Link link, string host, int port)
        {
            try
            {
                var tcp = new TcpClient { NoDelay = true };
                link.Tcp = tcp;
                var connecting = tcp.ConnectAsync(host, port);
                if (!connecting.Wait(ConnectTimeoutMs)) throw new TimeoutException("no answer from " + host + ":" + port);
                link.Stream = tcp.GetStream();
            }
            catch (Exception ex)
            {
                var error = (ex is AggregateException ag ? ag.InnerException ?? ex : ex).Message;
                bool mine;
                lock (_sync)
                {
                    mine = !link.Closed;
                    link.Closed = true;
                    if (_link == link) _link = null;
                }
                Close(link);
                if (mine) Post(() => SFSEvent.Connection(false, "I/O Error: " + error));
                return;
            }
            lock (_sync)
                if (link.Closed) { Close(link); return; }

            Write(link, Wire.Message("hello", "api", Wire.Api));
            try
            {
                var reader = new StreamReader(link.Stream, new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0) continue;
                    JsonElement message;
                    try { message = JsonDocument.Parse(line).RootElement; }
                    catch (JsonException ex)
                    {
                        Post(link, () => Warn("unreadable message from the server: " + ex.Message));
                        continue;
                    }
                    var text = line;
                    if (debug) Post(link, () => SFSEvent.DebugMessage("[ RECEIVED ]: " + text));
                    if (Wire.Str(message, "t") == "apiOK")
                    {
                        link.Handshaken = true;
                        _connected = true;
                    }
                    Post(link, () => Receive(message));
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
            Lost(link);
        }

        /// <summary>The server closed the connection or it broke.</summary>
        private void Lost(Link link)
        {
            bool handshaken;
            lock (_sync)
            {
                if (link.Closed) return;
                link.Closed = true;
                if (_link == link) _link = null;
                handshaken = link.Handshaken;
                _connected = false;
            }
            Close(link);
            if (handshaken)
                Post(() => { ResetState(); SFSEvent.ConnectionLost(); });
            else
                Post(() => SFSEvent.Connection(false, "the server closed the connection"));
        }

        // ---- requests ----

        /// <summary>Asks for a random key; onRandomKey brings it.</summary>
        public void GetRandomKey() => Send(Wire.Message("rndK"));

        /// <summary>Logs into the zone; the server answers with extension responses (and a room list).</summary>
        public void Login(string zone, string name, string pass) =>
            Send(Wire.Message("login", "zone", zone, "name", name, "pass", pass));

        /// <summary>Logs out but stays connected; onLogout follows.</summary>
        public void Logout() => Send(Wire.Message("logout"));

        /// <summary>An extension request to the server's extension xtName; paramObj is a Hashtable (or a list).</summary>
        public void SendXtMessage(string xtName, string cmd, ICollection paramObj, string type = "xml", int roomId = -1)
        {
            if (roomId == -1) roomId = activeRoomId;
            Send(Wire.Message("xt", "ext", xtName, "cmd", cmd, "type", type, "room", roomId, "data", paramObj ?? new Hashtable()));
        }

        public void SendPublicMessage(string message, int roomId = -1)
        {
            if (roomId == -1) roomId = activeRoomId;
            Send(Wire.Message("pubMsg", "room", roomId, "msg", message));
        }

        /// <summary>Joins a room by id (int) or name (string); onJoinRoom or onJoinRoomError follows.</summary>
        public void JoinRoom(object newRoom, string pword = "", bool isSpectator = false, bool dontLeave = false, int oldRoom = -1)
        {
            // isSpectator is never sent, so every join here is as a player, whereas SmartFox 1.x
            // uses it to enter a game room as a spectator.
            Room room = null;
            if (newRoom is int id) _rooms.TryGetValue(id, out room);
            else if (newRoom is string name)
                foreach (var r in _rooms.Values)
                    if (r.GetName() == name) room = r;
            if (room != null && room.Joined && room.GetId() == activeRoomId)
            {
                Post(() => SFSEvent.DebugMessage("[WARN] You are already in this room!"));
                return;
            }
            Send(Wire.Message("joinRoom",
                room == null && newRoom is string ? "name" : "room", room != null ? (object)room.GetId() : newRoom,
                "pass", pword ?? "", "leave", !dontLeave, "old", oldRoom == -1 ? activeRoomId : oldRoom));
        }

        /// <summary>Sets this user's variables (name → double/int/string/bool; null deletes one).</summary>
        public void SetUserVariables(Hashtable varObj, int roomId = -1) =>
            Send(Wire.Message("setUvars", "vars", varObj ?? new Hashtable()));

        /// <summary>Sets room variables: each item a Hashtable with "name" and "val" (null val deletes).</summary>
        public void SetRoomVariables(ArrayList varList, int roomId = -1, bool setOwnership = true)
        {
            // setOwnership is ignored here, whereas in SmartFox 1.x it affects who owns the room
            // variables being set.
            if (roomId == -1) roomId = activeRoomId;
            var vars = new Hashtable();
            foreach (var item in varList ?? new ArrayList())
                if (item is Hashtable h && h["name"] != null) vars[h["name"].ToString()] = h["val"];
            Send(Wire.Message("setRvars", "room", roomId, "vars", vars));
        }

        /// <summary>The room this client joined last, or null.</summary>
        public Room GetActiveRoom() => _rooms.TryGetValue(activeRoomId, out var room) ? room : null;

        private void Send(string line)
        {
            var link = _link;
            if (link == null || link.Stream == null || !_connected)
            {
                Warn("not connected: " + line);
                return;
            }
            if (debug) Post(() => SFSEvent.DebugMessage("[ SENT ]: " + line));
            Write(link, line);
            UnityEngine.Engine_Loop.AwaitReply();
        }

        private void Write(Link link, string line)
        {
            var bytes = Encoding.UTF8.GetBytes(line + "\n");
            try
            {
                lock (link) link.Stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception) { /* the reader thread reports the loss */ }
        }

        // ---- the main thread ----

        private void Post(Action action) => UnityEngine.Engine_Loop.Post(() =>
        {
            if (!_disposed) action();
        });

        /// <summary>Work from one connection: dropped if the client itself has since dropped that connection.</summary>
        private void Post(Link link, Action action) => UnityEngine.Engine_Loop.Post(() =>
        {
            if (!_disposed && !link.Dropped) action();
        });

        private void Warn(string text) => Post(() => SFSEvent.DebugMessage("[WARN] " + text));

        private void ResetState()
        {
            myUserId = -1;
            myUserName = "";
            activeRoomId = -1;
            _rooms.Clear();
            _users.Clear();
        }

        private void Receive(JsonElement m)
        {
            switch (Wire.Str(m, "t"))
            {
                case "apiOK":
                    SFSEvent.Connection(true, "");
                    break;
                case "apiKO":
                    var error = Wire.Str(m, "error") ?? "the server refused this API";
                    Drop(false);
                    SFSEvent.Connection(false, error);
                    break;
                case "rndK":
                    SFSEvent.RandomKey(Wire.Str(m, "key"));
                    break;
                case "me":
                    myUserId = Wire.Int(m, "id");
                    myUserName = Wire.Str(m, "name") ?? "";
                    break;
                case "xt":
                    ExtensionResponse(m);
                    break;
                case "rmList":
                    var table = new Hashtable();
                    var listed = new HashSet<int>();
                    foreach (var r in m.GetProperty("rooms").EnumerateArray())
                    {
                        var room = UpdateRoom(r);
                        listed.Add(room.GetId());
                        table[room.GetId()] = room;
                    }
                    foreach (var id in new List<int>(_rooms.Keys))
                        if (!listed.Contains(id) && !_rooms[id].Joined) _rooms.Remove(id);
                    SFSEvent.RoomListUpdate(table);
                    break;
                case "roomAdd":
                    UpdateRoom(m.GetProperty("room"));
                    break;
                case "roomDel":
                    _rooms.Remove(Wire.Int(m, "room"));
                    break;
                case "uCount":
                    if (_rooms.TryGetValue(Wire.Int(m, "room"), out var counted)) counted.UserCount = Wire.Int(m, "u", 0);
                    break;
                case "joinOK":
                    JoinOk(m.GetProperty("room"));
                    break;
                case "joinKO":
                    SFSEvent.JoinRoomError(Wire.Str(m, "error") ?? "");
                    break;
                case "roomLeft":
                    var leftId = Wire.Int(m, "room");
                    if (_rooms.TryGetValue(leftId, out var left))
                    {
                        left.Joined = false;
                        left.Users.Clear();
                    }
                    if (activeRoomId == leftId) activeRoomId = -1;
                    ForgetStrangers();
                    SFSEvent.RoomLeft(leftId);
                    break;
                case "uER":
                    var enterId = Wire.Int(m, "room");
                    var entering = UpdateUser(m.GetProperty("user"), true);
                    if (_rooms.TryGetValue(enterId, out var entered)) entered.Users[entering.GetId()] = entering;
                    SFSEvent.UserEnterRoom(enterId, entering);
                    break;
                case "userGone":
                    var goneRoom = Wire.Int(m, "room");
                    var goneId = Wire.Int(m, "id");
                    var goneName = Wire.Str(m, "name");
                    if (_rooms.TryGetValue(goneRoom, out var from)) from.Users.Remove(goneId);
                    ForgetStrangers();
                    SFSEvent.UserLeaveRoom(goneRoom, goneId, goneName);
                    break;
                case "uVars":
                    var u = m.GetProperty("user");
                    var user = FindUser(Wire.Int(u, "id")) ?? UpdateUser(u, Wire.Int(u, "id") == myUserId);
                    SFSEvent.UserVariablesUpdate(user, Apply(user.Variables, m.GetProperty("vars")));
                    break;
                case "rVars":
                    if (_rooms.TryGetValue(Wire.Int(m, "room"), out var varied))
                        SFSEvent.RoomVariablesUpdate(varied, Apply(varied.Variables, m.GetProperty("vars")));
                    break;
                case "pubMsg":
                    SFSEvent.PublicMessage(Wire.Str(m, "msg"), Sender(m), Wire.Int(m, "room"));
                    break;
                case "dmnMsg":
                    SFSEvent.AdminMessage(Wire.Str(m, "msg"));
                    break;
                case "obj":
                    SFSEvent.ObjectReceived(Wire.Object(m.GetProperty("obj")), Sender(m));
                    break;
                case "logout":
                    ResetState();
                    SFSEvent.Logout();
                    break;
                default:
                    SFSEvent.DebugMessage("[WARN] unknown message from the server: " + m.GetRawText());
                    break;
            }
        }

        private static void ExtensionResponse(JsonElement m)
        {
            var type = Wire.Str(m, "type") ?? "json";
            var data = m.TryGetProperty("data", out var d) ? d : default;
            object payload;
            if (type == "json")
                payload = LitJson.JsonMapper.ToObject(new LitJson.JsonReader(data.ValueKind == JsonValueKind.Undefined ? "{}" : data.GetRawText()));
            else if (data.ValueKind == JsonValueKind.Array)
            {
                var parts = new List<string>();
                foreach (var item in data.EnumerateArray())
                    parts.Add(item.ValueKind == JsonValueKind.String ? item.GetString() : item.GetRawText());
                payload = parts.ToArray();
            }
            else payload = data.ValueKind == JsonValueKind.String ? data.GetString() : data.GetRawText();
            SFSEvent.ExtensionResponse(payload, type);
        }

        private void JoinOk(JsonElement r)
        {
            var room = UpdateRoom(r);
            room.Users.Clear();
            if (r.TryGetProperty("users", out var users))
                foreach (var u in users.EnumerateArray())
                {
                    var user = UpdateUser(u, true);
                    room.Users[user.GetId()] = user;
                }
            room.Joined = true;
            activeRoomId = room.GetId();
            ForgetStrangers();
            SFSEvent.JoinRoom(room);
        }

        private Room UpdateRoom(JsonElement r)
        {
            var id = Wire.Int(r, "id");
            if (!_rooms.TryGetValue(id, out var room)) _rooms[id] = room = new Room(id, Wire.Str(r, "name"));
            room.Name = Wire.Str(r, "name") ?? room.Name;
            room.Game = Wire.Bool(r, "game");
            room.Limbo = Wire.Bool(r, "limbo");
            room.Private = Wire.Bool(r, "priv");
            room.MaxUsers = Wire.Int(r, "max", room.MaxUsers);
            room.UserCount = Wire.Int(r, "ucnt", room.UserCount);
            if (r.TryGetProperty("vars", out var vars)) Replace(room.Variables, vars);
            return room;
        }

        /// <summary>The one User object for this id, its name and (if given) all its variables updated.</summary>
        private User UpdateUser(JsonElement u, bool keep)
        {
            var id = Wire.Int(u, "id");
            if (!_users.TryGetValue(id, out var user))
            {
                user = new User(id, Wire.Str(u, "name"));
                if (keep) _users[id] = user;
            }
            user.Name = Wire.Str(u, "name") ?? user.Name;
            if (u.TryGetProperty("vars", out var vars)) Replace(user.Variables, vars);
            return user;
        }

        private User FindUser(int id) => _users.TryGetValue(id, out var user) ? user : null;

        private User Sender(JsonElement m)
        {
            if (!m.TryGetProperty("user", out var u) || u.ValueKind != JsonValueKind.Object) return null;
            return FindUser(Wire.Int(u, "id")) ?? UpdateUser(u, false);
        }

        /// <summary>Forgets users that are in none of the rooms this client is in (and are not this client).</summary>
        private void ForgetStrangers()
        {
            var seen = new HashSet<int> { myUserId };
            foreach (var room in _rooms.Values)
                if (room.Joined)
                    foreach (DictionaryEntry entry in room.Users) seen.Add((int)entry.Key);
            foreach (var id in new List<int>(_users.Keys))
                if (!seen.Contains(id)) _users.Remove(id);
        }

        private static void Replace(Hashtable target, JsonElement vars)
        {
            target.Clear();
            if (vars.ValueKind != JsonValueKind.Object) return;
            foreach (var p in vars.EnumerateObject())
            {
                var value = Wire.Value(p.Value);
                if (value != null) target[p.Name] = value;
            }
        }

        /// <summary>Applies changed variables (null deletes) and returns their names → true.</summary>
        private static Hashtable Apply(Hashtable target, JsonElement vars)
        {
            var changed = new Hashtable();
            if (vars.ValueKind != JsonValueKind.Object) return changed;
            foreach (var p in vars.EnumerateObject())
            {
                var value = Wire.Value(p.Value);
                if (value == null) target.Remove(p.Name);
                else target[p.Name] = value;
                changed[p.Name] = true;
            }
            return changed;
        }
    }
}
