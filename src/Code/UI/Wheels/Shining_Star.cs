/*
 * Plays a star sparkle forever, after a per-instance delay, starting from Awake. Each cycle the
 * star grows to full scale, snaps opaque and then fades out while turning 180 degrees over one
 * second, followed by a 5 s pause.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Code.UI.Wheels
{
    public class Shining_Star : MonoBehaviour
    {
        [SerializeField] private Image _star;
        [SerializeField] private float _delay;
        private RectTransform _transform;


        private void Awake()
        {
            _transform = _star.GetComponent<RectTransform>();
            StartCoroutine(StartShine());
        }
        public IEnumerator StartShine()
        {
            yield return new WaitForSeconds(_delay);
            Shine();
        }

        private void Shine()
        {
            var sq = DOTween.Sequence();
            sq.Append(_transform.DOScale(Vector3.one, 1f))
                .Join(_star.DOFade(1, 0))
                .Join(_transform.DORotate(new Vector3(0, 0, 180), 1).SetEase(Ease.OutBack))
                .Join(_star.DOFade(0, 1))
                .AppendInterval(5f).SetLoops(-1);
        }
    }
}
