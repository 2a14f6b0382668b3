/*
 * Shows a short prize-wheel notice whose text depends on the content type, and plays a sound. It
 * fades in over 0.5 s, holds for 3 s, fades out and then destroys its own object.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Code.Games.Trivia;
using DG.Tweening;
using RTLTMPro;
using UnityEngine;

namespace Assets.Code.UI
{
    public class Wheel_Notification : MonoBehaviour
    {
        [SerializeField]
        private RTLTextMeshPro _text;
        [SerializeField]
        private AudioClip _notificationSound;
        [SerializeField]
        private CanvasGroup _container;

        private Sequence _mySequence;

        public void Setup(Content_Type type)
        {
            _text.text = type == Content_Type.Animation ? "סובבו את גלגל הפרסים ותוכלו לזכות בתנועות שוות" : "סובבו את גלגל הפרסים ותוכלו לזכות באמוטיקונים שווים";
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_notificationSound, 1, 0, 1, true);

            _mySequence = DOTween.Sequence();

            _mySequence.Append(_container.DOFade(1, 0.5f).SetEase(Ease.OutCubic)).AppendInterval(3).Append(_container.DOFade(0, 0.5f).SetEase(Ease.OutCubic)).OnComplete(DestroyMe);
        }

        public void HideNow()
        {

            // Killing the sequence skips its OnComplete, so a separate fade-out carries the
            // DestroyMe call. That fade starts from whatever alpha the notice had.
            _mySequence.Kill();
            _container.DOFade(0, 0.5f).SetEase(Ease.OutCubic).OnComplete(DestroyMe);

        }

        public void DestroyMe()
        {
            Destroy(gameObject);
        }

    }
}
