using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Game_Play;

namespace Game.Tests
{
    /// <summary>The game scene's jobs, each from the player's start against the server stand-in.</summary>
    public class Game_Tests
    {
        [Fact]
        public void A_passenger_sees_the_seats_and_the_drivers_topic_a_locked_topic_is_not_sent_and_the_start_takes_both_into_the_game()
        {
            using var run = new Game_Run();
            // Only topics 1 and 2 have questions here.
            Data(run, "q york 1 101 | מה רואים בתמונה? | taxi | bus\nq york 2 201 | מה ההפך של hot? | cold | warm\n");
            run.Do(SignIn("dana", "taxi1234"));
            // Yossi enters first and drives. He tries topic 3 and chooses topic 1, and his wait
            // 150 before starting leaves Dana time to join as the passenger.
            using var yossi = new Player_Process(run, SignIn("yossi", "moshe99")
                .Then("call Lobby_Room_Manager.EnterRoomMulti york", "wait 3", "call Trivia_Intro_Logic.ChangeTopic 3",
                    "call Trivia_Intro_Logic.ChangeTopic 1", "wait 150", "call Trivia_Intro_Logic.StartGameNow", "wait 600"));
            // The driver's topic is chosen before the passenger looks at it.
            Assert.True(run.Server.WaitFor(": topic 1"));

            // Dana enters from the lobby's room list. As passenger she sees both names and topic
            // 1's title but no start button.
            var intro = run.Do("wait 1", "call Room_Entry_Panel.OnRoomButtonClick", "wait 5");
            Assert.Contains("scene: Trivia_Intro", intro);
            Assert.Contains("_name  [RTLTextMeshPro \"yossi\"]", intro);
            Assert.Contains("_name  [RTLTextMeshPro \"dana\"]", intro);
            Assert.Contains("_title  [TextMeshProUGUI \"Wall Street\"]", intro);
            Assert.Contains("_passangerText", intro);
            Assert.DoesNotContain("_startButton", intro);
            Assert.DoesNotContain("topic 3", run.Server.Output);

            // The start comes from Yossi's script, and both players are on the first round's
            // board.
            var game = Until(run, ": turn 101");
            Assert.Contains("the game starts, New York topic 1", run.Server.Output);
            Assert.Contains("_hebrewQuestionText  [RTLTextMeshPro \"?מה רואים בתמונה\"]", game);
            Assert.Contains("Name  [RTLTextMeshPro \"yossi\"]", game);
            Assert.Contains("Name  [RTLTextMeshPro \"dana\"]", game);
            Assert.DoesNotContain("Intro  [", game);
        }

        [Fact]
        public void A_spoken_answer_is_matched_to_its_answer_and_a_round_gives_its_stars_and_points()
        {
            using var run = new Game_Run();
            Data(run, FourAnswers);
            var turn = Start(run, "york", 3);
            Assert.Contains("_hebrewQuestionText  [RTLTextMeshPro \"?איזה צבע השמיים\"]", turn);
            Assert.Contains("_answerEnglish  [TextMeshProUGUI \"yellow\"]", turn);

            // Silence and a word that is no answer each show their own error and send nothing to
            // the server.
            Assert.Contains("_errorMessage  [RTLTextMeshPro \"התקרבו יותר למיקרופון\"]", run.Do(Say(null)));
            Assert.Contains("_errorMessage  [RTLTextMeshPro \"מה שאמרת אינו חלק מהתשובות. נסו שוב\"]", run.Do(Say("purple")));
            Assert.DoesNotContain("answered", run.Server.Output);

            // blu is one letter off, so it counts as blue with 2 stars, as in the rules test, and
            // the results carry status 1 for Dana.
            run.Do(Say("blu"));
            Assert.True(run.Server.WaitFor("results", 5));
            var result = run.Do("wait 1");
            Assert.Contains("'dana' answered blue, right, 2 stars", run.Server.Output);
            Assert.Contains("results {\"answers\":[{\"status\":1,\"userId\":2,\"stars\":2}]", run.Server.Output);
            Assert.Contains("_points  [TextMeshProUGUI \"+10\"]", result);
            Assert.Contains("Meter  [Speech_Meter]", result);
        }

