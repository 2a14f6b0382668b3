/*
 * Chains Spine seat animations on track 0 by reacting to each animation's Complete event. A
 * correct or incorrect result plays once, moves to its idle clip, waits two seconds, plays its out
 * clip and returns to the regular idle. The combo result moves to combo_idle and stops there until
 * ComboOut is called, and then it also returns to regular idle. The public methods only start a
 * chain; the handler registered in Start carries it forward.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;

namespace Assets.Code.Games.Trivia
{
    public class Seat_Manager : MonoBehaviour
    {
        /// <summary>
        /// These are the animation names the public methods play; the Complete handler's case
        /// labels repeat them as literals, so renaming a clip means changing both places.
        /// </summary>
        public struct Seat_Animations
        {
            public const string CORRECT = "win_green";
            public const string CORRECT_IDLE = "green_idle";
            public const string CORRECT_OUT = "green_out";
            
            public const string INCORRECT_IDLE = "red_idle";
            public const string INCORRECT_OUT = "red_out";
            public const string INCORRECT = "lose_red";
            
            public const string COMBO = "win_combo";
            public const string COMBO_IDLE = "combo_idle";
            public const string COMBO_OUT = "combo_out";

            public const string IDLE = "reg_idle";
        }

        [SerializeField] private SkeletonGraphic _seat;

        private void Start()
        {
            // The handler is registered in Start, so only completions after Start advance a chain;
            // reg_idle and combo_idle have no case and end it.
            _seat.AnimationState.Complete += trackEntry =>
            {
                switch (trackEntry.Animation.Name)
                {
                    case "green_idle":
                        // The two-second coroutine is not tied to the animation, so CorrectOut
                        // still plays when it ends even if another animation started in between;
                        // the same holds for IncorrectOut.
                        StartCoroutine(CorrectOutDelay());
                        break;
                    case "red_idle":
                        StartCoroutine(IncorrectOutDelay());
                        break;
                    case "combo_out":
                        Idle();
                        break;
                    case "green_out":
                        Idle();
                        break;
                    case "red_out":
                        Idle();
                        break;
                    case "win_green":
                        PlayAnimation("green_idle");
                        break;
                    case "lose_red":
                        PlayAnimation("red_idle");
                        break;
                    case "win_combo":
                        PlayAnimation("combo_idle");
                        break;
                }
            };
        }

        private IEnumerator CorrectOutDelay()
        {
            yield return new WaitForSeconds(2f);
            CorrectOut();
        } 
        
        private IEnumerator IncorrectOutDelay()
        {
            yield return new WaitForSeconds(2f);
            IncorrectOut();
        }

        public void PlayAnimation(string animationName)
        {
            // Plays without looping so every clip fires Complete, which the chain in Start depends
            // on; each call replaces whatever is on track 0.
            _seat.AnimationState.SetAnimation(0, animationName, false);
        }

        public void Idle()
        {
            PlayAnimation(Seat_Animations.IDLE);
        }

        public void Correct()
        {
            PlayAnimation(Seat_Animations.CORRECT);
        }

        public void Incorrect()
        {
            PlayAnimation(Seat_Animations.INCORRECT);
        }

        public void Combo()
        {
            PlayAnimation(Seat_Animations.COMBO);
        }

        public void ComboOut()
        {
            PlayAnimation(Seat_Animations.COMBO_OUT);
        }
        public void CorrectOut()
        {
            PlayAnimation(Seat_Animations.CORRECT_OUT);
        }
        public void IncorrectOut()
        {
            PlayAnimation(Seat_Animations.INCORRECT_OUT);
        }
    }
}
