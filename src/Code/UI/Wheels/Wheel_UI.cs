/*
 * Runs the prize wheel screen. On enable it subscribes to server responses, requests the reward
 * list, starts the bulb lights and swaps the music theme, and on disable it reverses these steps.
 * CollectSpin sends a spin request when the player has spins and otherwise opens a prompt. The
 * server's result picks the winning entry, DelaySpin tweens the scroller to stop on it,
 * PrizeWinAnimation grants the reward, and StopAllElements resets lights and buttons. After a
 * spin, InitAnotherSpin requests a fresh list but stores the rebuild as a pending action, which
 * runs at the start of the next spin's white flicker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using Code.IAP;
using Assets.Code.Managers;
using Assets.Code.Network;
using Assets.Code.UI;
using Assets.Code.UI.Prompts;
using DG.Tweening;
using Hashtable = System.Collections.Hashtable;
using LitJson;
using Code.Games.Trivia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.UI.Wheels
{
    public class Wheel_UI : MonoBehaviour, IResponse_Handler, UI_Behaviour
    {
        #region Inspector
        [SerializeField] private RectTransform _position;
        [SerializeField] private RectTransform _scrollviewRect;
        [SerializeField] private Image bgGradientHighlighter, bgGradient;
        [SerializeField] private Bulbs_Manager _bulbsManager;
        /// <summary>
        /// Upward pull added before the main spin, tweened over 1 second in DelaySpin.
        /// </summary>
        [SerializeField] private float stretchDistance;
        [SerializeField] private Spin_Button_Manager _spinButtonManager;
        [SerializeField] private Clipper _clipper;
        [SerializeField] private Image _winningWhiteFlicker;
        [SerializeField] private Spinning_Wheel_UI _spinningWheel;
        [SerializeField] private Wheel_Toolbar _wheelToolbar;
        /// <summary>
        /// Sent as "rnd" with spin requests only in debug builds; SetPrize fills it from
        /// _prizeInput.
        /// </summary>
        [SerializeField] private int randomPrizeIndex;
        [SerializeField] private TMP_InputField _prizeInput;
        [SerializeField] private Wheel_Sounds_Manager _wheelSoundsManager;
        [SerializeField] private AudioClip _theme;
        [SerializeField] private Wheel_Animations_Randomizer _winParticlesManager;
        #endregion


        /// <summary>
        /// True means the next RequestRewardsList really sends; a received list clears it and each
        /// spin sets it again.
        /// </summary>
        private bool _requestNewRewards = true;
        private Wheel_Manager _manager;
        /// <summary>
        /// Deferred scroller rebuild; it is stored when a list arrives while _pendingRewardsInit is
        /// true and run once by CheckPendingRewardList.
        /// </summary>
        private Action _pendingRewardsAction;
        private bool _pendingRewardsInit = false;
        /// <summary>
        /// Slot id compared in StopAllElements; landing on it invites another spin even when the
        /// local spin count is zero.
        /// </summary>
        private const int THREE_FREE_SPINS = 16;

        private float _addedOffset = 0;
        /// <summary>
        /// Seconds since the spin animation started; Update uses it to drive bulb speed.
        /// </summary>
        private float _lightSpeedPlot = 0;

        /// <summary>
        /// Height of one prize entry in scroll units; the spin distances are multiples of it.
        /// </summary>
        private const float PRIZE_HEIGHT = 180f;
        /// <summary>
        /// Number of full passes over the reward list before the winning entry.
        /// </summary>
        private const float NUMBER_OF_SPINS = 4f;
        /// <summary>
        /// Duration of the main spin tween in seconds, and the span over which bulb speed is
        /// normalised.
        /// </summary>
        private const float WHEEL_SPIN_TIME = 15f;
        private const float INITIAL_SELECTED_INDEX = 3f;
        /// <summary>
        /// Overshoot past the winning position; the final lock tweens settle back to the exact
        /// spot.
        /// </summary>
        private const float EXTRA_DISTANCE_FOR_LOCK = 25f;

        private List<Wheel_Reward> _rewards;
        /// <summary>
        /// Index into _rewards, or -1 when no reward matches the server's slot and item.
        /// </summary>
        private int _winIndex;

        /// <summary>
        /// Only the main spin sequence is kept, so StopAllSequences can kill it on disable.
        /// </summary>
        private Sequence prizeSequence;

        private void Awake()
        {
            _manager = new Wheel_Manager();
        }


        #region IResponseHandler


        public Dictionary<string, Action<object>> ResponseHandlers { get; set; }

        public void SubscribeToResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this);
        }

        public void InitializeHandlers()
        {
            // Maps server response names to their handlers; rebuilt on each enable right after
            // subscribing.
            ResponseHandlers = new Dictionary<string, Action<object>>
            {
                {"multi_spin_res", SpinWheelResults},
                {"multi_spinInit_res", SpinRewardsListResults},
                {"multi_buySpin_res", SpinBuyResults}
            };
        }


        public void OnDisable()
        {
            StopAllSequences();
            UnsubscribeFromResponses();
            Mono_Singleton<Sound_Manager>.Instance.ReturnToLastTheme();
            
            Object_Mapper.FindObjectOfType<IAP_Controller>().OnMikcashBoughtEvent -= IncrementBoughtMikcash;
        }

        private void StopAllSequences()
        {
            if (prizeSequence != null&&prizeSequence.IsPlaying())
            {
                // Kill(false) stops without jumping to the end, so the win callbacks at the end of
                // the sequence do not run.
                prizeSequence.Kill(false);
            }
            
            // Also stops Update from advancing the bulb speed.
            _plotLightSpeed = false;
        }

        public void OnEnable()
        {
            SubscribeToResponses();
            InitializeHandlers();
            
            // Sends only when _requestNewRewards is true, so reopening without a spin in between
            // reuses the list already built.
            RequestRewardsList();
            
            StartLightShow();
            
            Object_Mapper.FindObjectOfType<IAP_Controller>().OnMikcashBoughtEvent += IncrementBoughtMikcash;
            
            Mono_Singleton<Sound_Manager>.Instance.SaveThemeAndStartNewOne(_theme);
        }
        #endregion


        public void SetPrize()
        {
            int prize;
            // Non-numeric input resets the debug index to 0 instead of keeping the old value.
            if (!Int32.TryParse(_prizeInput.text, out prize))
            {
                randomPrizeIndex = 0;
                return;
            }

            randomPrizeIndex = prize;
        }

        private void StartLightShow(bool invite = false)
        {
            // An invite lights the wheel even with zero spins, as happens after the free-spins
            // slot.
            if ((Player._myself._spins > 0) || invite)
            {
                InviteToSpin();
            }
            else
            {
                _bulbsManager.PlayIdleNoSpinAnimation();
            }
        }

        private void InviteToSpin()
        {
            _bulbsManager.PlayIdleSpinWaitingAnimation();
            _spinButtonManager.SpinAvailable();
        }

        private void RequestRewardsList()
        {
            if (_requestNewRewards)
            {
               Comm.Get.SendExtension("multi_spinInit", null);
            }
        }
        
        public void CollectSpin()
        {
            if (Player._myself._spins > 0)
            {
                RequestSpin();
            }
            else
            {
                // With no spins, a prompt opens instead of contacting the server, and the button
                // press plays without its flicker.
                Mono_Singleton<UI_Manager>.Instance.GetPrompt<Spin_Wheel_Prompt>(n => { n.SetupCollectStars(_wheelToolbar); });
                _spinButtonManager.ClickWithoutFlicker();
            }
        }

        public void BuySpin()
        {
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Buy_Wheel_Spin_Prompt>(n => { n.SetupBuy(_wheelToolbar); });
        }

        public void BuyMikcash()
        {
            
            Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().OpenMikcashStore();
        }

        private void SpinBuyResults(object jsonDataObject)
        {
            var response = jsonDataObject as JsonData;
            if (response == null)
            {
                Debug.LogError(" >> Wheel_UI >>  SpinBuyResults >> Wrong parameter type!");
                return;
            }

            // Any error shows a prompt and returns; only "not_enough_coins" gets its own message.
            if (response["err"] != null)
            {
                string err = (string) response["err"];
                switch (err)
                {
                    case "not_enough_coins":
                        Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>((n) =>
                        {
                            n.Setup("אין לך מספיק מיקאש בשביל לקנות סיבוב בגלגל",null,null,"אישור");
                        });
                        break;
                    default:
                        Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>((n) =>
                        {
                            n.Setup("אופס קרתה תקלה. \n הצוות של קליקו בודק את התקלה..",null,null,"אישור");
                        });
                        break;
                }

                return;
            }
            // On success, one spin is added to the counter and the player is invited to spin.
            _spinningWheel.IncreaseSpins(1);
            
            InviteToSpin();
            // The first purchase after a spin also requests a fresh, deferred list; clearing the
            // flag keeps later purchases from asking again.
            if (_requestNewRewards)
            {
                InitAnotherSpin();
                _requestNewRewards = false;
            }
        }
        
        private void RequestSpin()
        {
            _spinButtonManager.ClickWithFlicker();
            _wheelSoundsManager.ButtonPress();
            // Debug builds send the forced index; release builds let the server choose.
            if (Debug.isDebugBuild)
            {
                Hashtable message = new Hashtable()
                {
                    {"rnd", randomPrizeIndex}
                };
                Comm.Get.SendExtension("multi_spin", message);
            }
            else
            {
                Comm.Get.SendExtension("multi_spin", null);
            }
        }

        private void SpinRewardsListResults(object jsonDataObject)
        {
            // Cleared before the response is checked, so even a malformed reply stops further list
            // requests until the next spin.
            _requestNewRewards = false;

            var response = jsonDataObject as JsonData;
            if (response == null)
            {
                Debug.LogError(" >> Wheel_Manager >>  SpinRewardsListResults >> Wrong parameter type!");
                return;
            }
            if (response["list"] != null)
            {
                _rewards = _manager.ParseRewardsList((string) response["list"]);
                // A list that arrives outside the post-spin cycle builds the scroller at once; a
                // list requested by InitAnotherSpin waits for CheckPendingRewardList.
                if (!_pendingRewardsInit)
                {
                    StartCoroutine(_spinningWheel.BuildScrollerWithData(_rewards,GetInitScrollPosition()));
                    
                }
                else
                {
                    _pendingRewardsAction = () =>
                    {
                        StartCoroutine(_spinningWheel.BuildScrollerWithData(_rewards, GetInitScrollPosition()));;
                    };
                }
            }
        }

        private float GetInitScrollPosition()
        {
            // Start offset: 266 plus the scroll view's Y plus 180 × 4 / 2, so a view at Y 0 gives
            // 266 + 360 = 626.
            return 266f + (_scrollviewRect.anchoredPosition.y + (PRIZE_HEIGHT * NUMBER_OF_SPINS / 2f));
        }

        private void SpinWheelResults(object jsonDataObject)
        {
            var response = jsonDataObject as JsonData;
            if (response == null)
            {
                Debug.LogError(" >> Wheel_Manager >>  SpinWheelResults >> Wrong parameter type!");
                return;
            }

            if (response["err"] != null)
            {
                string err = (string) response["err"];
                switch (err)
                {
                    // "not_enough_coins" opens the buy prompt and "general" an error prompt; any
                    // other code returns without a prompt.
                    case "not_enough_coins":
                        Mono_Singleton<UI_Manager>.Instance.GetPrompt<Buy_Wheel_Spin_Prompt>(n => { n.SetupBuy(_wheelToolbar); });
                        break;
                    case "general":
                        Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>((n) =>
                        {
                            n.Setup("אופס קרתה תקלה. \n הצוות של קליקו בודק את התקלה..",null,null,"אישור");
                        });
                        break;
                }
                
                return;
            }

            // An fspin of 1 decrements the displayed spin count; otherwise the counter is left as
            // it is.
            if (response["fspin"] != null && (int) response["fspin"] == 1)
            {
                _spinningWheel.ReduceSpins();
            }
            
            // Without "gift", nothing spins; when "info" is absent, prizeId stays -1 and the
            // winner is matched by slot alone.
            if (response["gift"] != null)
            {
                int slotId = (int) response["gift"];
                int prizeId = -1;
                if (response["info"] != null)
                {
                   prizeId  = (int) response["info"];
                }
                SpinWheel(slotId, prizeId);
            }
        }

        public void SpinWheel(int slotId, int prizeId)
        {
            _winParticlesManager.HideAnimations();
            // Marks the current list as used, so the InitAnotherSpin after the spin really sends a
            // request.
            _requestNewRewards = true;
            if (prizeId == -1)
            {
                // FindIndex returns the first match, or -1 when none exists; StopAllElements then
                // skips the subtitle through its catch.
                _winIndex = _rewards.FindIndex((a) => a.SlotId == slotId);
            }
            else
            {
                _winIndex = _rewards.FindIndex((a) => (a.SlotId == slotId)&&(a.ItemId == prizeId));
            }

            _spinButtonManager.ActivateSpin();
            _clipper.ClipperReadyToSpin();
            // A pending list is applied at the start of a 0.6 second white fade-in, while
            // DelaySpin's 1 second wait is still running.
            if (_pendingRewardsAction != null)
            {
               DOTween.Sequence().Append(_winningWhiteFlicker.DOFade(1, 0.6f).OnStart(CheckPendingRewardList)).Append(_winningWhiteFlicker.DOFade(0, 1.2f));
            }
            
            StartCoroutine(DelaySpin(slotId, prizeId)); 
        }

        private IEnumerator DelaySpin(int slotId, int prizeId)
        {
            yield return new WaitForSeconds(1.0f);
            DOTween.Sequence().Append(bgGradientHighlighter.DOFade(1, 1f))
                .Join(bgGradient.DOFade(0, 1f))
                .AppendInterval(1f).Append(bgGradientHighlighter.DOFade(0, 1f)).Join(bgGradient.DOFade(1, 1f));
            _wheelSoundsManager.StartSpinsSounds();
            // Target Y is the full passes over the list plus the winner's offset, minus 540, plus
            // the start offset and overshoot: 10 rewards, winner 2 and start 626 give 7200 + 360 −
            // 540 + 626 + 25 = 7671.
            float tillYouWin =
                (_rewards.Count * (PRIZE_HEIGHT) * NUMBER_OF_SPINS + PRIZE_HEIGHT * _winIndex - 540) +
                GetInitScrollPosition() + EXTRA_DISTANCE_FOR_LOCK;
            // Exact resting position without the overshoot, 7646 in the example above.
            float tillYouWinUnscratched = tillYouWin- EXTRA_DISTANCE_FOR_LOCK;

             prizeSequence = DOTween.Sequence();
            // A 1 second pull by stretchDistance, then the 15 second ease-out spin to the
            // overshoot target, then three short back-eased moves; PrizeWinAnimation runs when the
            // last one completes.
            prizeSequence.Append(_position.DOAnchorPosY(_position.anchoredPosition.y + stretchDistance, 1, true).SetEase(Ease.OutSine)
                    .OnStart(StretchAndResetLights))
                .Append(_position.DOAnchorPosY(tillYouWin, WHEEL_SPIN_TIME, true).SetEase(Ease.OutCubic).OnStart(PlaySpinAnimation))
                .Append(_position.DOAnchorPosY(tillYouWinUnscratched - WHEEL_SPIN_TIME, 0.4f, false).SetEase(Ease.OutBack)
                    .OnStart(()=>
                    {
                        _wheelSoundsManager.LockedSound();
                    }))
                .Append(_position.DOAnchorPosY(tillYouWinUnscratched + 7, 0.3f, false).SetEase(Ease.OutBack))
                .Append(_position.DOAnchorPosY(tillYouWinUnscratched, 0.2f, false).SetEase(Ease.OutBack).OnComplete(
                    () =>
                    {
                        PrizeWinAnimation(slotId,prizeId);
                    }));
        }

        private void CheckPendingRewardList()
        {
            // Runs at most once: the action is cleared and the deferral flag is reset, so later
            // lists build immediately.
            _pendingRewardsAction?.Invoke();
            _pendingRewardsAction = null;
            _pendingRewardsInit = false;
        }

        private void StretchAndResetLights()
        {
            _bulbsManager.StopAllLights();
        }

        private bool _plotLightSpeed;

        private void Update()
        {
            if (_plotLightSpeed)
            {
                // Advances by frame time while spinning; once it passes 15 seconds, the plot
                // resets and stops.
                _lightSpeedPlot += Time.deltaTime;
                ContemplateLightsSpeed(_lightSpeedPlot);
                
                if (_lightSpeedPlot > WHEEL_SPIN_TIME)
                {
                    _lightSpeedPlot = 0;
                    _plotLightSpeed = false;
                }
            }
        }

        private void ContemplateLightsSpeed(float speedPlot)
        {
            //Lets take a look at how far we are in the spin as a percentage
            float totalTimeNormalized = speedPlot / WHEEL_SPIN_TIME;
            // The bulbs get the elapsed fraction, 0.5 at 7.5 seconds, and slightly above 1 on the
            // last frame.
            _bulbsManager.UpdateSpinningSpeed(totalTimeNormalized);
        }
        
        
        public void PlayIdleNoSpinAnimation()
        {
            _clipper.BackToRegular();
            _bulbsManager.PlayIdleNoSpinAnimation();
        }

        public void PlaySpinAnimation()
        {
            _plotLightSpeed = true;

            _bulbsManager.PlaySpinningAnimation();
            
        }

        public void PlayIdleSpinWaitingAnimation()
        {
            _spinButtonManager.SpinAvailable();
            _bulbsManager.PlayIdleSpinWaitingAnimation();
            
            _bulbsManager.ResetCounter();
        }

        private void PrizeWinAnimation(int slotId, int prizeId)
        {
            _wheelSoundsManager.WinSound();
            // The flash reaches full white after 0.3 seconds, and only then are particles, sounds,
            // lights and buttons stopped and reset.
            DOTween.Sequence().Append(_winningWhiteFlicker.DOFade(1, 0.3f).OnComplete(()=>
            {
                StopAllElements(slotId);
            })).Append(_winningWhiteFlicker.DOFade(0, 0.8f));
            _clipper.ClipperWinAnimation(CelebrationEnd);
            // Granting the reward starts together with the flash, not after it.
            _spinningWheel.GrantReward(slotId, prizeId);
            
        }
        
        private void IncrementBoughtMikcash(int amount)
        {
            _spinningWheel.GrantIAPMikcash(amount);
        }

        private void InitAnotherSpin()
        {
            _pendingRewardsInit = true;
            RequestRewardsList();
        }

        private void StopAllElements(int slodId)
        {
            _winParticlesManager.ShowAnimations();
            _wheelSoundsManager.StopSpinsSounds();
            try
            {
                // A _winIndex of -1 throws here; the empty catch skips the subtitle and the reset
                // continues.
                _spinningWheel.ShowPrizeSubtitle(_rewards[_winIndex]);
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            _bulbsManager.StopAllLights();
            _bulbsManager.StopAnimations();
            _spinButtonManager.SpinStopped();
            // The free-spins slot always requests a new list and invites a spin; other slots
            // request one only while spins remain.
            if (slodId == THREE_FREE_SPINS)
            {
                InitAnotherSpin();
                StartLightShow(true);
            }
            else
            {
                if (Player._myself._spins > 0)
                {
                    InitAnotherSpin();
                }

                StartLightShow();
            }

        }

        private void CelebrationEnd()
        {
            bgGradientHighlighter.DOFade(0, 1);
            bgGradient.DOFade(1, 1);
        }

        public void Show()
        {
            // Guests get a sign-in request instead of the screen.
            if(Player.Myself._guest)
            Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().MemberRequired("כדי לסובב את הגלגל עליך להתחבר לקליקו");
            else gameObject.SetActive(true);
        }

        public void Hide()
        {
            // Clears the deferral flag, so the next list received is built immediately rather than
            // stored.
            _pendingRewardsInit = false;
            gameObject.SetActive(false);
        }
    }
}
