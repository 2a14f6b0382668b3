/*
 * Shows a one-shot notification. SetupMessage sets the text, plays a sound and runs a DOTween
 * sequence that slides the panel to anchored Y 0, holds, slides it back to 74 and destroys the
 * GameObject. HideNow cuts the hold short, and both paths end in DestroyMe, so each instance is
 * used once.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using DG.Tweening;
using RTLTMPro;
using UnityEngine;

namespace Assets.Code.Games.Trivia
{
    public class Speech_Error_Notification : MonoBehaviour , UI_Behaviour
    {
        [SerializeField] private RTLTextMeshPro _errorMessage;
        private RectTransform _transform;
        [SerializeField] public AudioClip _notificationSound;

        private Sequence _mySequence;

        private void Awake()
        {
            // Cached here because both SetupMessage and HideNow tween this RectTransform.
            _transform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Total lifetime is 0.5 + secondsDelay + 0.5 seconds; with the default of 2, the panel is
        /// gone after 3 seconds.
        /// </summary>
        public void SetupMessage(string message , int secondsDelay = 2)
        {
            _errorMessage.text = message;
            Sound_Manager.Instance.PlaySound(_notificationSound);

            _mySequence = DOTween.Sequence();
            _mySequence.Append(_transform.DOAnchorPosY(0, 0.5f).SetEase(Ease.OutCubic))
                .AppendInterval(secondsDelay)
                .Append(_transform.DOAnchorPosY(74f, 0.5f).SetEase(Ease.InCubic))
                .OnComplete(DestroyMe);
        }

        public void HideNow()
        {
            Sound_Manager.Instance.PlayWooshOutSound();
            // Killing the sequence stops it without running its OnComplete, so only the slide-out
            // below destroys the object.
            _mySequence.Kill();
            _transform.DOAnchorPosY(74f, 0.5f).SetEase(Ease.InCubic).OnComplete(DestroyMe);
        }

        public void DestroyMe()
        {
            Destroy(gameObject);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false); 
        }
    }
}
