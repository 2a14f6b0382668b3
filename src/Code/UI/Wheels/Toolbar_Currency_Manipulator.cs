/*
 * Animates a toolbar currency counter and applies the change to the currency it is given.
 * IncreaseAnimation flashes the background and digit text, bursts an explode image and pulses the
 * icon. The balance is raised only when the icon's first scale step completes; Increment_Digits
 * then counts from the old value to the new one, and the text later fades back to white.
 * DecreaseAnimation subtracts at once, with no tweens.
 */
using System.Collections;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Code.Auxiliary;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.UI.Wheels
{
    [ExecuteInEditMode]
    public class Toolbar_Currency_Manipulator : MonoBehaviour {
        [SerializeField]
        private Image _bg;
        [SerializeField]
        private RectTransform _icon;
        [SerializeField]
        private Image _explode;
        [SerializeField]
        private Increment_Digits _digits;
        [SerializeField]
        private TextMeshProUGUI _digitsText;

        [SerializeField]
        private AudioClip _counting;
        [SerializeField]
        private AudioClip _explosion;

        /// <summary>
        /// Set by each IncreaseAnimation call and read when the tween callback fires, so it always
        /// belongs to the most recent call.
        /// </summary>
        private ICurrencyManipulator _currency; 
        public void IncreaseAnimation(ICurrencyManipulator currency, Color color, int incrementAmount = 1) {
            _currency = currency;
            
            _explode.color = new Color(color.r, color.g, color.b, 1);
            _explode.rectTransform.localScale = new Vector3(1, 1);

            var seq = DOTween.Sequence();
            var seq1 = seq.Append(_bg.DOColor(color, 0.2f)).
                Join(_digitsText.DOColor(color, 0.2f)).
                Append(_bg.DOColor(new Color(0, 0, 0, 0.2f), 0.8f));
            seq1.SetEase(Ease.Linear);


            if (_explosion != null)
                Sound_Manager.Instance.PlaySound(_explosion);

            var seq2 = DOTween.Sequence().
                Append(_explode.rectTransform.DOScale(new Vector3(1.25f, 1.25f, 1f), 0.6f)).
                Join(_explode.DOColor(new Color(color.r, color.g, color.b, 0), 0.6f));
            seq2.SetEase(Ease.Linear);

            var seq3 = DOTween.Sequence();
            // IncrementDigits runs at the end of the first 0.3 second step. The icon then shrinks
            // to 0.9 and returns to 1, about 0.9 seconds in all.
            seq3.Append(_icon.DOScale(new Vector3(1.15f, 1.15f, 1f), 0.3f).OnComplete(() => IncrementDigits(incrementAmount))
            ).
            Append(_icon.DOScale(new Vector3(0.9f, 0.9f, 1f), 0.3f)).
            Append(_icon.DOScale(new Vector3(1f, 1f, 1f), 0.3f));
            
            seq3.SetEase(Ease.Linear);
        }

        private void IncrementDigits(int amount) {
            _currency.Currency += amount;
            IncrementComplete(amount);
        }

        private void IncrementComplete(int amount) {
            // Passes the starting value and the delta. For a balance of 10 raised by 5, Currency
            // is now 15 and SetAmount gets 10 and 5. The counting clip plays only when more than 5
            // is added.
            _digits.SetAmount(_currency.Currency - amount, amount);

            if (_counting != null && amount > 5)
                Sound_Manager.Instance.PlaySound(_counting);
            
            StartCoroutine(ReturnToRegularColor());
            
        }

        private IEnumerator ReturnToRegularColor() {
            yield return new WaitForSeconds(1.0f);
            _digitsText.DOColor(Color.white, 1.0f);
        }

        public void DecreaseAnimation(ICurrencyManipulator currency, int amount) {
            currency.Currency -= amount;
            // Uses the same start-plus-delta form in reverse: 3 spins minus 1 leaves 2, and
            // SetAmount gets 3 and -1.
            _digits.SetAmount(currency.Currency + amount, -amount);
        }
    }
}
