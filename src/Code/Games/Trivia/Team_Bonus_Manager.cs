/*
 * Drives the trivia team-bonus panel. Server JSON passed to CheckForBonus becomes a correct-answer
 * step, a milestone reached with a coin bonus, or a broken streak. Each step builds one DOTween
 * sequence that slides the panel in, animates the progress line for that answer and slides it out
 * with Hide. Hide's completion callback, CompletedAnimation, then applies the state the step left
 * in _passedMilestone and _streakEnded, either advancing to the next queued milestone or resetting
 * the bar. Once the milestone queue is empty, every step returns without animating.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using DG.Tweening;
using LitJson;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;
using Sound_Manager = Assets.Code.Managers.Sound_Manager;

namespace Code.Games.Trivia
{
    public class Team_Bonus_Manager : MonoBehaviour
    {
        [SerializeField] private Image[] progressLines;
        [SerializeField] private TMPro.TextMeshProUGUI _progressionText;
        [SerializeField] private Image _progressionShockwave;
        [SerializeField] private RTLTextMeshPro _missionText;
        [SerializeField] private RTLTextMeshPro _bonusText;
        [SerializeField] private Image _missionStatusShockwave;
        
        [SerializeField] private Color _failedColor;
        [SerializeField] private Color _completedColor;
        [SerializeField] private Color _passedColor;
        
        [SerializeField] private Image _missionStatus;
        [SerializeField] private Sprite _failedSprite;
        [SerializeField] private Sprite _completeSprite;

        [SerializeField] private AudioClip _progress, _success, _coins, _appear, _failed;

        [SerializeField] private RectTransform _bonusPanelTransform;

        private RectTransform _transform;
        /// <summary>
        /// These are the answer counts that earn a bonus, in order; the code indexes progress lines
        /// up to the largest value minus one.
        /// </summary>
        private int[] _milestonesList = {3, 5, 10};
        /// <summary>
        /// The front of the queue holds the milestone currently being chased; it is dequeued only
        /// in CompletedAnimation after that milestone is passed.
        /// </summary>
        private Queue<int> _milestones;
        /// <summary>
        /// Holds the last reported answer count, and is set to the milestone value after a failure.
        /// </summary>
        private int _streak;
        private bool _visible;
        private bool _passedMilestone;
        private bool _streakEnded;

        private const string STREAKS = "stra";
        private const string BONUS_COINS = "strc";
        private const string MILESTONE_REACHED = "strn";
        private const string STREAK_BREAK = "strb";

        private Sequence _mySequence;
        
        void Start()
        {
            _transform = (RectTransform) transform;
            // The queue is built in Start, so increments must arrive after Start has run.
            _milestones = new Queue<int>(_milestonesList);
        }
        
        /// <summary>
        /// The alpha of the status icon and both shockwaves is zeroed so they appear only when
        /// their tweens fade them in; the appear sound plays at call time, not when the returned
        /// slide starts.
        /// </summary>
        public Tween Show()
        {
            _missionStatus.color = new Color(1,1,1,0);
            _progressionShockwave.color = new Color(1,1,1,0);
            _missionStatusShockwave.color = new Color(1,1,1,0);
            _visible = true;
            Sound_Manager.Instance.PlaySound(_appear);
            return _transform.DOAnchorPosY(0, 0.5f).SetEase(Ease.OutBack);
        }
        
        public void HideNow()
        {
            // Killing without completing drops the sequence's own Hide and its callback, so the
            // Hide started here runs CompletedAnimation instead and pending milestone or failure
            // state is still applied.
            _mySequence.Kill(false);
            Hide();
        }
        
        public Tween Hide()
        {
            _visible = false;
            // Slides to anchor Y 234; CompletedAnimation runs only if this tween completes, not if
            // it is killed.
            return _transform.DOAnchorPosY(234, 0.5f).SetEase(Ease.InBack).OnComplete(CompletedAnimation);
        }

        private void CompletedAnimation()
        {
            // An ordinary step changes nothing here; only a passed milestone or a broken streak
            // rebuilds the bar.
            if (_passedMilestone || _streakEnded)
            {
                _progressionText.color = _passedColor;
                
                int completedLines = 0;
                
                if (_passedMilestone)
                {
                    completedLines = _milestones.Dequeue();
                    
                    if (_milestones.Count > 0)
                    {
                        int nextMilestone = _milestones.Peek();
                        // Returns the bonus panel to 0 after IncrementMission slid it to -55.
                        _bonusPanelTransform.anchoredPosition = new Vector2(_bonusPanelTransform.anchoredPosition.x, 0);
                        for (int i = completedLines; i < nextMilestone; i++)
                            progressLines[i].gameObject.SetActive(true);
                        
                        _progressionText.text = _streak + "/" + nextMilestone;
                        _missionText.text = "<b>בונוס קבוצתי</b> <color=#ffffffbb>ענו נכון " + nextMilestone + " פעמים ברציפות</color>";
                    }
                }
                else if (_streakEnded)
                {
                    // The milestone is not dequeued, so the same target is chased again, and the
                    // counter restarts at 1 of it.
                    completedLines = _milestones.Peek();
                    _progressionText.text = 1 + "/" + completedLines;
                    _streakEnded = false;
                }

                progressLines[0].color = _passedColor;
                for (int i = 1; i < completedLines; i++)
                {
                    progressLines[i].color = new Color(_passedColor.r, _passedColor.g, _passedColor.b, _passedMilestone ? 1 : 0);
                    progressLines[i].fillAmount = _passedMilestone ? 1 : 0;
                }
                
                _passedMilestone = false;
            }
        }
        
        public void IncrementMission(int count, int bonus = 0)
        {
            if (_milestones.Count == 0)
            {
                return;
            }
            
            try
            {
                // count is the streak length, so line count - 1 belongs to this answer; count 0,
                // or a count beyond the lines, throws and is reported by the catch.
                _streak = count;
                
                Image current = progressLines[count - 1];
                current.color = Color.white;
                _mySequence = DOTween.Sequence();
                // Join starts a tween together with the last appended one, so the fill, the
                // recolour with its counter update and the shockwave all run at once after the
                // panel slides in.
                _mySequence.Append(Show())
                .Append(current.DOFillAmount(1, 0.5f).OnStart(() => Sound_Manager.Instance.PlaySound(_progress)))
                .Join(current.DOColor(_passedColor, 1).OnStart(IncreaseCounter))
                .Join(CreateShockwave(_progressionShockwave, _passedColor));
                
                // Only the front milestone is compared; any other count takes the ordinary path.
                if (_milestones.Peek() == count)
                {
                    _bonusText.text = "זכיתם ב- <color=#FFD600>" + bonus + " מטבעות מיקמק</color>";
                    // CompletedAnimation reads this once Hide finishes and advances the queue.
                    _passedMilestone = true;
                    _mySequence
                        .Append(current.DOColor(_completedColor, 1));
                    
                    // Every line up to this answer turns the completed colour at the same time.
                    for (int i = 0; i < count; i++)
                    {
                        _mySequence.Join(progressLines[i].DOColor(_completedColor, 1));   
                    }
                    
                    // Then come the status shockwave and icon, the bonus panel sliding to -55 with
                    // the coin sound, a one-second hold and the slide out.
                    _mySequence.Join(_progressionText.DOColor(_completedColor, 1))
                        .Append(CreateShockwave(_missionStatusShockwave, _completedColor))
                        .Join(ShowStatus(true))
                        .Append(_bonusPanelTransform.DOAnchorPosY(-55, 0.5f).OnStart(() => Sound_Manager.Instance.PlaySound(_coins)))
                        .AppendInterval(1)
                        .Append(Hide());
                }
                else
                {
                    // An ordinary step holds for one second, then slides out.
                    _mySequence.AppendInterval(1)
                        .Append(Hide());
                }
            }
            catch (Exception e)
            {
                // Errors are reported with the count and bonus instead of being thrown to the
                // caller.
                Exceptions_Handler.Instance.SendInitiatedReportForObservation(nameof(Team_Bonus_Manager), "IncrementMission",
                    "error: " + e.Message + "; count is :"+ count + " and bonus is:" + bonus, this);
            }
        }
        
        private Sequence CreateShockwave(Image image, Color color)
        {
            Sequence seq = DOTween.Sequence();
            // The scale is reset when the sequence is built, before it runs.
            image.transform.localScale = new Vector2(0.8f, 0.8f);
            // Snaps to the given colour, grows to 1.2 in 0.1 s and fades out in 0.2 s, a 0.3 s
            // burst.
            seq.Append(image.DOColor(color, 0))
                .Append(image.transform.DOScale(1.2f, 0.1f))
                .Append(image.DOFade(0, 0.2f));
            return seq;
        }
        
        private Sequence ShowStatus(bool passed)
        {
            if (passed)
            {
                _missionStatus.sprite = _completeSprite;
                // The success sound plays when ShowStatus is called while the sequence is built,
                // not when the icon fades in.
                Sound_Manager.Instance.PlaySound(_success);
            }
                
            // For a failure the icon is deactivated, so its fade has no visible effect.
            _missionStatus.gameObject.SetActive(passed);
            Sequence seq = DOTween.Sequence();
            seq.Append(_missionStatus.DOFade(1, 0.2f));
            return seq;
        }
        
        private void IncreaseCounter()
        {
            // Runs from OnStart of the recolour tween, so the counter shows the streak over the
            // front milestone, for example 2/3, as the line starts filling.
            string streakProgress = _streak + "/" + _milestones.Peek();
            _progressionText.text = streakProgress;
        }

        public void IncrementFailed()
        {
            if (_milestones.Count == 0)
            {
                return;
            }
            
            try
            {
                _streakEnded = true;
                // _streak is the count of correct answers, so this index is the next empty line,
                // which flashes in the failed colour starting from transparent.
                Image current = progressLines[_streak];
                current.color = new Color(_failedColor.r, _failedColor.g, _failedColor.b, 0);
                current.fillAmount = 1;
                
                _mySequence = DOTween.Sequence();
            
                int linesToRemove = _milestones.Peek() - 1;
                _mySequence.Append(Show())
                    .Append(current.DOFade(1, 0.5f).OnStart(() => Sound_Manager.Instance.PlaySound(_failed)))
                    .Append(current.DOFade(0, 0.5f))
                    .AppendInterval(0.5f);
            
                // These recolours are joined to the half-second interval, so they start together
                // with it.
                for (int i = 0; i < linesToRemove; i++)
                {
                    _mySequence.Join(progressLines[i].DOColor(_failedColor, 1));
                }
            
                _mySequence.Join(_progressionText.DOColor(_failedColor, 0))
                    .Append(CreateShockwave(_missionStatusShockwave, _failedColor))
                    .Join(ShowStatus(false))
                    .AppendInterval(1)
                    .Append(Hide());
            
                // Stores the current milestone value as the streak once the failure sequence has
                // been queued.
                _streak = _milestones.Peek();
            }
            catch (Exception e)
            {
                Exceptions_Handler.Instance.SendInitiatedReportForObservation(nameof(Team_Bonus_Manager), "IncrementFailed",
                    "error: " + e.Message + "; streak is :"+ _streak, this);
            }
        }
        
        public void CheckForBonus(JsonData jsonData)
        {
            // Keys are checked in priority order: a streak break wins over a milestone, and a
            // milestone wins over a plain streak count.
            if (jsonData[STREAK_BREAK] != null)
            {
                IncrementFailed();
            }
            else if (jsonData[MILESTONE_REACHED] != null)
            {
                int streak = (int) jsonData[MILESTONE_REACHED];
                // A milestone message also has to carry the coin bonus that is shown in the bonus
                // text.
                int bonusCoins = (int) jsonData[BONUS_COINS];
                IncrementMission(streak, bonusCoins);
            }
            else if (jsonData[STREAKS] != null)
            {
                int streak = (int) jsonData[STREAKS];
                IncrementMission(streak);
            }
        }
    }
}
