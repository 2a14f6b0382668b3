// Part of the game's server stand-in (see Program.cs): one client connection and the user that
// it logs in as. A reader thread hands each line to the zone; a writer thread sends what the zone
// queued, so no send waits on a slow client while the zone is locked.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Server_Stand_In
{
    public sealed class Session
    {
        private static int _lastId;

        private readonly Zone _zone;
        private readonly TcpClient _tcp;
        private readonly BlockingCollection<string> _outgoing = new BlockingCollection<string>();
        private int _closed;

        /// <summary>The SmartFox user id: one per connection.</summary>
        public readonly int Id = Interlocked.Increment(ref _lastId);
        public string RandomKey;
        public bool LoggedIn;
        /// <summary>The user name the game sees (lower-case for registered users).</summary>
        public string Name = "";
        public bool IsGuest;
        /// <summary>A "temp_room" login: connected for the login screens, in no room.</summary>
        public bool IsTemp;
        /// <summary>The users file's record of a registered user, else null.</summary>
        public User_Record Record;
        /// <summary>The device id from the login name.</summary>
        public string Device;
        public readonly Dictionary<string, JsonNode> Variables = new Dictionary<string, JsonNode>();
        public readonly List<Room> Rooms = new List<Room>();
        /// <summary>The chat's memory of this user (Chat.cs): censored lines, a ban, the last line and its repeats.</summary>
        public int CensorStrikes;
        public bool ChatBanned;
        public string LastLine;
        public int Repeats;

        public Session(Zone zone, TcpClient tcp)
        {
            _zone = zone;
            _tcp = tcp;
            _tcp.NoDelay = true;
        }

        public bool IsOpen => _closed == 0;

        public void Start()
        {
            new Thread(ReadLoop) { IsBackground = true, Name = "session " + Id + " reader" }.Start();
            new Thread(WriteLoop) { IsBackground = true, Name = "session " + Id + " writer" }.Start();
        }

        /// <summary>Queues one message (already JSON text) for this client.</summary>
        public void Send(string line)
        {
            if (!IsOpen) return;
            try { _outgoing.Add(line); }
            catch (InvalidOperationException) { /* closed meanwhile */ }
        }

        public void Send(JsonObject message) => Send(message.ToJsonString(Json.Options));

        /// <summary>Closes the connection once what is queued has been sent.</summary>
        public void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) == 1) return;
            _outgoing.CompleteAdding();
        }

        private void ReadLoop()
        {
            _zone.Connected(this);
            try
            {
                var reader = new StreamReader(_tcp.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0) continue;
                    JsonObject message;
                    try { message = JsonNode.Parse(line) as JsonObject; }
                    catch (JsonException) { message = null; }
                    if (message == null)
                    {
                        Log.Line("session " + Id + ": unreadable line: " + line);
                        continue;
                    }
                    _zone.Receive(this, message);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
            catch (InvalidOperationException) { }
            Close();
            _zone.Disconnected(this);
        }

        private void WriteLoop()
        {
            try
            {
                var stream = _tcp.GetStream();
                foreach (var line in _outgoing.GetConsumingEnumerable())
                {
                    var bytes = Encoding.UTF8.GetBytes(line + "\n");
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception) { }
            Interlocked.Exchange(ref _closed, 1);
            try { _tcp.Close(); } catch (Exception) { }
        }

        /// <summary>{id, name} — how a message names a user.</summary>
        public JsonObject Brief() => new JsonObject { ["id"] = Id, ["name"] = Name };

        /// <summary>{id, name, vars} — a user as a room's user list gives it.</summary>
        public JsonObject Full() => new JsonObject { ["id"] = Id, ["name"] = Name, ["vars"] = Json.Copy(Variables) };

        public override string ToString() => "user " + Id + (Name.Length > 0 ? " '" + Name + "'" : "");
    }
}
