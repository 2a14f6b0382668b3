using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's tests' steps: the server's game data, signing in, a game from the lobby, speaking.</summary>
    public static class Game_Play
    {
        /// <summary>
        /// Short server timers (real seconds) and a small cab, before a test's questions. The pause
        /// between rounds is long enough, on a slow machine too, that a round's end is read before
        /// the next turn comes, and that the last microphone has hidden before the next one shows.
        /// </summary>
        public const string Fast = "time intro 0\ntime ready 1\ntime turn 30\ntime pause 5\ntime roadblock 30\nfuel 3\nkm 30\n";

        public const string FourAnswers = "q york 3 301 | איזה צבע השמיים? | blue | green | red | yellow\n" +
                                          "q york 3 302 | מה החיה הכי גדולה בים? | whale | shark | dolphin | octopus\n" +
                                          "q york 3 303 | כמה רגליים יש לעכביש? | eight | six | ten | four\n";

        /// <summary>The game data that the next game room reads: the fast timers and these lines.</summary>
        public static void Data(Game_Run run, string lines) =>
            File.WriteAllText(Path.Combine(run.Server.Data, "questions.txt"), Fast + lines);

        public static string[] SignIn(string name, string password) => new[]
        {
            "wait 3", "call Login_Manager_View.StartLogin", "type Canvas/Login_View/Username " + name,
            "type Canvas/Login_View/Password " + password, "call Login_View.Connect", "wait 3",
        };

        /// <summary>Dana drives a new game of the city (york, london) on the topic (London: the level); the first turn shown.</summary>
        public static string Start(Game_Run run, string city, int topic)
        {
            run.Do(SignIn("dana", "taxi1234"));
            run.Do("call Lobby_Room_Manager.EnterRoomMulti " + city, "wait 3",
                "call Trivia_Intro_Logic." + (city == "london" ? "ChangeLevel " : "ChangeTopic ") + topic, "wait 0.5",
                "call Trivia_Intro_Logic.StartGameNow");
            return Until(run, ": turn ");
        }

        /// <summary>Holds the microphone down while saying the words (none: silence), then lets go.</summary>
        public static string[] Say(string words, string mic = "Game/Mic_Helper/Record") =>
            new[] { "call " + mic + " Recording_Button.OnClickDown" }
                .Concat(words == null ? new string[0] : new[] { "say " + words })
                .Concat(new[] { "wait 0.5", "call " + mic + " Recording_Button.OnClickUp", "wait 2" }).ToArray();

        public static string[] Then(this string[] first, params string[] next) => first.Concat(next).ToArray();

        /// <summary>The answer slot (1-4) that shows the answer, 0 if none does.</summary>
        public static int Slot(string show, string answer)
        {
            int slot = 0;
            foreach (var line in show.Split('\n'))
            {
                var entry = Regex.Match(line, "Answer(\\d)  \\[Answer_Entry");
                if (entry.Success) slot = int.Parse(entry.Groups[1].Value);
                else if (slot > 0 && line.Contains("\"" + answer + "\"]")) return slot;
            }
            return 0;
        }

        /// <summary>
        /// Runs the player (game time) until the server has printed the text (at most 30 s of real
        /// time), and a little more; returns what show prints then.
        /// </summary>
        public static string Until(Game_Run run, string text)
        {
            for (var until = System.DateTime.Now.AddSeconds(30); !run.Server.Output.Contains(text); run.Do("wait 0.5"))
                Assert.True(System.DateTime.Now < until, "the server did not print " + text + "\n" + run.Server.Output);
            return run.Do("wait 3");
        }
    }
}