        /// <summary>The player's end destroys the board's objects children first, so the speakers still find the board.</summary>
        [Fact]
        public void Quitting_in_a_four_answer_round_sends_no_error_report()
        {
            using var run = new Game_Run();
            Data(run, FourAnswers);
            Start(run, "york", 3);
            // Resetting the engine loop tears the player's objects down as a quit does; the server
            // must then see the logout without an error report.
            UnityEngine.Engine_Loop.Reset();
            Assert.True(run.Server.WaitFor("'dana' logged out"));
            Assert.DoesNotContain("multi_error", run.Server.Output);
        }

        [Fact]
        public void A_tapped_answer_is_sent_as_its_text_and_only_once()
        {
            using var run = new Game_Run();
            Data(run, FourAnswers);
            var turn = Start(run, "york", 3);
            // The second tap, on slot 1, is not sent whether or not that is green's slot; a wrong
            // answer carries status -1.
            run.Do("call Trivia_Board.SendAnswerButtonClick " + Slot(turn, "green"), "call Trivia_Board.SendAnswerButtonClick 1", "wait 2");
            Assert.Contains("'dana' answered green, wrong", run.Server.Output);
            Assert.Single(Regex.Matches(run.Server.Output, "answered"));
            Assert.Contains("\"status\":-1", run.Server.Output);
        }

        [Fact]
        public void Londons_answers_are_sent_by_the_keys_1_to_4()
        {
            using var run = new Game_Run();
            Data(run, "q london 1 501 1 | dog | כלב | חתול | סוס | דג\n");
            // The keys follow the slots: if כלב is in slot 2, Alpha2 answers.
            run.Do("key Alpha" + Slot(Start(run, "london", 1), "כלב"));
            Until(run, "'dana' answered כלב, right");
        }

        /// <summary>
        /// The cases are a two-answer round answered with a wrong word; new york, right, with
        /// boston still shown; the pictures' taxi, with its picture fetched by id; and London topic
        /// 2, answered by its board button.
        /// </summary>
        [Theory]
        [InlineData("york", 2, "q york 2 201 | מה ההפך של hot? | cold | warm", "warm", "\"warm\"]", "answered warm, wrong")]
        [InlineData("york", 4, "q york 4 401 | העיר שלעולם לא ישנה | new york | boston", "new york", "\"boston\"]", "answered new york, right, 3 stars")]
        [InlineData("york", 1, "q york 1 101 | מה רואים בתמונה? | taxi | bus | train | bicycle", "taxi", "_answer  [TextMeshProUGUI \"taxi\"]", "http GET /apps/taxiyork/pictures/101.jpg")]
        [InlineData("london", 2, "q london 2 511 5 | colours | green | chair | river | sing", null, "\"?איזו מילה שייכת לcolours\"]", "answered green, right")]
        public void Every_mode_shows_its_round_and_takes_its_answer(string city, int topic, string question, string said, string shown, string judged)
        {
            using var run = new Game_Run();
            Data(run, question + "\n");
            var turn = Start(run, city, topic);

            var answered = said != null ? run.Do(Say(said)) : run.Do("call Trivia_Board.SendAnswerButtonClick " + (79 + Slot(turn, "green")), "wait 2");
            // The shown text can belong to the turn or come after the answer, so both outputs are
            // searched together.
            Assert.Contains(shown, turn + answered);
            Assert.True(run.Server.WaitFor(judged, 5));
            Assert.True(run.Server.WaitFor("results", 5));
        }
    

        [Fact]
        public void Only_a_driver_known_as_such_uses_upgrades_fifty_fifty_hides_two_answers_fuel_refills_and_next_question_turns()
        {
            using var run = new Game_Run();
            Data(run, FourAnswers + "upgrade 0 up_5050\nupgrade 0 up_fuel\nupgrade 0 up_nextQ\n");
            Start(run, "york", 3);

            // The board knows its driver once a round has ended; until then no upgrade is sent.
            Assert.Contains("שדרוגים מופעלים רק ע\"י הנהג", run.Do("call Game_Logic_Trivia.SendPowerup up_5050", "wait 1"));
            Assert.DoesNotContain("used", run.Server.Output);
            // green is wrong, which takes a fuel: the 3 set by Fast becomes 2/3 at the next turn.
            run.Do(Say("green"));
            var turn = Until(run, ": turn 302");
            Assert.Contains("_fuelText  [TextMeshProUGUI \"2/3\"]", turn);

            var halved = run.Do("call Game_Logic_Trivia.SendPowerup up_5050", "wait 2");
            // Two of the four answers keep their text, and the right answer, whale, is one of
            // them.
            Assert.Equal(2, Regex.Matches(halved, "_answerEnglish  \\[TextMeshProUGUI \"[a-z]").Count);
            Assert.Contains("_answerEnglish  [TextMeshProUGUI \"whale\"]", halved);
            Assert.Contains("שדרוג 50/50", halved);
            // The fuel upgrade brings the 2/3 back to 3/3.
            Assert.Contains("_fuelText  [TextMeshProUGUI \"3/3\"]", run.Do("call Game_Logic_Trivia.SendPowerup up_fuel", "wait 3"));

            // nextQ moves on to turn 303 without an answer.
            run.Do("call Game_Logic_Trivia.SendPowerup up_nextQ");
            Assert.Contains("_hebrewQuestionText  [RTLTextMeshPro \"?כמה רגליים יש לעכביש\"]", Until(run, ": turn 303"));
            Assert.Contains("'dana' used up_nextQ", run.Server.Output);
        }

