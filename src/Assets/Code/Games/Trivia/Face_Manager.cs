/*
 * Drives one character's Spine face. PlayAnimation clears track 0, plays one clip and queues
 * follow-up clips, each timed by the stored length of the clip before it, and it always ends the
 * chain with the clip Idle chooses. Idle looks toward the sides that SetupFace flagged, or else
 * falls back to RegularIdle, which repeats the plain idle three or four times and then blinks.
 * Start fills the timing table and hooks Spine events: "voice" events play a sound chosen by the
 * running clip, "jump_start" slides the grandparent transform, and finishing a look or idle clip
 * starts another regular idle, which keeps the idle loop going.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Event = Spine.Event;

namespace Assets.Code.Games.Trivia
{
    public class Face_Manager : MonoBehaviour
    {
        [SerializeField] private SkeletonGraphic _face;
        /// <summary>
        /// Holds the most recent random draw. Idle, RegularIdle and CorrectAnswer all use it as
        /// scratch.
        /// </summary>
        private float _random;
        private int _counter;
        /// <summary>
        /// Counts plain idle plays since the last blink. A value of 0 starts a new cycle, and
        /// RegularIdle draws a new repetition limit.
        /// </summary>
        private int _idleCounter;
        private int _maxIdleRepetitions;
        private int _randomSound;
        private bool _playerOnTheRight;
        private bool _playerOnTheLeft;
        
        private WaitForSeconds _wait = new WaitForSeconds(.3f);

        public SkeletonGraphic Face => _face;

        /// <summary>
        /// Each value must match an animation name in the skeleton data exactly as written. The
        /// same strings are the keys of _animationsTimes and the labels in the switch statements
        /// below.
        /// </summary>
        public struct Face_Animations
        {
            public const string WIN_1 = "win_1";
            public const string WIN_2 = "win_2";
            public const string WIN_3 = "win_3";
            public const string WIN_LOOP_1 = "win_loop_1";
            public const string WIN_LOOP_2 = "win_loop_2";
            public const string WIN_LOOP_3 = "win_loop_blink";
            public const string ANIMATION_TO_IDLE = "animation_to_idle";

            public const string LOOK_LEFT = "look_left";
            public const string LOOK_RIGHT = "look_right";
            public const string IDLE = "idle";
            public const string IDLE_BLINK = "idle_blink";
            public const string IDLE_LOOK_LEFT = "idle_look_left";
            public const string IDLE_LOOK_RIGHT = "idle_look_right";
            public const string SWITCH_DRIVER = "switch_driver";
            public const string MOVEMENT_CHEERING = "movment_cheering";
            public const string MOVEMENT_FAST_JUMPS = "movment_fast_jumps";
            public const string MOVEMENT_HIGH_JUMP = "movment_high_jump";
            public const string MOVEMENT_LAUGHING = "movment_laughing";
            public const string MOVEMENT_NO = "movment_no";
            public const string MOVEMENT_POPULAR = "movment_popular";
            public const string MOVEMENT_SALTA = "movment_salta";
            public const string MOVEMENT_YES = "movment_yes";
        }

        /// <summary>
        /// Clip lengths in seconds, keyed by animation name. PlayAnimation looks up every clip it
        /// plays or queues, so a name missing here throws KeyNotFoundException. The table is empty
        /// until Start has run.
        /// </summary>
        private Dictionary<string, float> _animationsTimes = new Dictionary<string, float>();

        #region Initialization

        /// <summary>
        /// These flags only affect which clip Idle returns.
        /// </summary>
        public void SetupFace(bool faceOnLeft, bool faceOnRight)
        {
            _playerOnTheRight = faceOnRight;
            _playerOnTheLeft = faceOnLeft;
        }

        void Start()
        {
            _animationsTimes.Add(Face_Animations.WIN_1, .933f);
            _animationsTimes.Add(Face_Animations.WIN_2, .967f);
            _animationsTimes.Add(Face_Animations.WIN_3, .867f);
            _animationsTimes.Add(Face_Animations.WIN_LOOP_1, .663f); 
            _animationsTimes.Add(Face_Animations.WIN_LOOP_2, .663f);
            _animationsTimes.Add(Face_Animations.WIN_LOOP_3, .663f);
            _animationsTimes.Add(Face_Animations.ANIMATION_TO_IDLE, .667f);
            _animationsTimes.Add(Face_Animations.LOOK_LEFT, 2.533f);
            _animationsTimes.Add(Face_Animations.LOOK_RIGHT, 2.533f);
            _animationsTimes.Add(Face_Animations.IDLE, 1f);
            _animationsTimes.Add(Face_Animations.IDLE_BLINK, 1f);
            _animationsTimes.Add(Face_Animations.IDLE_LOOK_LEFT, 2.167f);
            _animationsTimes.Add(Face_Animations.IDLE_LOOK_RIGHT, 2.100f);
            _animationsTimes.Add(Face_Animations.SWITCH_DRIVER, 1.667f);
            _animationsTimes.Add(Face_Animations.MOVEMENT_CHEERING, .933f);
            _animationsTimes.Add(Face_Animations.MOVEMENT_FAST_JUMPS, 2.167f);
            _animationsTimes.Add(Face_Animations.MOVEMENT_HIGH_JUMP, 1.033f);
            _animationsTimes.Add(Face_Animations.MOVEMENT_LAUGHING, 3f);
            _animationsTimes.Add(Face_Animations.MOVEMENT_NO, 1.5f);
            _animationsTimes.Add(Face_Animations.MOVEMENT_POPULAR, 3.3f);
            _animationsTimes.Add(Face_Animations.MOVEMENT_SALTA, 1f);
            _animationsTimes.Add(Face_Animations.MOVEMENT_YES, 1.5f);

            // Both handlers are attached in Start, so Spine events fired before Start are not
            // handled.
            _face.AnimationState.Event += HandleEvent;
            
            _face.AnimationState.Complete += (trackEntry =>
            {
                // Only these five clips restart the idle loop when they complete. Other clips get
                // their idle queued by PlayAnimation instead. Calling PlayAnimation here clears
                // the track and queues yet another idle after the new one.
                switch (trackEntry.Animation.Name)
                {
                    case Face_Animations.LOOK_LEFT:
                    case Face_Animations.IDLE_LOOK_LEFT:
                    case Face_Animations.IDLE_LOOK_RIGHT:
                    case Face_Animations.IDLE:
                    case Face_Animations.IDLE_BLINK:
                        PlayAnimation(RegularIdle());
                        break;
                }
            });
        }

        void HandleEvent(TrackEntry trackEntry, Event e)
        {
            // A "voice" event picks its sound by the clip that fired it. For WIN_LOOP_2, Range(0,
            // 2) returns 0 or 1, choosing between two sounds. Clips not listed here stay silent.
            if (e.Data.Name == "voice")
            {
                switch (trackEntry.Animation.Name)
                {
                    case Face_Animations.WIN_1:
                        Mono_Singleton<Solmevik_Sound_Player>.Instance.Wee();
                        break;
                    case Face_Animations.WIN_2:
                        Mono_Singleton<Solmevik_Sound_Player>.Instance.Wee();
                        break;
                    case Face_Animations.WIN_3:
                        Mono_Singleton<Solmevik_Sound_Player>.Instance.Woohoo();
                        break;
                    case Face_Animations.WIN_LOOP_1:
                        Mono_Singleton<Solmevik_Sound_Player>.Instance.Yay();
                        break;
                    case Face_Animations.WIN_LOOP_2:
                        _randomSound = UnityEngine.Random.Range(0, 2);
                        if (_randomSound == 0)
                            Mono_Singleton<Solmevik_Sound_Player>.Instance.Wow();
                        else
                            Mono_Singleton<Solmevik_Sound_Player>.Instance.WoahYeah();

                        break;
                    case Face_Animations.WIN_LOOP_3:
                        Mono_Singleton<Solmevik_Sound_Player>.Instance.Yupi();
                        break;
                    case Face_Animations.ANIMATION_TO_IDLE:
                        Mono_Singleton<Solmevik_Sound_Player>.Instance.Hep();
                        break;
                }   
            }
            else if (e.Data.Name == "jump_start")
            {
                // "jump_start" tweens the grandparent transform to local x = 0 over about 0.77 s.
                var s = DOTween.Sequence();
                s.Append(this.transform.parent.parent.transform.DOLocalMoveX(0, .76666f));
            }
        }

        #endregion


        #region Animation

        #region Helping

        public void PlayAnimation(string animationName, string[] nextAnimations = null, bool stopAnimations = false)
        {
            // The delay for each queued clip is the stored length of the clip before it. For
            // example, (WIN_LOOP_1, [WIN_LOOP_1, ANIMATION_TO_IDLE]) plays WIN_LOOP_1, queues
            // WIN_LOOP_1 after 0.663, ANIMATION_TO_IDLE after 0.663, then the idle clip after
            // 0.667.
            var time = _animationsTimes[animationName];
            // Clearing first means a new call replaces any chain still running or queued.
            _face.AnimationState.ClearTracks();
            _face.AnimationState.SetAnimation(0, animationName, false);
            // With stopAnimations true, the clip plays once and nothing is queued after it.
            if (!stopAnimations)
            {
                if (nextAnimations == null)
                    _face.AnimationState.AddAnimation(0, Idle(), false, time);
                else
                {
                    for (int i = 0; i < nextAnimations.Length; i++)
                    {
                        if (i != 0)
                            time = _animationsTimes[nextAnimations[i - 1]];

                        _face.AnimationState.AddAnimation(0, nextAnimations[i], false, time);
                    }

                    time = _animationsTimes[nextAnimations[nextAnimations.Length - 1]];
                    _face.AnimationState.AddAnimation(0, Idle(), false, time);
                }
            }
        }

        /// <summary>
        /// With both sides flagged, a draw above 0.5 looks left and anything else looks right. With
        /// neither flagged, RegularIdle is called, which also advances its counter.
        /// </summary>
        public string Idle()
        {
            string name = null;
            if (!_playerOnTheRight && !_playerOnTheLeft)
                name = RegularIdle();
            else if (_playerOnTheRight && _playerOnTheLeft)
            {
                _random = UnityEngine.Random.Range(0f, 1f);
                name = _random > .5f ? Face_Animations.IDLE_LOOK_LEFT : Face_Animations.IDLE_LOOK_RIGHT;
            }
            else if (_playerOnTheRight)
                name = Face_Animations.IDLE_LOOK_RIGHT;
            else if (_playerOnTheLeft)
                name = Face_Animations.IDLE_LOOK_LEFT;

            return name;
        }

        string RegularIdle()
        {
            string name = null;

            if (_idleCounter == 0)
            {
                // The int overload of Range excludes 5, so the limit is 3 or 4. With a limit of 3,
                // calls return IDLE, IDLE, IDLE and then IDLE_BLINK, and the blink resets the
                // counter to 0.
                _maxIdleRepetitions = UnityEngine.Random.Range(3, 5);
            }

            if (_idleCounter < _maxIdleRepetitions)
            {
                name = Face_Animations.IDLE;
                _idleCounter++;
            }
            else
            {
                _random = UnityEngine.Random.Range(0f, 1f);
                name = Face_Animations.IDLE_BLINK;
                _idleCounter = 0;
            }

            return name;
        }

        #endregion

        #region Point Animation

        /// <summary>
        /// If the right player was correct, the face looks right, then left, then idles. This takes
        /// precedence even when both flags are set. If only the left player was correct, it looks
        /// left and then idles. If neither was correct, nothing is played.
        /// </summary>
        public void WrongAnswer(bool playerRightCorrect, bool playerLeftCorrect)
        {
            if (playerRightCorrect)
                PlayAnimation(Face_Animations.LOOK_RIGHT, new string[1] {Face_Animations.LOOK_LEFT});
            else if (playerLeftCorrect)
                PlayAnimation(Face_Animations.LOOK_LEFT, null);
        }

        public void NoAnswer(bool playerRightCorrect, bool playerLeftCorrect)
        {
            // Reacts exactly as to a wrong answer.
            WrongAnswer(playerRightCorrect, playerLeftCorrect);
        }

        public void CorrectAnswer()
        {
            // The first draw picks a third of [0, 1], split at 0.33 and 0.66. The second draw
            // picks one of two clips in that third, so each of the six clips has roughly a
            // one-in-six chance. The loop clips are queued to play once more before
            // ANIMATION_TO_IDLE.
            _random = UnityEngine.Random.Range(0f, 1f);
            if (_random >= 0f && _random <= .33f)
            {
                _random = UnityEngine.Random.Range(0f, 1f);
                if (_random >= 0f && _random <= .5f)
                    PlayAnimation(Face_Animations.WIN_1, new string[1] {Face_Animations.ANIMATION_TO_IDLE},false);
                else
                    PlayAnimation(Face_Animations.WIN_2, new string[1] {Face_Animations.ANIMATION_TO_IDLE},false);
            }
            else if (_random > .33f && _random <= .66f)
            {
                _random = UnityEngine.Random.Range(0f, 1f);
                if (_random >= 0f && _random <= .5f)
                    PlayAnimation(Face_Animations.WIN_3, new string[1] {Face_Animations.ANIMATION_TO_IDLE},false);
                else
                    PlayAnimation(Face_Animations.WIN_LOOP_1, new[] {Face_Animations.WIN_LOOP_1,Face_Animations.ANIMATION_TO_IDLE},false);
            }
            else if (_random > .66f && _random <= 1f)
            {
                _random = UnityEngine.Random.Range(0f, 1f);
                if (_random >= 0f && _random <= .5f)
                    PlayAnimation(Face_Animations.WIN_LOOP_2, new[] {Face_Animations.WIN_LOOP_2,Face_Animations.ANIMATION_TO_IDLE} ,false);
                else
                    PlayAnimation(Face_Animations.WIN_LOOP_3, new[] {Face_Animations.WIN_LOOP_3,Face_Animations.ANIMATION_TO_IDLE},false);
            }
            else
                Debug.LogError("random error"+_random.ToString());
        }

        #endregion

        #endregion
    }
}
