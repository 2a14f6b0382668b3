using System.Linq;
using System.Text.RegularExpressions;
using Assets.Code.Auxiliary;
using Xunit;
using static Game.Tests.Game_Play;

namespace Game.Tests
{
    /// <summary>Beyond the rounds: the tutorial, emojis, the chat's game events, a roadblock typed with a passenger.</summary>
    public class Game_Extras_Tests
    {
        /// <summary>A script that repeats the commands (a second player's steps that wait for their moment).</summary>
        private static string[] Repeat(int times, params string[] commands) =>
            Enumerable.Repeat(commands, times).SelectMany(c => c).ToArray();

        /// <summary>Yossi drives a new game of the city and starts it once dana has had time to join.</summary>
        private static Player_Process Yossi(Game_Run run, string city, params string[] then) =>
            new Player_Process(run, SignIn("yossi", "moshe99").Then("call Lobby_Room_Manager.EnterRoomMulti " + city, "wait 150",
                "call Trivia_Intro_Logic.StartGameNow").Then(then).Then("wait 600"));

        /// <summary>Dana joins yossi's waiting room from the lobby; the first turn shown.</summary>
        private static string Join(Game_Run run)
        {
            // Dana signs in only after yossi's script has had time to start; the server log line
            // confirms that yossi's waiting room exists before dana clicks its button.
            run.Do(SignIn("dana", "taxi1234"));
            Assert.True(run.Server.WaitFor("'yossi' joined room 2"));
            run.Do("wait 1", "call Room_Entry_Panel.OnRoomButtonClick");
            // Returns show as it stands once the server has printed the first turn, so callers can
            // read the answers that are laid out.
            return Until(run, ": turn ");
        }

        /// <summary>A four-answer round's speaker fetches its answer's clip once a question; a second press replays it.</summary>
        [Fact]
        public void An_answers_speaker_fetches_its_clip_once_a_question()
        {
            using var run = new Game_Run();
            // A second turn time follows Fast's own in the data, ahead of the four-answer
            // questions.
            Data(run, "time turn 90\n" + FourAnswers);
            Start(run, "york", 3);
            run.Do("click Game/Modes/Four/Answer1/Speaker");
            // Waits until the server has logged a fetch of an answer clip, whose path ends in
            // "_a".
            Until(run, "_a");
            run.Do("click Game/Modes/Four/Answer1/Speaker", "wait 2");
            // The second press must replay the clip, so the regex matches any question id but may
            // find only one fetch in the whole server log.
            Assert.Single(Regex.Matches(run.Server.Output, "questions/Regular/\\d+_a"));
        }

        [Fact]
        public void The_tutorial_checks_its_two_questions_on_the_device_rewards_its_end_and_its_play_button_joins_a_real_game()
        {
            using var run = new Game_Run();
            run.Do(SignIn("dana", "taxi1234"));
            // As the game selection does for a user who has not played yet.
            Globals.General.START_TUTORIAL = true;
            Assert.Contains("היי, אני צ'אטי פאטי!", run.Do("call Scene_Traversal.GoTo Trivia_Intro", "wait 5"));
            // The wait lets the intro run before the tutorial moves on to its first question.
            run.Do("wait 20", "call Tutorial_Mode_Manager.ProceedToQuestion", "wait 2");

            // "purple" is not among the question's answers, so the tutorial asks the player to try
            // again.
            Assert.Contains("מה שאמרת אינו חלק מהתשובות. נסו שוב", run.Do(Say("purple")));
            // A wrong one asks the same question again.
            Assert.Contains("_englishQuestionText  [TextMeshProUGUI \"What is the color of a banana?\"]", run.Do(Say("blue").Then("wait 6")));
            Assert.Contains("_englishQuestionText  [TextMeshProUGUI \"What number comes after four?\"]", run.Do(Say("yellow").Then("wait 4")));
            // "5" is the right answer to the second question; after it the end screen shows a Play
            // button.
            var end = run.Do(Say("5").Then("wait 8"));
            Assert.Contains("_buttonText  [TextMeshProUGUI \"Play\"]", end);
            // The reward is checked in the server's log, not only on screen.
            Assert.Contains("'dana' ended the tutorial: 100 coins", run.Server.Output);

            // The end screen's button must take dana into a real game room, checked on the server
            // and in the intro shown.
            var intro = run.Do("click Game/Checkpoint_Transition/_button", "wait 5");
            Assert.Contains("'dana' joined room 2 'apptny2_101'", run.Server.Output);
            Assert.Contains("Intro  [Canvas, Trivia_Intro_Logic]", intro);
            Assert.Contains("_name  [RTLTextMeshPro \"dana\"]", intro);
        }

