/*
 * Controls the spin button's look: a pressed bounce tween, an optional flicker overlay, and sprite
 * and interactable changes for the spin states. ActivateSpin locks the button and shows _spinOn,
 * SpinStopped unlocks it and shows _spinOff, and disabling the object runs SpinStopped. The sprite
 * changes on the Image attached to this object, which Awake finds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Code.UI.Wheels
{
    public class Spin_Button_Manager : MonoBehaviour, IPointerUpHandler
    {
        [SerializeField] private Button _spinButton;

        [SerializeField] private Sprite _spinOn;
        [SerializeField] private Sprite _spinOff;

        [SerializeField] private Image _flicker;

        private Image _buttonSprite;
        public void ButtonClick()
        {
            _spinButton.transform.localScale = new Vector2(1, 1);
        }
        public void ClickWithFlicker()
        {
            // The bounce goes 0.8, 1.1, 0.95, 1 at 0.17 s per step, 0.68 s in total; the flicker
            // starts when the first shrink ends, at 0.17 s.
            DOTween.Sequence()
                .Append(_spinButton.transform.DOScale(new Vector2(.8f, .8f), .17f).OnComplete(Flicker))
                .Append(_spinButton.transform.DOScale(new Vector2(1.1f, 1.1f), .17f))
                .Append(_spinButton.transform.DOScale(new Vector2(.95f, .95f), .17f))
                .Append(_spinButton.transform.DOScale(new Vector2(1, 1), .17f));
        }
        public void ClickWithoutFlicker()
        {
            DOTween.Sequence()
                .Append(_spinButton.transform.DOScale(new Vector2(.8f, .8f), .17f))
                .Append(_spinButton.transform.DOScale(new Vector2(1.1f, 1.1f), .17f))
                .Append(_spinButton.transform.DOScale(new Vector2(.95f, .95f), .17f))
                .Append(_spinButton.transform.DOScale(new Vector2(1, 1), .17f));
        }
        private void Flicker()
        {
            // The flicker image is optional; without it, the bounce still plays.
            if (_flicker == null) { return; }
            DOTween.Sequence()
                .Append(_flicker.DOFade(1, 0.15f))
                .Append(_flicker.DOFade(0, 0.4f));
        }

        private void Awake()
        {
            _buttonSprite = GetComponent<Image>();
        }

        public void ActivateSpin()
        {
            if (_spinButton != null)
            {
                _spinButton.interactable = false;
            }
            _buttonSprite.sprite = _spinOn;
        }
        public void SpinAvailable()
        {
            _buttonSprite.sprite = _spinOn;
        }
        public void SpinStopped()
        {
            if (_spinButton != null)
            {
                _spinButton.interactable = true;
            }
            _buttonSprite.sprite = _spinOff;
        }
        private void OnDisable()
        {
            SpinStopped();
        }

        /// <summary>
        /// Releasing the pointer snaps the scale back to 1 at once.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            ButtonClick();
        }
    }

}
