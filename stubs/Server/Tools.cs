// Part of the game's server stand-in (see Program.cs): what the game's developer tools ask for.
//   multi_setRankTemp {id}  (Lobby_Room_Manager.RankUpTest) → the user's rank, its user variable r,
//                           is id for the rest of the session (uVars to the user and its rooms);
//                           users.txt keeps the rank it had; a higher rank makes its rank-up prize wait
//                           (prize=1, multi_collectPrize in Lobby_Coins.cs)
//   multi_getQuestions {questions, quiz, london?}  (Audio_Question_Loader) → getQuestions_res
//                           {questionList} (the city's questions) or {quizList} (its roadblocks), as
//                           JSON text: [{i, q, a1, a2...}] from questions.txt, the right answer first
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server_Stand_In
{
    public static class Tools
    {
        public static void SetRankTemp(Request r)
        {
            var rank = Json.Int(r.Data, "id");
            if (rank < 1) { Log.Line(r.User + ": multi_setRankTemp without a rank"); return; }
            if (r.User.Record != null && rank > Json.Number(r.User.Variables.GetValueOrDefault("r"))) r.User.Record.Fields["prize"] = 1;
            r.Zone.SetUserVariables(r.User, new JsonObject { ["r"] = rank });
            Log.Line(r.User + " rank set to " + rank + " until the session ends");
        }

        public static void Questions(Request r)
        {
            var data = Game_Data.Read(Game.DataFile(r.Zone));
            var city = Json.Bool(r.Data, "london") ? "london" : "york";
            var quiz = Json.Bool(r.Data, "quiz");
            var list = new JsonArray();
            foreach (var q in (quiz ? data.Roadblocks : data.Questions).Where(q => q.City == city))
            {
                var item = new JsonObject { ["i"] = q.Id, ["q"] = q.Text };
                for (int a = 0; a < q.Answers.Length && a < 4; a++) item["a" + (a + 1)] = q.Answers[a];
                list.Add(item);
            }
            r.Reply("getQuestions_res", new JsonObject { [quiz ? "quizList" : "questionList"] = list.ToJsonString(Json.Options) });
        }
    }
}
