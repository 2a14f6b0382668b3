/*
 * Countdown popup: Setup stores an action and a duration, shows the popup and starts a coroutine
 * that invokes the action and hides the popup after that many seconds. Meanwhile Update fills a
 * progress bar and a percentage from the elapsed time.
 */
using Assets.Code.Auxiliary;
using Code.solnonia.Code.Login;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Restart : Base_Popup
    {
        [SerializeField] private Image _progressBar;
        [SerializeField] private TextMeshProUGUI _percent;
        private Action _action;
        float _activeTime, _maxTime;

        public void Setup(int seconds, Action action)
        {
            _action = action;
            _maxTime = seconds;
            Show();
            StartCoroutine(StartReconnection(seconds));
        }

        IEnumerator StartReconnection(int seconds)
        {
            yield return new WaitForSeconds(seconds);
            _action.Invoke();
            Hide();
        }

        private void Update()
        {
            _activeTime += Time.deltaTime;
            // Example: 2.5 s into 10 gives a ratio of 0.25, the text "25.0%" and a 125-unit bar;
            // once the ratio passes 1 the display stops changing.
            var ratio = (_activeTime / _maxTime);
            if (ratio > 1)
                return;
            _percent.text = ((ratio * 100).ToString("N1")) + "%";
            _progressBar.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(0, 1, ratio) * 500f, _progressBar.rectTransform.sizeDelta.y);
        }
    }
}
