/*
 * Reveals the SkeletonGraphic elements one at a time, in array order and 0.2 seconds apart. It
 * hides all of them at once when asked or when the component is disabled.
 */
using System.Collections;
using Spine.Unity;
using UnityEngine;

namespace Code.UI.Wheels
{
    public class Wheel_Animations_Randomizer : MonoBehaviour {

        [SerializeField]
        private SkeletonGraphic[] _elements;
        
        /// <summary>
        /// Cached so each step of the reveal reuses one wait object.
        /// </summary>
        private WaitForSeconds _wait = new WaitForSeconds(0.2f);

        public void ShowAnimations() {
            StartCoroutine(ShowElements());

        }

        private void OnDisable() {
            HideAnimations();
        }
        
        private IEnumerator ShowElements() {
            for (int i = 0; i < _elements.Length; i++) {
                _elements[i].enabled = true;
                yield return _wait;
            }
        }

        public void HideAnimations() {
            for (int i = 0; i < _elements.Length; i++) {
                _elements[i].enabled = false;
            }
        }
    }
}
