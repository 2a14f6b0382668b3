// Part of the game's server stand-in (see Program.cs): the zone's extensions. An extension request
// (the client's SendXtMessage) is routed by its target extension and command name to a handler.
// The handlers are listed in Extensions_Register.Register below: that is the place where the game's
// commands get their handlers. Target extensions the client names: "ExtManager" (lobby, login, chat,
// store), "extTriviaYork" (the game), "extTriviaGameShow" (the game show).
// A command with no handler is logged on the console and gets no answer.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Server_Stand_In
{
    /// <summary>One extension request, with what a handler needs to answer it.</summary>
    public sealed class Request
    {
        public readonly Zone Zone;
        public readonly Session User;
        public readonly string Extension;
        public readonly string Command;
        public readonly JsonObject Data;
        /// <summary>The room the client named (its active room) if the user is in it, else null.</summary>
        public readonly Room Room;

        public Request(Zone zone, Session user, string extension, string command, JsonObject data, Room room)
        {
            Zone = zone; User = user; Extension = extension; Command = command; Data = data; Room = room;
        }

        /// <summary>A json extension response to the user who asked; data gets "_cmd".</summary>
        public void Reply(string cmd, JsonObject data = null) => Zone.SendExtension(User, cmd, data);

        public string Str(string name) => Json.Str(Data, name);
    }

    public delegate void Extension_Handler(Request request);

    public sealed class Extensions
    {
        private readonly Dictionary<(string extension, string command), Extension_Handler> _handlers =
            new Dictionary<(string, string), Extension_Handler>();

        /// <summary>What happens to a public message in a room the sender is in: the chat (Chat.cs).</summary>
        public Action<Zone, Session, Room, string> PublicMessage = Chat.PublicMessage;

        public void Add(string extension, string command, Extension_Handler handler) =>
            _handlers[(extension, command)] = handler;

        public bool Has(string extension, string command) => _handlers.ContainsKey((extension, command));

        public void Route(Request request)
        {
            // The debug panel's "Deny Requests" marks every request; the stand-in answers it all the same.
            if (request.Data["denyRequest"] != null)
                Log.Line(request.User + ": " + request.Extension + "/" + request.Command + " carries denyRequest");
            if (_handlers.TryGetValue((request.Extension, request.Command), out var handler)) handler(request);
            else Log.Line(request.User + ": no handler for " + request.Extension + "/" + request.Command + " " + request.Data.ToJsonString(Json.Options));
        }
    }

    public static class Extensions_Register
    {
        /// <summary>Every extension command that the stand-in answers.</summary>
        public static void Register(Extensions x)
        {
            // Lobby: the client asks for the lobby room after its login answer.
            x.Add("ExtManager", "multi_joinLobby", Lobby.JoinLobby);
            x.Add("ExtManager", "multi_join", Lobby.JoinGame);
            x.Add("ExtManager", "msg_e", Chat.CannedLine);
            x.Add("ExtManager", "multi_sendRequest", Lobby.SendInvitations);
            x.Add("ExtManager", "multi_requestReply", Lobby.AcceptInvitation);
            x.Add("ExtManager", "multi_setRequest", Lobby.BlockInvitations);
            x.Add("ExtManager", "scr_getTop", Lobby.TopScores);
            x.Add("ExtManager", "multi_setSkin", Profile.SetSkin);
            x.Add("ExtManager", "multi_logoff", Profile.LogOff);
            x.Add("ExtManager", "multi_rank", Profile.Rate);
            x.Add("ExtManager", "multi_feedback", Profile.Feedback);
            x.Add("ExtManager", "ping", Profile.Ping);
            x.Add("ExtManager", "multi_error", Profile.Report);
            x.Add("ExtManager", "us_sendEmail", Profile.Report);

            // Sign-up (the login scene's Register_Controller, on its "temp_room" connection).
            x.Add("ExtManager", "rg_chkName", Sign_Up.CheckName);
            x.Add("ExtManager", "rg_gNames", Sign_Up.SuggestNames);
            x.Add("ExtManager", "rg_gPwd", Sign_Up.SuggestPasswords);
            x.Add("ExtManager", "rg_details", Sign_Up.CreateUser);

            // The developer tools: the rank-up test.
            x.Add("ExtManager", "multi_setRankTemp", Tools.SetRankTemp);
            x.Add("ExtManager", "multi_getQuestions", Tools.Questions);
            // The lobby's coins and prizes: the wheel, bought spins, rank-up prizes (Lobby_Coins.cs).
            Lobby_Coins.Register(x);
            // The game (Game.cs): intro, turns, answers, upgrades, roadblocks, the end.
            Game.Register(x);
        }
    }
}
