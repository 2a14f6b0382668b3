/*
 * Shows a message as a short fading tooltip, driven by a DOTween sequence.
 */
using DG.Tweening;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class Tooltip_Profile : MonoBehaviour
    {
        [SerializeField]
        private RTLTextMeshPro _message;
        [SerializeField]
        private Image _container;

        private Sequence _sequence;

        public void ShowMessage(string message)
        {
            // A running sequence is killed so that a new message restarts the animation from
            // transparent.
            if (_sequence != null && _sequence.active)
            {
                _sequence.Kill();
            }

            _message.text = message;
            _container.gameObject.SetActive(true);
            _container.color = new Color(0, 0, 0, 0);
            _message.color = new Color(1, 1, 1, 0);

            _sequence = DOTween.Sequence();

            // Fades the box to 0.7 alpha and the text to full over 1 s, holds for 2 s, then fades
            // both out over 1 s. The container is deactivated when its own fade-out tween
            // completes.
            _sequence
                .Append(_container.DOFade(0.7f, 1f)).Join(_message.DOFade(1, 1))
                .AppendInterval(2).Append(_message.DOFade(0, 1))
                .Join(_container.DOFade(0, 1)
                .OnComplete(() =>
                {
                    _container.gameObject.SetActive(false);
                }));
        }
    }
}
