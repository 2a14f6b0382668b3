/*
 * Shows one letter box of a word answer. It tracks the letter currently typed into it and swaps
 * sprites for the selected, correct and incorrect states. Only the first letter after a clear
 * plays the selected animation; later letters just replace the text.
 */
using System.Collections;
using static Assets.Code.Auxiliary.Util;
using RTLTMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Code.Games.Trivia
{
    public class Key : MonoBehaviour
    {
        [SerializeField] private RTLTextMeshPro _key;
        [SerializeField] private Image _box;
        [SerializeField] private Animator _animator;

        [SerializeField] private Sprite _selected;
        [SerializeField] private Sprite _unselected;
        [SerializeField] private Sprite _correct;
        [SerializeField] private Sprite _incorrect;

        [SerializeField] private LayoutElement _layout;

        private bool _pressed;

        private string _currentLetter = string.Empty;
        public string CurrentLetter => _currentLetter;

        public void EmptyBox()
        {
            _box.color = new Color(1f, 1f, 1f, 0f);
        }

        /// <summary>
        /// Squares the box each time it is enabled. The height is set 0.2s later, after the layout
        /// has given the key its width.
        /// </summary>
        void OnEnable()
        {
            StartCoroutine(FixHeight());
        }

        IEnumerator FixHeight()
        {
            yield return new WaitForSeconds(0.2f);
            _layout.preferredHeight = ((RectTransform)transform).rect.width;
        }

        /// <summary>
        /// Typing the letter already shown does nothing. Typing a different letter replaces the
        /// text, but the selected sprite and animation only play on the first press since the last
        /// Clear. For example, typing A and then B animates once, and the box ends showing B.
        /// </summary>
        public void KeyPressed(char letter)
        {
            if (letter.ToString().Equals(_currentLetter))
                return;

            _key.text = letter.ToString();

            if (!_pressed)
            {
                _box.sprite = _selected;
                SelectedAnimation();
            }

            _pressed = true;
            _currentLetter = letter.ToString();
        }

        public void SelectedAnimation()
        {
            _animator.SetTrigger("selected");
        }

        public void CorrectAnswer()
        {
            _box.sprite = _correct;
        }

        /// <summary>
        /// Besides the incorrect sprite, tints the box with a fixed colour. Clear resets the sprite
        /// but leaves this colour as it is.
        /// </summary>
        public void IncorrectAnswer()
        {
            _box.color = Colors.HexToColor("FF072E");
            _box.sprite = _incorrect;
        }

        /// <summary>
        /// Resets the letter and the pressed flag, so the next KeyPressed counts as a first press
        /// again.
        /// </summary>
        public void Clear()
        {
            _key.text = string.Empty;
            _currentLetter = string.Empty;
            _box.sprite = _unselected;
            _pressed = false;
        }
    }
}
