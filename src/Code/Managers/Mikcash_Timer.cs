/*
 * Drives the free-dollars timer button: it mirrors Free_Dollars_Manager's countdown text and shows
 * or hides the timer area when the manager reports a start or a payout. The manager is found in
 * Awake, which runs before OnEnable, so the subscriptions made there have a target; OnDisable
 * removes them. ButtonClicked toggles _timerOpened and plays a four-step bounce that slides the
 * timer panel in or out.
 */
using UnityEngine;
using TMPro;
using Assets.Code.Auxiliary;
using DG.Tweening;
using UnityEngine.UI;
using Code.Auxiliary;
using Assets.Code.Managers;

namespace Code.Managers
{
    public class Mikcash_Timer : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] private TextMeshProUGUI _time;
        [SerializeField] private RectTransform _buttonTransform;
        [SerializeField] private RectTransform _timerTransform;
        [SerializeField] private Image _glow;
        [SerializeField] private Image _shadow;
        [SerializeField] private GameObject _maskedArea;

        private Free_Dollars_Manager _freeDollarsManager;
        private bool _timerOpened;

        private void Awake()
        {
            _freeDollarsManager = Object_Mapper.FindObjectOfType<Free_Dollars_Manager>();
            // If a timer is already running when this wakes, it is shown at once rather than
            // waiting for a TimerStarted event.
            if (_freeDollarsManager.State != Dollars_Timer_State.Inactive)
                ToggleTimerVisibility(true);
        }

        private void OnEnable()
        {
            _freeDollarsManager.OnSecondPassedEvent += SecondPassed;
            _freeDollarsManager.OnTimerStartedEvent += TimerStarted;
            _freeDollarsManager.OnDollarsRecievedEvent += TimerEnded;
        }

        private void OnDisable()
        {
            _freeDollarsManager.OnSecondPassedEvent -= SecondPassed;
            _freeDollarsManager.OnTimerStartedEvent -= TimerStarted;
            _freeDollarsManager.OnDollarsRecievedEvent -= TimerEnded;
        }

        /// <summary>
        /// The manager sends already-formatted text, which is shown as is.
        /// </summary>
        private void SecondPassed(string time)
        {
            _time.text = time;
        }

        private void TimerStarted()
        {
            ToggleTimerVisibility(true);
        }

        /// <summary>
        /// The amount received is ignored; the payout only hides the timer.
        /// </summary>
        private void TimerEnded(int mikcashRecieved)
        {
            ToggleTimerVisibility(false);
        }

        /// <summary>
        /// Showing does not fade the shadow in; only the open branch of ButtonClicked does that.
        /// Hiding always fades the shadow out over 0.5 s.
        /// </summary>
        public void ToggleTimerVisibility(bool show)
        {
            _maskedArea.SetActive(show);
            _glow.gameObject.SetActive(show);
            if (!show) HideShadow();
        }

        /// <summary>
        /// Each scale step lasts 0.1 s, 0.4 s in total. Opening goes 0.8 (shadow fades in), 1.1
        /// (timer slides in), 0.95, 1. Closing goes 1.1 (glow re-enabled), 0.8, 1.05, 1, with
        /// shadow and timer hidden immediately. The flag flips right away, so a click mid-animation
        /// takes the other branch.
        /// </summary>
        public void ButtonClicked()
        {
            if (!_timerOpened)
            {
                DOTween.Sequence()
                .Append(_buttonTransform.DOScale(new Vector2(0.8f, 0.8f), 0.1f).OnComplete(ShowShadow))
                .Append(_buttonTransform.DOScale(new Vector2(1.1f, 1.1f), 0.1f).OnComplete(ShowTimer))
                .Append(_buttonTransform.DOScale(new Vector2(0.95f, 0.95f), 0.1f))
                .Append(_buttonTransform.DOScale(new Vector2(1, 1), 0.1f));
                Sound_Manager.Instance.PlayWooshInSound();
            }
            else
            {
                DOTween.Sequence()
                  .Append(_buttonTransform.DOScale(new Vector2(1.1f, 1.1f), 0.1f).OnComplete(() => _glow.enabled = true))
                  .Append(_buttonTransform.DOScale(new Vector2(0.8f, 0.8f), 0.1f))
                  .Append(_buttonTransform.DOScale(new Vector2(1.05f, 1.05f), 0.1f))
                  .Append(_buttonTransform.DOScale(new Vector2(1, 1), 0.1f));
                Sound_Manager.Instance.PlayWooshOutSound();
                HideShadow();
                HideTimer();
            }
            _timerOpened = !_timerOpened;
        }

        private void HideTimer()
        {
            // Slides to anchored x −300 over 0.7 s; InBack pulls back slightly before moving.
            _timerTransform.DOAnchorPosX(-300, 0.7f).SetEase(Ease.InBack);
        }

        private void ShowTimer()
        {
            // The glow image stays disabled while the timer is open and is turned back on by the
            // closing bounce.
            _glow.enabled = false;
            _timerTransform.DOAnchorPosX(-23, 0.7f).SetEase(Ease.OutBack);
        }

        private void ShowShadow()
        {
            _shadow.DOFade(1, 0.5f);
        }

        private void HideShadow()
        {
            _shadow.DOFade(0, 0.5f);
        }

        #region interface_UI

        public void Show()
        {

        }

        public void Hide()
        {

        }

        #endregion
    }
}
