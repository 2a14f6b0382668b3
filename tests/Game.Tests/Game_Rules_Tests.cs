/*
 * Checks the rules that rounds depend on, each kept apart from the rest of a game where it can be.
 * Game_Data.Match is called directly, the sprite is read from a slot when a round ends, and each
 * end code's screen is checked by giving the trivia logic's status handler a hand-made endGame
 * message.
 */
using Assets.Code.Games.trivia;
using LitJson;
using Player;
using Server_Stand_In;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Game_Play;

namespace Game.Tests
{
    /// <summary>The rules that the game's rounds rest on: judging what was said, the right slot, the end codes.</summary>
    public class Game_Rules_Tests
    {
        /// <summary>
        /// Match gives the answer's index and stars. An exact word gets 3, and case and the
        /// exclamation mark make no difference. One letter off gets 2, and yelo against yellow gets
        /// 1. A word that matches no answer gets -1 with 0 stars. Of several words, the closest one
        /// counts.
        /// </summary>
        [Theory]
        [InlineData("blue", 0, 3)]
        [InlineData("Blue!", 0, 3)]
        [InlineData("blu", 0, 2)]
        [InlineData("yelo", 3, 1)]
        [InlineData("purple", -1, 0)]
        [InlineData("gren,green", 1, 3)]
        public void What_was_said_matches_the_closest_answer_with_stars_for_how_close(string words, int index, int stars)
        {
            Assert.Equal((index, stars), Game_Data.Match(words.Split(','), new[] { "blue", "green", "red", "yellow" }));
        }

        /// <summary>The turn's can names the right slot; the round's end marks it (after a wrong answer, as the right one).</summary>
        [Theory]
        [InlineData("blue", "blue", "_correct")]
        [InlineData("green", "blue", "_correctAfterWrong")]
        [InlineData("green", "green", "_incorrect")]
        public void The_right_slot_comes_from_can_and_is_marked_when_the_round_ends(string said, string answer, string sprite)
        {
            using var run = new Game_Run();
            Data(run, FourAnswers);
            var turn = Start(run, "york", 3);
            run.Do(Say(said));
            Until(run, "results");

            // Slot finds the slot that showed the checked answer in the turn's show output; in the
            // third case that is the wrongly said green.
            var entry = Player_Session.Find("Game/Modes/Four/Answer" + Slot(turn, answer) + "/_button");
            Assert.Equal(sprite, entry.GetComponent<Image>().sprite.name);
        }

        [Theory]
        [InlineData("1", "_desc  [RTLTextMeshPro \"לא ענית על 3 שאלות\"]")]
        [InlineData("7", "_desc  [RTLTextMeshPro \"נגמר הדלק\"]")]
        [InlineData("10", "_desc  [RTLTextMeshPro \"נגמר הדלק\"]")]
        [InlineData("8", "_title  [RTLTextMeshPro \"GAME OVER\"]")]
        [InlineData("3", "המשחק נגמר מכיוון שהנהג")]
        public void Each_end_code_shows_its_ending(string info, string shown)
        {
            using var run = new Game_Run();
            Data(run, FourAnswers);
            Start(run, "york", 3);
            var logic = UnityEngine.Object.FindObjectOfType<Game_Logic_Trivia>();

            // The handler is called directly, with no server, so only the player's ending screen
            // is checked.
            logic.ResponseHandlers["status"](JsonMapper.ToObject(new JsonReader("{\"status\":\"endGame\",\"info\":\"" + info + "\"}")));
            Assert.Contains(shown, run.Do("wait 6"));
            Assert.DoesNotContain("_exitArea", run.Do());
        }
    }
}
