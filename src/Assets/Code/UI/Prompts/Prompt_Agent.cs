/*
 * Shows an animated warning agent for chat moderation, driven by an integer code passed to
 * SetupAgent. That code picks the message text, may tint the background red and, for code 9,
 * changes the button label and click action; the same code also picks one of three warning
 * animation levels. After a check animation, the Spine Complete handler chains into that level's
 * warning animation and then keeps replaying its static pose. OnButtonPress plays the level's exit
 * animation, and when it completes the click action runs and the popup hides. The handler is
 * attached in Start, so animation chaining depends on Start having run.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using Code.solnonia.Code.Login;
using RTLTMPro;
using Spine;
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Agent : Base_Popup
    {
        private string FLOOD_MESSAGE_FIRST = "הלו, הצפת את הצ'אט!\nבבקשה לא לחזור על אותה מילה כמה פעמים ברצף";
        private string FLOOD_MESSAGE_SECOND = "היי, ביקשנו להפסיק להציף!\nפעם הבאה נאלץ לחסום לך את הצ'אט";
        private string FLOOD_MESSAGE_THIRD = "הצ'אט שלך נחסם ל5- דקות עקב הצפה";
        private string BLOCKED_NIGHT = "היי, הצ'אט חסום בשעות הלילה.\nנסו שוב מחר בבוקר";
        private string BLOCKED_CHAT = "הצ'אט שלך חסום עד מחר";
        private string BLOCKED_FOREVER_CHAT = "הצ'אט שלך חסום";
        private string CENSOR_BAN_ALERT = "זה לא יפה לדבר ככה,\nזאת האזהרה הראשונה!";
        private string CENSOR_BAN_ALERT_SECOND = "זה לא יפה לדבר ככה,\nבפעם הבאה נאלץ לחסום את הצ'אט שלך עד מחר!";
        private string BUILTIN_CHAT = "כדי לכתוב הודעות יש לעדכן את סוג הצ'אט לרגיל";
        private string CENSOR_BAN = "הצ'אט שלך נחסם עד מחר בשל שימוש בשפה לא נעימה";
        private string BANNED_USER = "המיקמק חסום";

        /// <summary>
        /// Spine animation names; they must match the names in the skeleton data, because the
        /// Complete handler compares entry.Animation.Name against them.
        /// </summary>
        public struct Animations
        {
            public const string START_ANIMATION = "cheking";
            public const string WARINING_ONE_IDLE = "warn_1_static";
            public const string WARINING_ONE_OUT = "warn_1_out";
            public const string WARINING_ONE = "warn_1";
            public const string WARINING_TWO_IDLE = "warn_2_static";
            public const string WARINING_TWO_OUT = "warn_2_out";
            public const string WARINING_TWO = "warn_2";
            public const string WARINING_THREE_IDLE = "warn_3_static";
            public const string WARINING_THREE_OUT = "warn_3_out";
            public const string WARINING_THREE = "warn_3";
        }

        [SerializeField] private SkeletonGraphic _agent;
        [SerializeField] private Image _agentBG;
        [SerializeField] private RTLTextMeshPro _buttonText;
        /// <summary>
        /// Runs when an exit animation finishes; SetupAgent clears it to null, and in the shown
        /// code only code 9 in GetDescription sets it.
        /// </summary>
        [SerializeField] private Action _onClickAction;
        [SerializeField] private AudioClip _inSound;
        /// <summary>
        /// Moderation code from SetupAgent; all four switch methods read it, so it must be set
        /// before any of them run.
        /// </summary>
        private int _counter;

        private void Start()
        {
            // Every animation here is set without looping, so this handler drives the sequence:
            // check animation to warning, warning to static pose, static pose to itself again, and
            // any exit animation to LaunchAndExit. Animations not named here end with no
            // follow-up.
            _agent.AnimationState.Complete += (entry) =>
            {
                switch (entry.Animation.Name)
                {
                    case Animations.WARINING_ONE_OUT:
                        LaunchAndExit();
                        break;
                    case Animations.WARINING_TWO_OUT:
                        LaunchAndExit();
                        break;
                    case Animations.WARINING_THREE_OUT:
                        LaunchAndExit();
                        break;
                    case Animations.WARINING_ONE:
                        // GetIdleAnimation uses the same counter mapping, so with counter 8,
                        // warn_2 ends and warn_2_static starts.
                        _agent.AnimationState.SetAnimation(0, GetIdleAnimation(), false);
                        break;
                    case Animations.WARINING_TWO:
                        _agent.AnimationState.SetAnimation(0, GetIdleAnimation(), false);
                        break;
                    case Animations.WARINING_THREE:
                        _agent.AnimationState.SetAnimation(0, GetIdleAnimation(), false);
                        break;
                    // Replaying the static pose each time it completes keeps the agent on screen
                    // until the button is pressed.
                    case Animations.WARINING_ONE_IDLE:
                        _agent.AnimationState.SetAnimation(0, GetIdleAnimation(), false);
                        break;
                    case Animations.WARINING_TWO_IDLE:
                        _agent.AnimationState.SetAnimation(0, GetIdleAnimation(), false);
                        break;
                    case Animations.WARINING_THREE_IDLE:
                        _agent.AnimationState.SetAnimation(0, GetIdleAnimation(), false);
                        break;
                    case Animations.START_ANIMATION:
                        _agent.AnimationState.SetAnimation(0, GetStartAnimation(), false);
                        break;
                }
            };
        }

        /// <summary>
        /// Runs the stored click action, if any, before hiding, so code 9's action runs as the
        /// popup closes.
        /// </summary>
        private void LaunchAndExit()
        {
            _onClickAction?.Invoke();
            Hide();
        }

        /// <summary>
        /// Maps the code to its message; codes outside 1 to 10 and 15 get the first flood message.
        /// Besides returning text, cases 3, 5, 7, 8, 9, 10 and 15 tint the background red, and the
        /// other cases leave its colour as it was. Case 9 also relabels the button and sets the
        /// click action.
        /// </summary>
        private string GetDescription()
        {
            switch (_counter)
            {
                case 1:
                    return FLOOD_MESSAGE_FIRST;
                case 2:
                    return FLOOD_MESSAGE_SECOND;
                case 3:
                    _agentBG.color = Color.red;
                    return FLOOD_MESSAGE_THIRD;
                case 4:
                    return BLOCKED_NIGHT;
                case 5:
                    _agentBG.color = Color.red;
                    return BLOCKED_CHAT;
                case 6:
                    return CENSOR_BAN_ALERT;
                case 7:
                    _agentBG.color = Color.red;
                    return CENSOR_BAN;
                case 8:
                    _agentBG.color = Color.red;
                    return CENSOR_BAN_ALERT_SECOND;
                case 9:
                    _agentBG.color = Color.red;
                    _buttonText.text = "עדכון סוג הצ'אט";
                    _onClickAction = () =>
                    {
                        Common.OpenURL("https://www.parents-portal.example/jsp/parents/login.jsp?menu=parents&src=app_york_safechat");
                    };
                    return BUILTIN_CHAT;
                case 10:
                    _agentBG.color = Color.red;
                    return BLOCKED_FOREVER_CHAT;
                case 15:
                    _agentBG.color = Color.red;
                    return BANNED_USER;
                default:
                    return FLOOD_MESSAGE_FIRST;
            }
        }

        /// <summary>
        /// Maps the counter to an exit animation using the same level mapping as GetIdleAnimation
        /// and GetStartAnimation: 1, 4 and 6 use level one, 2 and 8 use level two, and everything
        /// else uses level three. The three switches must be changed together, or the Complete
        /// handler would chain into a different level from the one that started.
        /// </summary>
        private string GetExitAnimation()
        {
            switch (_counter)
            {
                case 1:
                    return Animations.WARINING_ONE_OUT;
                case 2:
                    return Animations.WARINING_TWO_OUT;
                case 3:
                    return Animations.WARINING_THREE_OUT;
                case 4:
                    return Animations.WARINING_ONE_OUT;
                case 5:
                    return Animations.WARINING_THREE_OUT;
                case 6:
                    return Animations.WARINING_ONE_OUT;
                case 7:
                    return Animations.WARINING_THREE_OUT;
                case 8:
                    return Animations.WARINING_TWO_OUT;
                case 9:
                    return Animations.WARINING_THREE_OUT;
                case 10:
                    return Animations.WARINING_THREE_OUT;
                case 15:
                    return Animations.WARINING_THREE_OUT;
                default:
                    return Animations.WARINING_THREE_OUT;
            }
        }

        /// <summary>
        /// Static pose for the current code's level; the Complete handler calls this after each
        /// warning or static animation ends.
        /// </summary>
        private string GetIdleAnimation()
        {
            switch (_counter)
            {
                case 1:
                    return Animations.WARINING_ONE_IDLE;
                case 2:
                    return Animations.WARINING_TWO_IDLE;
                case 3:
                    return Animations.WARINING_THREE_IDLE;
                case 4:
                    return Animations.WARINING_ONE_IDLE;
                case 5:
                    return Animations.WARINING_THREE_IDLE;
                case 6:
                    return Animations.WARINING_ONE_IDLE;
                case 7:
                    return Animations.WARINING_THREE_IDLE;
                case 8:
                    return Animations.WARINING_TWO_IDLE;
                case 9:
                    return Animations.WARINING_THREE_IDLE;
                case 10:
                    return Animations.WARINING_THREE_IDLE;
                case 15:
                    return Animations.WARINING_THREE_IDLE;
                default:
                    return Animations.WARINING_THREE_IDLE;
            }
        }

        /// <summary>
        /// Warning animation for the current code's level, started when the check animation
        /// completes.
        /// </summary>
        private string GetStartAnimation()
        {
            switch (_counter)
            {
                case 1:
                    return Animations.WARINING_ONE;
                case 2:
                    return Animations.WARINING_TWO;
                case 3:
                    return Animations.WARINING_THREE;
                case 4:
                    return Animations.WARINING_ONE;
                case 5:
                    return Animations.WARINING_THREE;
                case 6:
                    return Animations.WARINING_ONE;
                case 7:
                    return Animations.WARINING_THREE;
                case 8:
                    return Animations.WARINING_TWO;
                case 9:
                    return Animations.WARINING_THREE;
                case 10:
                    return Animations.WARINING_THREE;
                case 15:
                    return Animations.WARINING_THREE;
                default:
                    return Animations.WARINING_THREE;
            }
        }

        /// <summary>
        /// Entry point: stores the code, clears any action left from an earlier code 9, sets the
        /// text through SetupPopup, and starts the check animation and sound before showing.
        /// Example: SetupAgent(5) shows BLOCKED_CHAT on a red background and plays cheking, then
        /// warn_3, then warn_3_static.
        /// </summary>
        public void SetupAgent(int counter)
        {
            _counter = counter;
            // Must be cleared before GetDescription runs, because that call may set a new action
            // for code 9.
            _onClickAction = null;
            SetupPopup(GetDescription());
            _agent.AnimationState.SetAnimation(0, Animations.START_ANIMATION, false);
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_inSound, 1, 0, 1, true);
            Show();
        }
        /// <summary>
        /// Only starts the exit animation; hiding waits for the Complete handler, so the popup
        /// stays up for the length of that animation.
        /// </summary>
        public void OnButtonPress()
        {
            _agent.AnimationState.SetAnimation(0, GetExitAnimation(), false);
        }

        private void HandleEvent(TrackEntry trackEntry, Spine.Event e)
        {
        }
    }
}
