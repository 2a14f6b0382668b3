/*
 * Drives a fill image as a live microphone level meter while DisplayVolume(true) is in effect.
 * During recording, each frame scales the recogniser's last frame against the active config's
 * voice-detection threshold and eases the fill toward that level. The fill drops to zero when
 * recording stops or display is switched off.
 */
using System.Collections;
using FrostweepGames.Plugins.GoogleCloud.SpeechRecognition;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Games.Trivia
{
    public class Speech_Volume : MonoBehaviour
    {
        private GCSpeechRecognition _speechRecognition;
        [SerializeField] private Image _fill;
        private WaitForSeconds _wait = new WaitForSeconds(.5f);
        private bool _display;
        
        private void Start()
        {
            _speechRecognition = GCSpeechRecognition.Instance;
        }
        
        public void DisplayVolume(bool display)
        {
            if (display)
            {
                _display = true;
            }
            else
            {
                // Switching display off also clears the fill, because Update stops touching it
                // once _display is false.
                _display = false;
                _fill.fillAmount = 0;
            }
        }

        private IEnumerator DelaySoundDisplay()
        {
            yield return _wait;
            _display = false;
            _fill.fillAmount = 0;
        }

        void Update()
        {
            if (!_display) return;
            
            if (_speechRecognition.IsRecording)
            {
                // Frames are processed only once the recogniser reports a positive maximum; until
                // then the fill keeps its last value.
                float max = _speechRecognition.GetMaxFrame();
                if (max > 0)
                {
                    // The threshold ratio is multiplied by 8 and halved below, so the fill is four
                    // times the ratio, clamped to 1: a last frame of an eighth of the threshold
                    // gives half, and a quarter fills the bar.
                    float val = _speechRecognition.GetLastFrame() / 
                                (float)_speechRecognition.configs[_speechRecognition.currentConfigIndex].voiceDetectionThreshold;
                    val *= 8f;
                    
                    // A lerp factor of 30 * deltaTime moves the fill halfway per frame at 60 fps
                    // and jumps straight to the target at 30 fps or lower, since Mathf.Lerp clamps
                    // its factor to 1.
                    _fill.fillAmount = Mathf.Lerp(_fill.fillAmount, Mathf.Clamp(val/2 , 0f, 1f), 30 * Time.deltaTime);
                }
            }
            else
            {
                _fill.fillAmount = 0;
            }
        }
    }
}
