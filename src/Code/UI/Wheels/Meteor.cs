/*
 * Animates one meteor image: after a configured delay on each enable, it slides to a local
 * position at height _endLocation while stretching vertically, then pauses and repeats forever.
 * Disabling kills the sequence and puts the meteor back at the anchored origin.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Code.UI.Wheels
{
    public class Meteor : MonoBehaviour
    {
        [SerializeField] private Image _meteor;
        [SerializeField] private Color _meteorColor;
        [SerializeField] private RectTransform _meteorTransform;
        [SerializeField] private float _delay;
        [SerializeField] private int _endLocation;

        private Sequence _sequence;

        private Vector2 _startLocation;
        public void Awake()
        {
            _meteor.color = _meteorColor;
            _meteorTransform = _meteor.GetComponent<RectTransform>();
        }
        private void OnEnable()
        {
            StartCoroutine(DelayShower());
        }
        private void OnDisable()
        {
            _sequence.Kill();
            _meteorTransform.anchoredPosition = Vector2.zero;
        }
        public IEnumerator DelayShower()
        {
            yield return new WaitForSeconds(_delay);
            StartShower();
        }
        private void StartShower()
        {
            _sequence = DOTween.Sequence();
            // The random value is used as the tween duration in seconds, so meteors travel at
            // slightly different rates; with the 10 s pause, each cycle lasts about 14 to 14.5 s.
            float speed = Random.Range(4f, 4.5f);
            _sequence.Append(_meteorTransform.DOLocalMove(new Vector3(0, _endLocation, 1), speed).SetEase(Ease.Linear))
                .Join(_meteorTransform.DOScaleY(1, 0).SetEase(Ease.Linear))
                .Join(_meteorTransform.DOScaleY(3, speed).SetEase(Ease.Linear))
                .AppendInterval(10).SetLoops(-1);
        }
    }
}
