// Part of the game's server stand-in (see Program.cs): the lobby profile's commands and the user's
// other lobby requests, as Profile_Manager, the feedback prompts and Ping_Server_On_Focus send them.
//   multi_setSkin {e}          the colour and skin that the user wears, "colour" or "colour,skin":
//                              user variable e (everyone in its rooms sees it), and
//                              multi_setSkin_res {res: e}
//   multi_logoff {owner?}      the user leaves its account and goes on as a new guest (logOK, the
//                              room list), on the same connection
//   multi_rank {num}           the game's rating, 1 to 5 stars → multi_rank_res {res:"ok"}
//   multi_feedback {content, ctg}  a feedback text → multi_feedback_res {res:"ok"}
//   ping {}                    keeps the connection: logged, no answer
//   multi_error {...}, us_sendEmail {email, subject, content}  an error report, an e-mail: logged
using System.Text.Json.Nodes;

namespace Server_Stand_In
{
    public static class Profile
    {
        public static void SetSkin(Request r)
        {
            var worn = r.Str("e") ?? "100";
            Log.Line(r.User + " wears " + worn);
            r.Zone.SetUserVariables(r.User, new JsonObject { ["e"] = worn });
            if (r.User.Record != null) r.User.Record.Variables["e"] = worn;
            r.Reply("multi_setSkin_res", new JsonObject { ["res"] = worn });
        }

        public static void LogOff(Request r)
        {
            Log.Line(r.User + " logs off");
            Login.Guest(r.Zone, r.User, r.User.Device);
        }

        public static void Rate(Request r)
        {
            Log.Line(r.User + " rates the game " + Json.Int(r.Data, "num") + " stars");
            r.Reply("multi_rank_res", new JsonObject { ["res"] = "ok" });
        }

        public static void Feedback(Request r)
        {
            Log.Line(r.User + " writes: " + r.Str("content"));
            r.Reply("multi_feedback_res", new JsonObject { ["res"] = "ok" });
        }

        public static void Ping(Request r) => Log.Line(r.User + " pings");

        public static void Report(Request r) => Log.Line(r.User + " reports " + r.Command + " " + r.Data.ToJsonString(Json.Options));
    }
}
