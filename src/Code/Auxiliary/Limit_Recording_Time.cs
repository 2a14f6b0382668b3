/*
 * Caps how long the recording button can be held. While it is held, frame time accumulates, and
 * once the limit is passed the button is released through OnClickUp. Letting go earlier clears the
 * timer.
 */
using Assets.Code.Games.Trivia;
using UnityEngine;

namespace Code.Auxiliary
{
    public class Limit_Recording_Time : MonoBehaviour
    {
        [SerializeField] private float _maxTime;
        [SerializeField] private Recording_Button _recordingButton;
        
        private float _time;
        private bool _reset;

        public void Update()
        {
            if (_recordingButton.Holding)
            {
                if (!_reset)
                    _reset = true;

                _time += Time.deltaTime;
                // The check is strictly greater: with _maxTime 10 the release fires on the first
                // frame past 10 seconds, and if Holding stays true the timing starts over.
                if (_time > _maxTime)
                {
                    _recordingButton.OnClickUp();
                    _time = 0;
                }
            }
            else
            {
                // The _reset flag clears the timer once per release rather than on every idle
                // frame.
                if (_reset)
                {
                    _time = 0;
                    _reset = false;
                }
            }
        }
    }
}
