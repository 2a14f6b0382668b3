/*
 * Shows the answer slot for a roadblock question and runs its result animations. OnEnable clears
 * the text and resets the entry's look, and OnDisable hides the panel by setting alpha to 0.
 * SetupRightAnswer must come before SetSpokenAnswer or SetRightAnswer, since both read the stored
 * answer.
 */
using System;
using SmartFoxClientAPI.Data;
using TMPro;

using UnityEngine;
using Assets.Code.Player;

namespace Assets.Code.Games.Trivia
{
    public class Roadblock_Answer : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private TextMeshProUGUI _answer;

        [SerializeField]
        private Answer_Entry _answerEntry;

        [SerializeField]
        private CanvasGroup _canvasGroup;

        private string _rightAnswer;

        private void OnEnable()
        {
            _answer.text = string.Empty;

			_answerEntry.SetRegular();
        }

        private void OnDisable()
        {
            _canvasGroup.alpha = 0;
        }

        public void SetupRightAnswer(string rightAnswer)
        {
            _rightAnswer = rightAnswer;
        }

        public void ShowTheRightAnswer()
        {
            _animator.SetTrigger("incorrect");
        }

        public void CorrectAnswer()
        {
            _animator.SetTrigger("correct");
        }

        public void Answered()
        {
            _animator.SetTrigger("answered");
        }

        /// <summary>
        /// The comparison uses the current culture and ignores case, and a match displays the
        /// stored spelling. For example, a spoken "paris" against "Paris" shows "Paris". The entry
        /// is marked selected either way, and the "answered" trigger follows.
        /// </summary>
        public void SetSpokenAnswer(string answer)
        {
            _answerEntry.SetSelected();

            if (string.Equals(answer, _rightAnswer, StringComparison.CurrentCultureIgnoreCase))
            {
                _answer.text = _rightAnswer;
            }

            else
            {
                _answer.text = answer;
            }

            Answered();
        }

        /// <summary>
        /// Reveals the stored answer and marks the entry correct.
        /// </summary>
        public void SetRightAnswer()
        {
            _answer.text = _rightAnswer;
            _answerEntry.SetCorrect();
        }
    }
}