        [Fact]
        public void Right_rounds_drive_the_cab_to_a_checkpoint_with_its_coins_and_a_streak_wins_the_team_bonus()
        {
            using var run = new Game_Run();
            // With Fast's km 30, a right round leaves 90 − 30 = 60 to the checkpoint. Three right
            // rounds reach it, paying its 500 coins and, for three in a row, the bonus of 100.
            Data(run, FourAnswers + "checkpoint 90 500\nbonus 3 100\n");
            Start(run, "york", 3);

            run.Do(Say("blue"));
            Assert.Contains("_distanceText  [RTLTextMeshPro \"60 ק\"מ לתחנה הבאה\"]", Until(run, "results"));
            Until(run, ": turn 302");
            run.Do(Say("whale"));
            Until(run, ": turn 303");
            run.Do(Say("eight"));
            Until(run, "answered eight");
            // The extra 7 s let the checkpoint screen come up after the third answer.
            var checkpoint = run.Do("wait 7");
            Assert.Contains("_progressionText  [TextMeshProUGUI \"3/5\"]", checkpoint);
            Assert.Contains("_bonusText  [RTLTextMeshPro \"זכיתם ב- <color=#FFD600>100 מטבעות מיקמק</color>\"]", checkpoint);
            Assert.Contains("_coins  [TextMeshProUGUI \"500\"]", checkpoint);
            Assert.Contains("Text  [TextMeshProUGUI \"500\"]", checkpoint);
        }

        [Theory]
        [InlineData("fuel 1\n", "green", "the game ends (7)", "נגמר הדלק")]
        [InlineData("idle 1\ntime turn 0.5\n", null, "idled out", "לא ענית על 3 שאלות")]
        public void Running_out_of_fuel_or_idling_ends_the_game_and_leads_back_to_the_lobby(string cab, string said, string ended, string shown)
        {
            // The added lines follow Fast's. With fuel 1, the wrong green empties the tank (end
            // 7). With idle 1 and a 0.5 s turn, a silent turn idles out.
            using var run = new Game_Run();
            Data(run, FourAnswers + cab);
            Start(run, "york", 3);
            if (said != null) run.Do(Say(said));

            Assert.Contains("_desc  [RTLTextMeshPro \"" + shown + "\"]", Until(run, "results"));
            Assert.Contains(ended, run.Server.Output);
            // EndGameSummary leads back to the lobby scene.
            Assert.Contains("scene: l ", run.Do("call Trivia_Board.EndGameSummary", "wait 5"));
        }

        [Fact]
        public void The_last_roadblock_is_the_million_and_answering_it_wins_the_prize_and_the_summary()
        {
            using var run = new Game_Run();
            // 903 is the only roadblock, so it is the million.
            Data(run, FourAnswers + "roadblock york 30 903 | איך אומרים באנגלית מיליון? | million | a thousand thousands\n");
            Start(run, "york", 3);
            run.Do(Say("blue"));

            Assert.Contains("_desc  [RTLTextMeshPro \"ענו נכונה בשביל לזכות במיליון!\"]", Until(run, ": roadblock open"));
            // The 10 s let the win sequence start; the server ends the game with code 6.
            var won = run.Do(Say("million").Then("wait 10"));
            Assert.Contains("_title  [RTLTextMeshPro \"כל הכבוד! זכיתם במיליון!\"]", won);
            Assert.Contains("Win_Party  [Players_Win_Sequence]", won);
            Assert.Contains("the game ends (6)", run.Server.Output);

            var summary = run.Do("call Checkpoint_Transition_Manager.ShowSummary", "wait 20");
            Assert.Contains("Game_End_Summary(Clone)", summary);
            Assert.Contains("Coins_Currency  [Toolbar_Currency_Manipulator]", summary);
            Assert.Contains("scene: l ", run.Do("call Game_End_Summary.ClosePopup", "wait 5"));
        }

