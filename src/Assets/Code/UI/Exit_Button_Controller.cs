/*
 * Controls the desktop window mode. On start it goes fullscreen at the last entry of
 * Screen.resolutions. Escape switches to a window at 75% of that size. _isFullScreen is the
 * script's own record of the mode. Update compares it with Screen.fullScreen each frame: when the
 * screen is fullscreen but the record says windowed, a coroutine reapplies the full resolution
 * after a short delay.
 */
using UnityEngine;

namespace Assets.Code.UI
{
    public class Exit_Button_Controller : MonoBehaviour
    {
        /// <summary>
        /// Set false by ResizeWindow and by SetScreenSize; set back to true only when Update sees
        /// the screen fullscreen.
        /// </summary>
        private  bool _isFullScreen;

        private Resolution[] _resolutions;

        private bool _leftHeld;

        private void Start() {
            _isFullScreen = true;
            _resolutions = Screen.resolutions;
            if (_resolutions != null && _resolutions.Length > 0) {
                    Screen.SetResolution(_resolutions[_resolutions.Length - 1].width, 
                        _resolutions[_resolutions.Length - 1].height, true);
            }
            else {
                Screen.fullScreen = true;
            }
        }

        private void Update() {
            if (_isFullScreen == false && Screen.fullScreen) {
                _isFullScreen = true;
                StartCoroutine(SetMaxResolution());
            }

            if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) {
                if (Input.GetKeyDown(KeyCode.Return)) {
                    StartCoroutine(SetScreenSize());
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape)) {
                    Screen.fullScreen = false;
                    StartCoroutine(ResizeWindow());
            }
        }

        /// <summary>
        /// After 0.1 s the Alt+Enter toggle has settled. If the screen is now fullscreen, the
        /// record becomes false, so the next Update sees the mismatch and calls SetMaxResolution.
        /// </summary>
        private System.Collections.IEnumerator SetScreenSize() {
            yield return new WaitForSeconds(0.1f);
            _isFullScreen = !Screen.fullScreen;
        }

        private System.Collections.IEnumerator SetMaxResolution() {
            yield return new WaitForSeconds(0.2f);
                if (_resolutions == null || _resolutions.Length == 0) {
                    Screen.fullScreen = true;
                }
                else {
                    Screen.SetResolution(_resolutions[_resolutions.Length - 1].width,
                        _resolutions[_resolutions.Length - 1].height, true);
                }
        }

        private System.Collections.IEnumerator ResizeWindow() {
            yield return new WaitForSeconds(0.2f);
            _isFullScreen = false;
                if (_resolutions == null || _resolutions.Length == 0) {
                    Screen.fullScreen = false;
                }
                else {
                    // For example, a last entry of 1920x1080 gives a 1440x810 window; casting to
                    // int drops any fraction.
                    Screen.SetResolution((int)(_resolutions[_resolutions.Length - 1].width * 0.75f),
                        (int)(_resolutions[_resolutions.Length - 1].height * 0.75f), false);
                }
        }
    }
}
