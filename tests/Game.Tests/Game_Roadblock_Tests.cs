/*
 * Brings Dana's game to its roadblock and checks how the roadblock is shown, answered and judged.
 * ToRoadblock writes the game data, starts the game, answers the first round right (spoken in New
 * York, a board button in London) and waits for the server's roadblock open line, returning the
 * show output for the question checks. Each test then answers by Say, by typing or by the Return
 * key, and waits on the server's printed judgement or game end.
 */
using System.Linq;
using Xunit;
using static Game.Tests.Game_Play;

namespace Game.Tests
{
    /// <summary>The roadblocks: New York's spoken, London's typed, the pictures' one, and how they are judged.</summary>
    public class Game_Roadblock_Tests
    {
        /// <summary>
        /// Roadblock 901 ends with up_fuel, the upgrade that the first test expects its right
        /// answer to bring; the spoken tests answer apple to it.
        /// </summary>
        private const string York = "roadblock york 30 901 | איך אומרים באנגלית תפוח? | apple | a red fruit | up_fuel\n" +
                                    "roadblock york 60 903 | איך אומרים באנגלית מיליון? | million | a thousand thousands\n";
        /// <summary>
        /// The answer red bus has six letters and a space, which the typed test counts as seven key
        /// boxes.
        /// </summary>
        private const string London = "q london 1 501 1 | dog | כלב | חתול | סוס | דג\n" +
                                      "roadblock london 30 911 | כתבו באנגלית: אוטובוס אדום | red bus | a London bus\nroadblock london 60 913 | מיליון | million | a lot\n";

        /// <summary>Dana drives; the first round's right answer brings the cab to the roadblock.</summary>
        private static string ToRoadblock(Game_Run run, string city, int topic, string answer, string data)
        {
            // The data is written before Start, since the next game room is the one that reads it.
            Data(run, data);
            var turn = Start(run, city, topic);
            // London's board buttons take the slot plus 79, so an answer in slot 2 is sent as
            // button 81.
            if (city == "london") run.Do("call Trivia_Board.SendAnswerButtonClick " + (79 + Slot(turn, answer)));
            else run.Do(Say(answer));
            return Until(run, ": roadblock open");
        }

        [Fact]
        public void A_spoken_roadblock_gets_one_retry_and_the_right_answer_passes_it_with_its_upgrade()
        {
            using var run = new Game_Run();
            var roadblock = ToRoadblock(run, "york", 3, "blue", FourAnswers + York);
            Assert.Contains("_hebrewQuestionText  [RTLTextMeshPro \"איך אומרים באנגלית תפוח?\"]", roadblock);
            Assert.Contains("_waitingText  [RTLTextMeshPro \"אמרו את התשובה...\"]", roadblock);

            // The added wait 1 lets the retry message be shown before show prints.
            Assert.Contains("זו לא התשובה, יש לכם עוד ניסיון אחד...", run.Do(Say("pear").Then("wait 1")));
            run.Do("wait 3");
            run.Do(Say("apple"));
            var passed = Until(run, "'dana' answered the roadblock apple, right");
            Assert.Contains("_answer  [TextMeshProUGUI \"apple\"]", passed);
            Assert.Contains("קיבלתם שדרוג תוספת דלק, בחרו מתי להפעיל אותו", passed);
            Assert.Contains("_hebrewQuestionText  [RTLTextMeshPro \"?מה החיה הכי גדולה בים\"]", Until(run, ": turn 302"));
        }

        /// <summary>New York's roadblock is judged by how close the words are, with one retry; silence until its time runs out ends the game too.</summary>
        [Theory]
        [InlineData("pear", "pears", "the game ends (5)")]
        [InlineData("pear", "aple", ": turn 302")]
        [InlineData(null, null, "the game ends (8)")]
        public void A_roadblock_is_judged_by_the_words_said_and_a_second_miss_or_the_time_ends_the_game(string first, string second, string then)
        {
            using var run = new Game_Run();
            // In the silent case the data shortens the roadblock's time to 1 s, so it runs out
            // without any word said.
            ToRoadblock(run, "york", 3, "blue", FourAnswers + York + (first == null ? "time roadblock 1\n" : ""));
            // In the first case pears is still not apple, so the second miss ends the game (5). In
            // the second, aple is close enough and round 302 starts. Silence ends the game with
            // code 8.
            if (first != null) run.Do(Say(first).Then("wait 3").Concat(Say(second)).ToArray());

            Until(run, then);
            if (then.Contains("ends")) Assert.Contains("_title  [RTLTextMeshPro \"GAME OVER\"]", run.Do("wait 8"));
        }

        [Fact]
        public void A_pictures_roadblock_shows_its_picture_and_takes_the_drivers_spoken_answer()
        {
            using var run = new Game_Run();
            ToRoadblock(run, "york", 1, "taxi", "q york 1 101 | מה רואים בתמונה? | taxi | bus | train | bicycle\nq york 1 102 | מה רואים בתמונה? | bridge | tunnel\n" + York);
            // Topic 1 is the pictures, and the roadblock's picture is fetched by its id, 901.
            Assert.True(run.Server.WaitFor("http GET /apps/taxiyork/pictures/901.jpg", 5));

            run.Do(Say("apple"));
            Assert.Contains("_answer  [TextMeshProUGUI \"apple\"]", Until(run, "'dana' answered the roadblock apple, right"));
            Until(run, ": turn 102");
        }

        /// <summary>London's roadblock is typed: a key a letter, a space an empty box, sent only at the answer's length.</summary>
        [Theory]
        [InlineData("redbu", null)]
        [InlineData("red bus", "answered the roadblock redbus, right")]
        [InlineData("redbuz", "the game ends (5)")]
        public void A_typed_roadblock_fills_its_keys_and_is_sent_only_whole(string typed, string judged)
        {
            using var run = new Game_Run();
            var roadblock = ToRoadblock(run, "london", 1, "כלב", London);
            Assert.Contains("_hebrewQuestionText  [RTLTextMeshPro \"כתבו באנגלית: אוטובוס אדום\"]", roadblock);
            // Splitting on Key(Clone) gives one more piece than there are keys.
            Assert.Equal(7, roadblock.Split("Key(Clone)").Length - 1);

            var keys = run.Do("type Game/Roadblock/London/Panel/Input " + typed, "wait 1");
            // Spaces are dropped here because a space fills an empty box, not a letter key: red
            // bus shows r, e, d, b, u and s.
            foreach (var letter in typed.Replace(" ", "")) Assert.Contains("_key  [RTLTextMeshPro \"" + letter + "\"]", keys);
            run.Do("call London_Roadblock_Manager.SendAnswer", "wait 2");
            // redbu fills five of the six letter boxes, so SendAnswer sends nothing. redbuz fills
            // all six, is sent, and leads to the game ends (5).
            if (judged == null) Assert.DoesNotContain("answered the roadblock", run.Server.Output);
            else Until(run, judged);
        }

        [Fact]
        public void Enter_sends_the_typed_roadblock()
        {
            using var run = new Game_Run();
            ToRoadblock(run, "london", 1, "כלב", London);
            // Return sends the answer in place of the SendAnswer call.
            run.Do("type Game/Roadblock/London/Panel/Input redbus", "key Return");
            Until(run, "'dana' answered the roadblock redbus, right");
        }
    }
}
