/*
 * Shows a lock overlay on a topic that needs a minimum rank. When the topic is tapped, it shows a
 * timed message with that rank. Before a new message starts, every Locked_Topic in the scene stops
 * its own message, so at most one shows at a time.
 */
using System.Linq;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Games.Trivia
{
    public class Locked_Topic : MonoBehaviour
    {
        [SerializeField] private int _rankRequired;
        [SerializeField] private TextMeshProUGUI _rankRequiredText;
        [SerializeField] private CanvasGroup _messageCanvasGroup;
        [SerializeField] private CanvasGroup _mainCanvasGroup;
        [SerializeField] private Image _rankImage;
        [SerializeField] private AudioClip _errorSound;
        private Sequence _sequence;

        /// <summary>
        /// Locked means strictly below the requirement. With _rankRequired 5, rank 4 shows the
        /// overlay (alpha 1) and returns true, while rank 5 hides it and returns false. IsAvailable
        /// returns the opposite result for the same rank.
        /// </summary>
        public bool SetLockVisibility(int rank)
        {
            var locked = rank < _rankRequired;
            _mainCanvasGroup.alpha = locked ? 1 : 0;
            return locked;
        }

        /// <summary>
        /// The message fades in over 0.5s, stays for 3s and fades out over 0.5s, 4s in all. Calling
        /// again part-way through cuts the old message short.
        /// </summary>
        public void ShowRequiredRank()
        {
            EndOtherSequences();
            
            _rankImage.SetSpriteToImage(_rankRequired, false);
            _rankRequiredText.text = _rankRequired.ToString();
            
            Sound_Manager.Instance.PlaySound(_errorSound);
            
            _sequence = DOTween.Sequence();
            _sequence.Append(_messageCanvasGroup.DOFade(1, 0.5f))
                     .AppendInterval(3)
                     .Append(_messageCanvasGroup.DOFade(0, 0.5f));
        }

        /// <summary>
        /// Includes this instance, so a second tap on the same topic restarts its message instead
        /// of stacking two sequences.
        /// </summary>
        private void EndOtherSequences()
        {
            FindObjectsOfType<Locked_Topic>().ToList().ForEach(n => n.EndSequenceIfActive());
        }

        /// <summary>
        /// Killing the sequence leaves the message at whatever alpha it had reached, so a short
        /// 0.2s fade hides it.
        /// </summary>
        public void EndSequenceIfActive()
        {
            if (_sequence != null && _sequence.IsActive())
            {
                _sequence.Kill();
                _messageCanvasGroup.DOFade(0, 0.2f);
            }
        }

        public bool IsAvailable(int rank)
        {
            return rank >= _rankRequired;
        }
    }
}
