/*
 * Throttles a clicked button in one of two ways. It either disables the button for good, or
 * disables it at the end of the frame and re-enables it half a second later. Each of those steps
 * is skipped if the button was destroyed in the meantime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class Buttons_Manager : MonoBehaviour
    {
        private WaitForSeconds _wait = new WaitForSeconds(.5f);

        public void DelayDoubleClicks(Button button, bool enableAfterDelay)
        {
            if (!enableAfterDelay)
            {
                button.interactable = false;
                return;
            }

            StartCoroutine(EnableButton(button));
        }

        private IEnumerator EnableButton(Button button)
        {
            yield return new WaitForEndOfFrame();
            if (button != null) button.interactable = false;
            yield return _wait;
            if (button != null) button.interactable = true;
        }
    }
}
