/*
 * Plays Spine animations in step across every roof skeleton and chains them together from
 * completion events. Only the first skeleton's Complete event is watched, and it picks the next
 * animation from the one that just ended. question_regular repeats until _disallowIdle is set,
 * while checkpoint and correct replay themselves. Game over and wrong answers settle into the
 * game-over idle, and the million animation falls into its own repeating idle. CorrectAnswer,
 * WrongAnswer and Checkpoint set _disallowIdle and clear it 0.3 s later through StartDelay.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Games.Trivia.Tween {
    public class Roof_Manager : MonoBehaviour {
        [SerializeField] private SkeletonGraphic[] _roof;

        public struct Roof_Animations {
            public const string STATIC = "static";
            public const string QUESTION_STARTED = "question_regular";
            public const string CHECKPOINT = "chek_point";
            public const string CHECKPOINT_LONDON = "chek_point_london";
            public const string ROADBLOCK = "question_road_block";
            public const string CORRECT = "answers_most_correct";
            public const string CORRECT_PARTIAL = "answers_some_right";
            public const string WRONG = "answers_all_wrong";
            public const string MILLION = "milion";
            public const string MILLION_IDLE = "milion_idle";
            public const string GAME_OVER = "game_over";
            public const string GAME_OVER_IDLE = "gane_over_idle";
        }

        private const int TILES_AMOUNT = 22;
        private int counter;
        private bool _disallowIdle;
        private WaitForSeconds _wait = new WaitForSeconds(0.3f);

        private float _greenAnimationTime;
        private float _redAnimationTime;

        private void Start() {
            // Every skeleton gets the same animation at the same time, so the first one's
            // completion stands for all of them.
            _roof[0].AnimationState.Complete += trackEntry => {
                switch (trackEntry.Animation.Name) {
                    case Roof_Animations.QUESTION_STARTED:
                        // A question_regular completion within 0.3 s of an answer or checkpoint
                        // doesn't restart it, so the new animation isn't replaced.
                        if (_disallowIdle) {
                            break;
                        }

                        QuestionStarted();
                        break;
                    case Roof_Animations.ROADBLOCK:
                        Roadblock();
                        break;
                    case Roof_Animations.GAME_OVER:
                        PlayAnimation(Roof_Animations.GAME_OVER_IDLE);

                        break;
                    // Both checkpoint variants lead to Checkpoint, which always replays
                    // CHECKPOINT, so a London checkpoint continues as the plain one.
                    case Roof_Animations.CHECKPOINT:
                    case Roof_Animations.CHECKPOINT_LONDON:
                        Checkpoint();
                        break;
                    case Roof_Animations.WRONG:
                        PlayAnimation(Roof_Animations.GAME_OVER_IDLE);
                        break;
                    // A partial-correct animation stops on its last frame with nothing queued.
                    case Roof_Animations.CORRECT_PARTIAL:
                        break;
                    case Roof_Animations.CORRECT:
                        CorrectAnswer(true);
                        break;
                    case Roof_Animations.MILLION:
                        PlayAnimation(Roof_Animations.MILLION_IDLE);
                        break;
                    case Roof_Animations.MILLION_IDLE:
                        PlayAnimation(Roof_Animations.MILLION_IDLE);
                        break;
                }
            };
        }

        public void QuestionStarted() {
            PlayAnimation(Roof_Animations.QUESTION_STARTED);
        }

        public void CorrectAnswer(bool allCorrect) {
            _disallowIdle = true;
            if (allCorrect) {
                PlayAnimation(Roof_Animations.CORRECT);
            }
            else {
                PlayAnimation(Roof_Animations.CORRECT_PARTIAL);
            }

            StartCoroutine(StartDelay());
        }

        public void WrongAnswer() {
            _disallowIdle = true;
            PlayAnimation(Roof_Animations.WRONG);
            StartCoroutine(StartDelay());
        }

        public void Checkpoint() {
            _disallowIdle = true;
            PlayAnimation(Roof_Animations.CHECKPOINT);
            StartCoroutine(StartDelay());
        }

        public void Roadblock() {
            QuestionStarted();
        }

        public void Static() {
            PlayAnimation(Roof_Animations.STATIC);
        }

        public void GameOver() {
            PlayAnimation(Roof_Animations.GAME_OVER);
        }

        public void Million() {
            PlayAnimation(Roof_Animations.MILLION);
        }

        /// <summary>
        /// Track 0 with loop off: repeats come only from the Complete handler starting the
        /// animation again.
        /// </summary>
        private void PlayAnimation(string animationName) {
            foreach (SkeletonGraphic animation in _roof) {
                animation.AnimationState.SetAnimation(0, animationName, false);
            }
        }

        /// <summary>
        /// The cached 0.3 s WaitForSeconds is shared by every StartDelay run. Overlapping calls
        /// each clear the flag when their own wait ends.
        /// </summary>
        private IEnumerator StartDelay() {
            yield return _wait;
            _disallowIdle = false;
        }
    }
}
