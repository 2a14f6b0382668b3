// Part of the game's server stand-in (see Program.cs): what the game's developer tools ask for.
//   multi_setRankTemp {id}  (Lobby_Room_Manager.RankUpTest) → the user's rank, its user variable r,
//                           is id for the rest of the session (uVars to the user and its rooms);
//                           users.txt keeps the rank it had
using System.Text.Json.Nodes;

namespace Server_Stand_In
{
    public static class Tools
    {
        public static void SetRankTemp(Request r)
        {
            var rank = Json.Int(r.Data, "id");
            if (rank < 1) { Log.Line(r.User + ": multi_setRankTemp without a rank"); return; }
            r.Zone.SetUserVariables(r.User, new JsonObject { ["r"] = rank });
            Log.Line(r.User + " rank set to " + rank + " until the session ends");
        }
    }
}
