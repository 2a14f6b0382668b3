/*
 * Drives the end-of-game summary screen's visuals and sounds with DOTween, while the summary
 * object decides when each part appears. Init must run first: it stores the summary and schedules
 * a one-time layout pass. InitAnimation then plays the opening sequence and hands control back
 * through _summary.DisplayStars once the stars have faded in. After that the summary calls the
 * public Show, Highlight and colour methods one by one. The methods that only activate a
 * GameObject have to run before the matching canvas-group fade, or the fade happens on a hidden
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Games.Trivia
{
    public class Game_End_Summary_Animator : MonoBehaviour
    {
        [SerializeField] private SkeletonGraphic[] _roofs;
        [SerializeField] private SkeletonGraphic[] _stars;
        [SerializeField] private Image _centerGlow;
        [SerializeField] private Image _screen;
        [SerializeField] private Image _xIcon;
        [SerializeField] private Image _summaryContainer;
        [SerializeField] private Image _gameIcon;

        [SerializeField] private CanvasGroup _highscore;
        [SerializeField] private CanvasGroup _highscoreNew;
        [SerializeField] private CanvasGroup _coins;
        [SerializeField] private CanvasGroup _bonus;
        [SerializeField] private CanvasGroup _score;
        [SerializeField] private CanvasGroup _endButton;
        [SerializeField] private CanvasGroup _mikcashCanvas;

        [SerializeField] private Image _shockwaveScore;
        [SerializeField] private Transform _multiplier;

        [SerializeField] private Transform _bonusText;
        [SerializeField] private TextMeshProUGUI _coinsText;
        [SerializeField] private TextMeshProUGUI _bonusIntText;

        [SerializeField] private AudioClip[] _starsFX;
        [SerializeField] private AudioClip _pop;
        [SerializeField] private AudioClip _counting;
        [SerializeField] private AudioClip _woosh;
        [SerializeField] private AudioClip _put;
        [SerializeField] private AudioClip _bonusOne;
        [SerializeField] private AudioClip _bonusTwo;
        
        [SerializeField] private GameObject _coinsPanel;
        [SerializeField] private GameObject _mikcashPanel;

        [SerializeField] private VerticalLayoutGroup _vl;

        private Game_End_Summary _summary;

        /// <summary>
        /// Stores the summary that InitAnimation calls back into, so this must run before
        /// InitAnimation.
        /// </summary>
        public void Init(Game_End_Summary summary)
        {
            _summary = summary;
            StartCoroutine(RefreshCanvas());
        }

        /// <summary>
        /// Timeline: roofs, glow, screen, x icon and container fade together from 0 to 0.8s, the
        /// game icon from 1.1 to 1.9s, and the stars from 2.0 to 2.8s. DisplayStars runs at 2.8s. A
        /// put sound plays at the start of the icon fade and again at the start of the star fade.
        /// </summary>
        public void InitAnimation()
        {
            var sequence = DOTween.Sequence();
            sequence.Append(FadeIn(_roofs))
                    .Join(FadeIn(_centerGlow, _screen, _xIcon, _summaryContainer))
                    .AppendInterval(0.3f)
                    .Append(FadeIn(_gameIcon).OnStart(ShowDetailSound))
                    .AppendInterval(0.1f)
                    .Append(FadeIn(_stars).OnStart(ShowDetailSound)
                                .OnComplete(() =>
                                {
                                    _summary.DisplayStars();
                                }));
        }

        /// <summary>
        /// Joins every graphic's fade into one sequence, so all of them fade in parallel over 0.8s
        /// instead of one after another. An empty array gives an empty sequence, which the caller
        /// appends with no delay. A SkeletonGraphic array can be passed here because array
        /// covariance lets it stand in for Graphic[].
        /// </summary>
        private Tween FadeIn(params Graphic[] graphics)
        {
            var sequence = DOTween.Sequence();
            foreach (var g in graphics)
            {
                sequence.Join(g.DOFade(1f, 0.8f));
            }

            return sequence;
        }

        /// <summary>
        /// Fades the whole group to full opacity over 0.8s, so it only shows a change if the
        /// group's alpha starts below 1.
        /// </summary>
        private void FadeInCanvasGroup(CanvasGroup canvasGroup)
        {
            canvasGroup.DOFade(1, 0.8f);
        }

        public void ShowHighscore()
        {
            ShowDetailSound();
            FadeInCanvasGroup(_highscore);
        }

        public void ShowBonus()
        {
            ShowDetailSound();
            FadeInCanvasGroup(_bonus);
        }

        public void ShowCoinsContainer()
        {
            ShowDetailSound();
            FadeInCanvasGroup(_coins);
        }

        public void ShowScore()
        {
            ShowDetailSound();
            FadeInCanvasGroup(_score);
        }

        public void ShowEndButton()
        {
            ShowDetailSound();
            FadeInCanvasGroup(_endButton);
        }

        public void ShowMikcashPanel()
        {
            ShowDetailSound();
            FadeInCanvasGroup(_mikcashCanvas);
        }

        public void ShowDetailSound()
        {
            Sound_Manager.Instance.PlaySound(_put);
        }

        public void HighlightMultiplier()
        {
            _multiplier.DOScale(1f, 0.5f).SetEase(Ease.InBounce);
        }

        public void NewHighscore()
        {
            _highscoreNew.DOFade(1f, 0.8f);
        }

        /// <summary>
        /// The ease is set on the whole sequence, so it covers the grow to 1.2 and the shrink back
        /// to 1 (0.4s in total). The text colours turn white only after the pulse ends.
        /// </summary>
        public void HighlightBonus()
        {
            DOTween.Sequence()
                   .Append(_bonusText.DOScale(1.2f, 0.2f))
                   .Append(_bonusText.DOScale(1, 0.2f))
                   .SetEase(Ease.OutBack).OnComplete(ColorWhite);
        }

        public void ColorWhite()
        {
            _bonusIntText.color = Color.white;
            _coinsText.color = Color.white;
        }

        /// <summary>
        /// The fade and the shrink start together and last the same 0.3s, so the shockwave
        /// disappears as it contracts to 0.7 scale.
        /// </summary>
        public void ShockwaveEffect()
        {
            _shockwaveScore.DOFade(0, 0.3f);
            _shockwaveScore.transform.DOScale(0.7f, 0.3f);
        }

        /// <summary>
        /// Tweens both texts together over 1s from whatever colour they have, such as the white set
        /// by ColorWhite, back to the given hex colour.
        /// </summary>
        public void BackToCoinsColor()
        {
            var hexColor = Colors.HexToColor("F6CA23");
            DOTween.Sequence().Append(_coinsText.DOColor(hexColor, 1f)).Join(_bonusIntText.DOColor(hexColor, 1f));
        }

        /// <summary>
        /// Waits until the end of the frame so that the children laid out this frame have their
        /// final sizes. It then enables _vl, lays it out and forces an immediate rebuild of its
        /// RectTransform. It disables _vl again so that later layout passes leave the positions
        /// where they are.
        /// </summary>
        private IEnumerator RefreshCanvas()
        {
            yield return new WaitForEndOfFrame();

            _vl.enabled = true;
            _vl.SetLayoutVertical();
            LayoutRebuilder.ForceRebuildLayoutImmediate(_vl.transform as RectTransform);
            _vl.enabled = false;
        }

        /// <summary>
        /// This and the next four methods only activate objects and play no tween. They must run
        /// before any fade that targets the same objects.
        /// </summary>
        public void ShowCoinsContainerGameObject()
        {
            _coins.gameObject.SetActive(true);
        }

        public void ShowCoins()
        {
            _coinsPanel.SetActive(true);
        }

        public void ShowMikcash()
        {
            _mikcashPanel.SetActive(true);
        }

        public void ShowHighScoreContainer()
        {
            _highscoreNew.gameObject.SetActive(true);
        }

        public void ExposeBonus()
        {
            _bonus.gameObject.SetActive(true);
        }
    }
}
