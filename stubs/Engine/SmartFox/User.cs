// Stand-in for SmartFox 1.x's SmartFoxClientAPI.Data.User: a user as the server stand-in reports it
// (id, name, user variables). The client keeps one User object per user id, shared by every room it
// is in, and updates its variables in place, so a user compares equal by reference across events.
using System.Collections;

namespace SmartFoxClientAPI.Data
{
    public class User
    {
        private readonly int _id;
        internal string Name;
        internal readonly Hashtable Variables = new Hashtable();

        internal User(int id, string name)
        {
            _id = id;
            Name = name;
        }

        public int GetId() => _id;
        public string GetName() => Name;

        /// <summary>A user variable: a double, string or bool; null if not set.</summary>
        public object GetVariable(string varName) => Variables[varName];

        /// <summary>A copy of the user variables, name → value.</summary>
        public Hashtable GetVariables() => (Hashtable)Variables.Clone();

        public override string ToString() => "User " + _id + " \"" + Name + "\"";
    }
}
