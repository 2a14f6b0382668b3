// Stand-in for SmartFox 1.x's SmartFoxClientAPI.Data.Room: a room as the server stand-in reports it
// (id, name, kind, capacity, variables, and the users of a room that this client is in). The client
// keeps one Room object per id and updates it in place.
using System.Collections;

namespace SmartFoxClientAPI.Data
{
    public class Room
    {
        private readonly int _id;
        internal string Name;
        internal bool Game;
        internal bool Limbo;
        internal bool Private;
        internal int MaxUsers;
        internal int UserCount;
        internal readonly Hashtable Users = new Hashtable();
        internal readonly Hashtable Variables = new Hashtable();
        /// <summary>True while this client is in the room (its user list is then complete).</summary>
        internal bool Joined;

        internal Room(int id, string name)
        {
            _id = id;
            Name = name;
        }

        public int GetId() => _id;
        public string GetName() => Name;
        public bool IsGame() => Game;
        public bool IsLimbo() => Limbo;
        public bool IsPrivate() => Private;
        public int GetMaxUsers() => MaxUsers;

        /// <summary>The users in the room, if this client is in it, else the count that the room list gave.</summary>
        public int GetUserCount() => Joined ? Users.Count : UserCount;

        /// <summary>The room's users, keyed by user id (int) → User. Filled only for rooms this client is in.</summary>
        public Hashtable GetUserList() => Users;

        /// <summary>A user of the room by id (int) or by name (string, exact), or null.</summary>
        public User GetUser(object userId)
        {
            if (userId is string name)
            {
                foreach (DictionaryEntry entry in Users)
                    if (((User)entry.Value).GetName() == name) return (User)entry.Value;
                return null;
            }
            if (userId is int id) return (User)Users[id];
            if (userId is double d) return (User)Users[(int)d];
            return null;
        }

        /// <summary>A room variable: a double, string or bool; null if not set.</summary>
        public object GetVariable(string varName) => Variables[varName];

        /// <summary>A copy of the room variables, name → value.</summary>
        public Hashtable GetVariables() => (Hashtable)Variables.Clone();

        public override string ToString() => "Room " + _id + " \"" + Name + "\"";
    }
}
