// Part of the game's server stand-in (see Program.cs): a room of the zone — the lobby "l" and the
// rooms of zone.txt, or a room that an extension handler creates (a game room).
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Server_Stand_In
{
    public sealed class Room
    {
        public int Id;
        public string Name;
        public bool IsGame;
        public bool IsLimbo;
        public bool IsPrivate;
        public int MaxUsers = 50;
        /// <summary>Needed by joinRoom requests when not empty.</summary>
        public string Password = "";
        /// <summary>Rooms of zone.txt stay when empty; other rooms go when their last user leaves.</summary>
        public bool Static;
        public readonly Dictionary<string, JsonNode> Variables = new Dictionary<string, JsonNode>();
        public readonly List<Session> Users = new List<Session>();
        /// <summary>A game room's kind (york, london, gameshow), its owner and whether its game began.</summary>
        public string Kind;
        public Session Owner;
        public bool Started;
        /// <summary>Where the game goes (the rooms list's t), once its driver chose it.</summary>
        public string Destination;
        /// <summary>The names that a private game room's owner invited (the rooms list's p).</summary>
        public readonly List<string> Invited = new List<string>();

        public bool IsFull => Users.Count >= MaxUsers;

        /// <summary>The room as room lists give it; with its users for joinOK.</summary>
        public JsonObject ToJson(bool withUsers)
        {
            var o = new JsonObject
            {
                ["id"] = Id, ["name"] = Name, ["game"] = IsGame, ["limbo"] = IsLimbo, ["priv"] = IsPrivate,
                ["max"] = MaxUsers, ["ucnt"] = Users.Count, ["vars"] = Json.Copy(Variables)
            };
            if (withUsers)
            {
                var users = new JsonArray();
                foreach (var u in Users) users.Add(u.Full());
                o["users"] = users;
            }
            return o;
        }

        public override string ToString() => "room " + Id + " '" + Name + "'";
    }
}
