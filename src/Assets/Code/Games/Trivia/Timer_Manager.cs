/*
 * StartTimer picks a duration and animator trigger from the game type, game name and roadblock
 * flag, then enables the component so Update counts _roundTime down by frame time and disables
 * itself once it goes below zero. If ExtraRecordingTimeInitiated ran during the round, expiry also
 * shows a waiting animation and a results prompt and stops the board's recording.
 * IsRecordingCloseToEndTime sends an answerWait extension through Comm when four seconds or less
 * remain, and StopTimer ends the count early.
 */
using Assets.Code.Games._Common;
using Assets.Code.Games.Trivia.Game_Modes;
using Assets.Code.Network;
using UnityEngine;
using Assets.Code.Auxiliary;
using Assets.Code.Games.Trivia;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;

namespace Assets.Code.Games.Trivia
{
    // Manages the round countdown timer
    public class Timer_Manager : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private AudioClip _outOfTime;

        /// <summary>
        /// Set by ExtraRecordingTimeInitiated and cleared by each StartTimer; it decides whether
        /// expiry stops recording.
        /// </summary>
        private bool _recordingExtraTime;
        private float _roundTime;
        private bool _outOfTimeSoundRunning = false;
        private IGameMode _gameMode;

        /// <summary>
        /// Must run before StartTimer, which reads the game type and name from this mode.
        /// </summary>
        public void SetupTimer(IGameMode gameMode)
        {
            _gameMode = gameMode;
        }
        
        /// <summary>
        /// NewYork rounds last 30 seconds as roadblocks, 22 for Jeprody and 20 otherwise, and
        /// London rounds last 30 as roadblocks and 15 otherwise. Any other game type only resets
        /// the flags and starts no countdown.
        /// </summary>
        public void StartTimer(bool roadblock = false)
        {
            _recordingExtraTime = false;
            _outOfTimeSoundRunning = false;

            if (_gameMode.GetGameType() == Game_Type.NewYork)
            {
                if (roadblock)
                {
                    _animator.SetTrigger("roadblock");
                    StartTimerUpdate(30);
                    return;
                }

                if (_gameMode.GetGameName() != Game_Name.Jeprody)
                {
                    _animator.SetTrigger("normal");
                    StartTimerUpdate(20);
                }
                else
                {
                    _animator.SetTrigger("jeprody");
                    StartTimerUpdate(22);
                }

                return;
            }
            
            if (_gameMode.GetGameType() == Game_Type.London)
            {
                if (roadblock)
                {
                    _animator.SetTrigger("london_roadblock");
                    StartTimerUpdate(30);
                }
                else
                {
                    _animator.SetTrigger("london_normal");
                    StartTimerUpdate(15);
                }
            }

        }


        private void StartTimerUpdate(float timerTime)
        {
            _roundTime = timerTime;
            // Enabling the component is what starts counting, since Update runs only while it is
            // enabled.
            enabled = true;
        }

        private void Update()
        {
            // Before the first StartTimer, _roundTime is 0, so an enabled component's first Update
            // takes it below zero and disables it.
            _roundTime -= Time.deltaTime;

            if (_roundTime < 0)
            {
                if (_recordingExtraTime)
                {
                    _animator.SetTrigger("wait");
                    var message = Util.IsGameHebrewLanguage() ? "מחשבים תוצאות משחק..." : "Calculating results...";
                    Mono_Singleton<UI_Manager>.Instance.GetPrompt<Speech_Error_Notification>(n => n.SetupMessage(message));

                    Object_Mapper.FindObjectOfType<Trivia_Board>().StopRecording();
                }
                // Disabling stops Update, so expiry handling runs once per StartTimer.
                enabled = false;
            }
        }

        public void IsRecordingCloseToEndTime()
        {
            // With 3.5 seconds left and no extra time granted, this sends; it sends again on each
            // call inside that window until ExtraRecordingTimeInitiated sets the flag.
            if (_roundTime <= 4f && !_recordingExtraTime)
            {
                Comm.Get.SendExtension("answerWait", null, Globals.CurrentExtension);

            }
        }

        public void ExtraRecordingTimeInitiated()
        {
            _recordingExtraTime = true;
        }

        public void StopTimer()
        {
            // Stops counting without running the expiry handling, so no recording stop or results
            // prompt follows.
            enabled = false;
            _animator.SetTrigger("empty");
            StopOutOfTimeSound();
        }
        
        public void StopOutOfTimeSound()
        {
            // The search runs only if OutOfTimeSound was called since the last StartTimer.
            if (!_outOfTimeSoundRunning) return;
            
            // Finds the source by clip name rather than by a kept reference, and stops only the
            // first source whose clip has that name, whether or not it is playing.
            AudioSource[] allAudioSources = FindObjectsOfType<AudioSource>();
            foreach(AudioSource audioS in allAudioSources)
            {
                if (audioS.clip != null && audioS.clip.name.Equals("ui_menu_button_beep_16")) {
                
                    audioS.Stop();
                    return;
                }
            }

            return;
        }

        public void OutOfTimeSound()
        {
            _outOfTimeSoundRunning = true;
            Sound_Manager.Instance.PlaySound(_outOfTime);
        }
    }
}
