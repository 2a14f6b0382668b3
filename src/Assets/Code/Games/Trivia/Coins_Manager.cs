using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Assets.Code.Games.Trivia
{
    public class Coins_Manager : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _coinsText;

        /// <summary>
        /// The current count is read back from the label, so the label must hold a plain number
        /// with comma grouping; an empty label, such as 0 formatted with "#,#", counts as 0.
        /// </summary>
        public void IncrementCoins(int targetCoins)
        {
            var initialScore = _coinsText.text.Replace(",", "");
            StartCoroutine(ScoreUp(initialScore.Length == 0 ? 0 : Int32.Parse(initialScore), targetCoins));
        }

        private IEnumerator ScoreUp(int initiaScore, int targetScore)
        {
            var addbyamount = 0;
            // The step grows with the target, e.g. 5 up to 1000 and 5000 up to 1,000,000. A target
            // above 1,000,000 uses a step of one two-hundredth of the target, as the tiers below do.
            if (targetScore <= 1000)
                addbyamount = 5;
            else if (targetScore <= 10000)
                addbyamount = 50;
            else if (targetScore <= 100000)
                addbyamount = 500;
            else if (targetScore <= 1000000)
                addbyamount = 5000;
            else
                addbyamount = targetScore / 200;
            
            for (int i = initiaScore; i < targetScore; i += addbyamount)
            {
                initiaScore += addbyamount;
                _coinsText.text = initiaScore.ToString("#,#", CultureInfo.InvariantCulture);
                // The delay is 1/targetScore seconds, so bigger targets tick faster. In practice
                // each step still waits at least one frame.
                yield return new WaitForSeconds(1.0f / targetScore);
            }

            // Writes the exact target in case the last step passed it, e.g. from 3 toward 7 in
            // steps of 5.
            _coinsText.text = targetScore.ToString("#,#", CultureInfo.InvariantCulture);
        }
    }
}
