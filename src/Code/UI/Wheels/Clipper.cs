/*
 * Plays the clipper's win effect with DOTween: a flashing loop of the win and glow images, then a
 * hold and fade on the win image, then a callback supplied by the caller. _currentSequence holds
 * the running sequence so that OnDisable can kill it and reset both images to transparent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Code.Managers;

namespace Code.UI.Wheels
{
    public class Clipper : MonoBehaviour
    {
        [SerializeField] private Image _clipperWin;
        [SerializeField] private Image _clipperGlow;
        private Sequence _currentSequence;
        public void ClipperReadyToSpin()
        {
            _clipperWin.color = new Color(1, 1, 1, 1);
        }
        public void ClipperWinAnimation(Action actionToCall)
        {
            _currentSequence = DOTween.Sequence();
            // Each loop fades win and then glow in, holds 0.1 s and fades both out, 0.5 s per
            // loop, so 9 loops run about 4.5 s before EndWinAnimation starts.
            _currentSequence.Append(_clipperWin.DOFade(1, 0.1f))
                .Append(_clipperGlow.DOFade(1, 0.1f))
                .AppendInterval(0.1f) //to see a glowing effect
                .Append(_clipperWin.DOFade(0, 0.1f))
                .Append(_clipperGlow.DOFade(0, 0.1f))
                .SetLoops(9).OnComplete(() =>
                {
                    EndWinAnimation(actionToCall);
                });
        }
        private void EndWinAnimation(Action actionToCall)
        {
            _currentSequence = DOTween.Sequence();
            // The win image fades in over 0.1 s, stays for 2 s and fades out over 1 s; only then
            // does the callback run.
            _currentSequence.Append(_clipperWin.DOFade(1, 0.1f))
                .AppendInterval(2)
                .Append(_clipperWin.DOFade(0, 1))
                .OnComplete(() =>
                {
                    actionToCall?.Invoke();
                });
        }
        public void BackToRegular()
        {
            _clipperWin.color = new Color(1, 1, 1, 0);
            _clipperGlow.color = new Color(1, 1, 1, 0);
        }
        private void OnDisable()
        {
            _currentSequence.Kill();
            BackToRegular();
        }
    }
}