        [Fact]
        public void An_owned_emoji_goes_to_the_room_once_per_cooldown_and_shows_over_its_senders_seat_a_locked_one_tells_how_to_win_it()
        {
            using var run = new Game_Run();
            Data(run, FourAnswers);
            Start(run, "york", 3);
            // Prefix of the emoji panel's entries; the emoji's number and "/Button" are appended
            // to it.
            const string Emoji = "Game/Emojis/Panel/Content/Emoji";

            // The room sends the emoji back; it shows over the seat (hidden until then) for its animation's second.
            var sent = run.Do("call Game/Seats/Seat0 Player_Behaviour.Emoticons", "wait 1", "click " + Emoji + "1/Button",
                "call Game/Seats/Seat0 Player_Behaviour.Emoticons", "click " + Emoji + "1/Button", "wait 0.5");
            // The two clicks fall within one cooldown, so the server saw only the first.
            Assert.Single(Regex.Matches(run.Server.Output, "sends msg_e 1"));
            // The regex requires an Emoji node, indented under Seat0, after Seat0's own lines: the
            // emoji shows over the sender's seat.
            Assert.Matches("Seat0  \\[Player_Behaviour\\](\\n {8,}.*)*\\n        Emoji  \\[SkeletonGraphic\\]", sent);
            // After 2 more seconds the cooldown has passed, so a third click reaches the server
            // and the count becomes 2.
            run.Do("wait 2", "call Game/Seats/Seat0 Player_Behaviour.Emoticons", "wait 1", "click " + Emoji + "1/Button", "wait 1");
            Assert.Equal(2, Regex.Matches(run.Server.Output, "sends msg_e 1").Count);

            // Emoji 2 is not owned: its click shows a hint and sends nothing.
            var locked = run.Do("call Game/Seats/Seat0 Player_Behaviour.Emoticons", "wait 1", "click " + Emoji + "2/Button", "wait 1");
            Assert.Contains("סובבו את גלגל הפרסים ותוכלו לזכות באמוטיקונים שווים", locked);
            Assert.DoesNotContain("msg_e 2", run.Server.Output);
            Assert.Contains("השתקת את האימוטיקונים", run.Do("call Emojies_Display_Manager.MuteEmoticons", "wait 1"));
        }

        [Fact]
        public void A_passenger_sees_the_drivers_upgrade_the_driver_idling_out_and_takes_the_wheel()
        {
            using var run = new Game_Run();
            // Four yes/no questions with ids 201 to 204 are made from the range. For i = 1 the
            // line reads "q york 2 201 | ... | yes | no".
            Data(run, "idle 2\ntime turn 4\nupgrade 0 up_5050\n" + string.Join("\n", Enumerable.Range(1, 4).Select(i => $"q york 2 20{i} | שאלה {i} | yes | no")) + "\n");
            // Yossi never answers. His script tries the 50/50 upgrade every 10 seconds, 40 times,
            // so some try lands while the game is on.
            using var yossi = Yossi(run, "york", Repeat(40, "wait 10", "call Game_Logic_Trivia.SendPowerup up_5050"));
            Join(run);
            run.Do(Say("yes"));
            Until(run, ": turn 202");
            run.Do(Say("yes"));

            // Newlines become spaces so that chat texts wrapped across lines in show still match
            // whole.
            var events = Until(run, "'yossi' idled out").Replace("\n", " ");
            Assert.Contains("'yossi' used up_5050", run.Server.Output);
            Assert.Contains("שדרוג 50/50  הופעל ע\"י yossi", events);
            Assert.Contains("yossi , לא ענית על 3 שאלות - המשחק שלך הסתיים", events);
            Assert.Contains("yossi כבר לא במשחק. ההגה עבר לידיים של dana", events);
            // After the idle-out, the driver exchange panel lists Seat1.
            Assert.Matches("Driver_Exchange  \\[Driver_Excahnge_Manager\\]\\s+_content\\s+Seat1  \\[Player_Behaviour\\]", run.Do("wait 3"));
        }

