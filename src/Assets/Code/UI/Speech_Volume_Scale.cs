/*
 * Pulses a circle image with the microphone level while speech recognition is recording.
 * DisplayVolume turns the effect on or off. Each Update either eases the circle's scale toward a
 * level-based target between 1 and 2, or eases it back to 1 and then collapses it to zero.
 * Transparency follows scale, so a larger circle is fainter.
 */
using FrostweepGames.Plugins.GoogleCloud.SpeechRecognition;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    /// <summary>
    /// Active component in speech animation indicating player turn.
    /// </summary>
    public class Speech_Volume_Scale : MonoBehaviour
    {
        #region Editor vars

        [SerializeField]
        int speed = 30; // Not in use.

        [SerializeField]
        int multiplier = 10;

        [SerializeField]
        Image _circle;

        #endregion

        GCSpeechRecognition _speechRecognition;
        WaitForSeconds _wait = new WaitForSeconds(0.5f);
        /// <summary>
        /// Last scale written by Update. It starts at 1, so the circle stays collapsed to zero
        /// until the display is on and recording.
        /// </summary>
        float _localScale = 1f;
        bool _display;

        void Start()
        {
            _speechRecognition = GCSpeechRecognition.Instance;
        }

        public void DisplayVolume(bool display)
        {
            _display = display;
        }

        #region indicates you're talking with expand and contract animation.

        void Update()
        {
            // The circle follows the mic only when the display flag is set and recording is
            // active; otherwise it shrinks back.
            if (_display && _speechRecognition.IsRecording)
            {
                if (_speechRecognition.GetMaxFrame() > 0f)
                {
                    float e = _speechRecognition.configs[_speechRecognition.currentConfigIndex].voiceDetectionThreshold;

                    // get the microphone level. 
                    float val = _speechRecognition.GetLastFrame() / e;
                    // amplify
                    val *= 12f;
                    //cap at a minimum of 1 as the base scale & max of 2.
                    var micSample = Mathf.Clamp(1f + val, 1f, 2f);

                    //contract or expand, lerp because we are using transform.localscale
                    _localScale = Mathf.Lerp(_circle.transform.localScale.x, micSample, 15f * Time.deltaTime);

                    _circle.transform.localScale = new Vector2(_localScale, _localScale);
                    // Alpha simplifies to 1 - 0.95 × (scale - 1): fully opaque at scale 1, 0.43 at
                    // 1.6 and 0.05 at 2.
                    _circle.color = new Color(_circle.color.r, _circle.color.g, _circle.color.b, 1.05f - ((_localScale - 1f) * .95f) - .05f);
                }
            }
            else 
            { 
                // Once the eased scale is within 0.01 of 1, the circle collapses to zero.
                // _localScale stays near 1, so this branch repeats on every idle frame, and the
                // next recording grows the circle from zero.
                if(Math.Abs(_localScale - 1f) < .01f)
                {
                    _circle.transform.localScale = new Vector2(0f, 0f);
                    return;
                }

                //if not talking,get the initial scale.
                _localScale = Mathf.Lerp(_circle.transform.localScale.x, 1f, 10f * Time.deltaTime);

                _circle.transform.localScale = new Vector2(_localScale, _localScale);
                _circle.color = new Color(_circle.color.r, _circle.color.g, _circle.color.b, 1.05f - ((_localScale - 1f) * .95f) - .05f);                
            }
        }

        #endregion
    }
}
