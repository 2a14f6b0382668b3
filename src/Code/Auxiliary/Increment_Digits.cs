/*
 * Animates a TextMeshPro number that counts from a start value up by an added amount over a set
 * duration. SetAmount starts the count as a coroutine, and subclasses can override how the
 * counting runs.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using System.Globalization;

namespace Code.Auxiliary
{
    public class Increment_Digits : MonoBehaviour
    {
        [SerializeField] protected TextMeshProUGUI _text;
        [SerializeField] protected AudioClip _fx;
        [SerializeField] protected float _duration = 0.5f;

        private bool _playSound = true;
        private WaitForSeconds _wait;
        protected int _amount;

        /// <summary>
        /// The amount is a delta, so the text ends at startAmount + amount; for example
        /// SetAmount(100, 50) counts from 100 to 150.
        /// </summary>
        public void SetAmount(int startAmount, int amount)
        {
           StartCoroutine(CountTo(startAmount, amount));
        }
        
        protected virtual IEnumerator CountTo(int start, int target)
        {
           for (float timer = 0; timer < _duration; timer += Time.deltaTime)
           {
              float progress = timer / _duration;
              // Lerps toward start + target rather than toward target, and the int cast truncates
              // the value toward zero.
              _amount = (int) Mathf.Lerp(start, target + start, progress);
              // The "#,#" pattern formats zero as an empty string, hence the explicit "0"; the
              // invariant culture keeps the comma group separators.
              _text.text = _amount == 0 ? "0" : _amount.ToString("#,#", CultureInfo.InvariantCulture);
              yield return null;
           }

           // The loop exits before progress reaches 1, so the exact final value is written here.
           _amount = target + start;
           _text.text = _amount == 0 ? "0" : _amount.ToString("#,#", CultureInfo.InvariantCulture);

           _playSound = false;
        }
    }
}