        [Fact]
        public void Leaving_mid_game_with_coins_asks_first_then_shows_the_summary_and_goes_back_to_the_lobby()
        {
            using var run = new Game_Run();
            // The first right round reaches the checkpoint at 30, so Dana holds coins when she
            // leaves and is asked first.
            Data(run, FourAnswers + "checkpoint 30 500\n");
            Start(run, "york", 3);
            run.Do(Say("blue"));

            Assert.Contains("prompts: Prompt_Game_Leave", run.Do("call Game_Logic_Trivia.LeaveTheGame", "wait 1"));
            // Leaving through the prompt's Exit logs the leave on the server and opens the
            // summary.
            var summary = run.Do("click Prompt_Game_Leave(Clone)/Frame/Exit", "wait 20");
            Assert.Contains("'dana' leaves the game", run.Server.Output);
            Assert.Contains("Game_End_Summary(Clone)", summary);
            Assert.Matches("Score  \\[Increment_Digits\\]\\s+_text  \\[TextMeshProUGUI \"3\"\\]", summary);
            Assert.Contains("scene: l ", run.Do("call Game_End_Summary.ClosePopup", "wait 5"));
        }

        [Fact]
        public void After_a_game_the_lobby_holds_the_user_with_its_coins_and_a_second_game_starts_from_the_same_sign_in()
        {
            using var run = new Game_Run();
            // Only the first question is kept, so after blue the game ends with code 10.
            Data(run, FourAnswers.Split('\n')[0] + "\ncheckpoint 30 500\n");
            Start(run, "york", 3);
            run.Do(Say("blue"));
            Until(run, "the game ends (10)");

            var lobby = run.Do("call Trivia_Board.EndGameSummary", "wait 20", "call Game_End_Summary.ClosePopup", "wait 5");
            Assert.Contains("_userName  [RTLTextMeshPro \"dana\"]", lobby);
            Assert.Contains("_coins  [TextMeshProUGUI \"1,000\"]", lobby);
            // The second game reaches turn 301 again from the same sign-in, with no new login.
            run.Do("call Lobby_Room_Manager.EnterRoomMulti york", "wait 3", "call Trivia_Intro_Logic.ChangeTopic 3", "wait 0.5", "call Trivia_Intro_Logic.StartGameNow");
            Until(run, "apptny3_101': turn 301");
        }

        /// <summary>A picture round's status 14 names the right answer: a wrong word or silence shows the right one at the round's end.</summary>
        [Theory]
        [InlineData("phone", "")]
        [InlineData(null, "time turn 0.5\n")]
        public void A_picture_round_shows_its_right_word_at_its_end_after_a_wrong_one_or_none(string said, string cab)
        {
            using var run = new Game_Run();
            // With one question, phone or silence (with a 0.5 s turn) leaves the round without the
            // right answer. The game then ends (10), and the right word, clock, is shown instead
            // of phone.
            Data(run, cab + "q york 1 151 | מה רואים בתמונה? | clock | phone | train\n");
            Start(run, "york", 1);
            if (said != null) run.Do(Say(said));

            var end = Until(run, "the game ends (10)");
            Assert.Contains("_answer  [TextMeshProUGUI \"clock\"]", end);
            Assert.DoesNotContain("\"phone\"]", end);
        }

        /// <summary>A normal build turns New York's answer buttons off (Answer_Entry.SetButtonState): only the microphone answers.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void A_tap_on_an_answer_answers_in_a_development_build_and_not_in_a_normal_one(bool dev)
        {
            // The click on green's slot comes before blue is said. A development build answers
            // green and never sends blue, while a normal build ignores the click and answers blue.
            using var run = new Game_Run(null, dev ? new[] { "--dev" } : new string[0]);
            Data(run, FourAnswers);
            var turn = Start(run, "york", 3);
            run.Do(new[] { "click Game/Modes/Four/Answer" + Slot(turn, "green") }.Then(Say("blue")));

            Until(run, dev ? "answered green" : "answered blue");
            Assert.DoesNotContain(dev ? "answered blue" : "answered green", run.Server.Output);
        }
    }
}