        [Fact]
        public void The_drivers_typed_roadblock_answer_is_mirrored_to_the_passenger_and_judged()
        {
            using var run = new Game_Run();
            // One four-answer question leads into two roadblocks, the first answered "red bus".
            Data(run, "time turn 3\nq london 1 501 1 | dog | כלב | חתול | סוס | דג\n" +
                "roadblock london 30 911 | כתבו באנגלית: אוטובוס אדום | red bus | a London bus\nroadblock london 60 913 | מיליון | million | a lot\n");
            // Yossi keeps typing "redbus" and sending it every 10 seconds, so one attempt happens
            // while the roadblock is open.
            using var yossi = Yossi(run, "london", Repeat(100, "wait 10", "type Game/Roadblock/London/Panel/Input redbus",
                "wait 2", "call Game/Roadblock/London London_Roadblock_Manager.SendAnswer"));
            var turn = Join(run);
            // Slot finds which of the four slots shows the answer; the button call takes 79 plus
            // that slot.
            run.Do("call Trivia_Board.SendAnswerButtonClick " + (79 + Slot(turn, "כלב")));

            // Splitting on "Key(Clone)" and subtracting one counts the letter boxes in the show:
            // seven when the roadblock opens.
            Assert.Equal(7, Until(run, ": roadblock open").Split("Key(Clone)").Length - 1);
            Until(run, "'yossi' answered the roadblock redbus, right");
            // Joins the letter of every Key in the scene; on dana's side they must mirror what
            // yossi typed. A failure message includes the server log.
            var boxes = string.Concat(UnityEngine.Object.FindObjectsOfType<Code.Games.Trivia.Key>().Select(k => k.CurrentLetter));
            Assert.True(boxes == "redbus", boxes + "\n" + run.Server.Output);
        }

        /// <summary>In the game, typed lines (each one, not only the first) and a spoken one go to the room's chat.</summary>
        [Fact]
        public void Typed_and_spoken_lines_go_to_the_games_chat()
        {
            using var run = new Game_Run();
            Data(run, FourAnswers);
            Start(run, "york", 3);
            // Two lines are typed and sent one after another, so the test covers more than the
            // first line.
            run.Do("type Game/Chat/Input hello riders", "call Game/Chat/Input Chat_InputField.SendMessage", "wait 1",
                "type Game/Chat/Input who drives", "call Game/Chat/Input Chat_InputField.SendMessage", "wait 1");
            // The spoken line goes through the chat bar's own record button, not the answer
            // microphone.
            run.Do(Say("nice ride", "Game/Chat/Bar/Record"));
            var chat = Until(run, "says in room 2 'apptny2_101': nice ride");

            Assert.Contains("_chatToSend  [RTLTextMeshPro \"dana : hello riders\"]", chat);
            Assert.Contains("_chatToSend  [RTLTextMeshPro \"dana : who drives\"]", chat);
            Assert.Contains("_chatToSend  [RTLTextMeshPro \"dana : nice ride\"]", chat);
        }

        /// <summary>
        /// Space held holds the microphone; a key typed in the game focuses its chat, where Enter sends
        /// the line and Space held hands over to the microphone.
        /// </summary>
        [Fact]
        public void Space_holds_the_microphone_and_a_key_typed_focuses_the_chat_where_enter_sends_and_space_hands_over()
        {
            using var run = new Game_Run();
            Data(run, FourAnswers);
            Start(run, "york", 3);
            // Holding Space stands in for holding the microphone button; "blue" is the first
            // question's right answer.
            run.Do("key Space down", "say blue", "wait 0.5", "key Space up");
            Until(run, "'dana' answered blue, right");
            // Typing H focuses the chat field; Return then sends the typed line.
            run.Do("key H", "wait 0.1", "type Game/Chat/Input hello riders", "key Return");
            Until(run, "says in room 2 'apptny2_101': hello riders");
            // Only at the next turn, 302, is the microphone held again, and "whale" must be judged
            // right.
            Until(run, ": turn 302");
            run.Do("key Space down", "wait 0.5", "say whale", "wait 0.5", "key Space up");
            Until(run, "'dana' answered whale, right");
        }
    }
}
