/*
 * Plays wheel sound effects. While enabled, it also plays a spin tick each time the scrolled
 * content travels another 180 units in y. StartSpinsSounds records the start position and turns on
 * Update; StopSpinsSounds or disabling the component turns it off.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using UnityEngine;

namespace Code.UI.Wheels
{
    public class Wheel_Sounds_Manager : MonoBehaviour {
        [SerializeField]
        private AudioClip _spinSound;
        [SerializeField]
        private AudioClip _winSound;
        [SerializeField]
        private AudioClip _lockedOnPrize;
        [SerializeField]
        private AudioClip _buttonPress;

        [SerializeField]
        private RectTransform _content;

        private float _spinDistance;

        private void OnDisable() {
            StopSpinsSounds();
        }

        public void StartSpinsSounds() {
            _spinDistance = _content.anchoredPosition.y;
            enabled = true;
        }

        public void ButtonPress() {
            Sound_Manager.Instance.PlaySound(_buttonPress);
        }
        
        public void StopSpinsSounds() {
            enabled = false;
        }

        public void LockedSound() {
            Sound_Manager.Instance.PlaySound(_lockedOnPrize);
        }
        
        public void WinSound() {
            Sound_Manager.Instance.PlaySound(_winSound);
        }

        private void CheckCompletedSpin() {
            // Plays at most one tick per frame. From a baseline of 0 with y at 400, the first
            // frame ticks and moves the baseline to 180. The next frame ticks again and moves it
            // to 360, and a later frame at the same y does not tick.
            if (Mathf.Abs(_content.anchoredPosition.y - _spinDistance) > 180.0f) {
                _spinDistance += 180.0f;
                Sound_Manager.Instance.PlaySound(_spinSound);
            }

        }
        private void Update() {
            CheckCompletedSpin();
        }
    }
}
