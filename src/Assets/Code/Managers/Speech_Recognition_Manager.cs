using System;
using Assets.Code.Games.Trivia;
using FrostweepGames.Plugins.GoogleCloud.SpeechRecognition;
using UnityEngine;

namespace Assets.Code.Managers
{
    /// <summary>
    /// Records while a recording button is held and hands what was recognized to the button's
    /// listeners as a Speech_Answer. The language and the expected answers (context phrases) are
    /// set before the recognition is asked for.
    /// </summary>
    public class Speech_Recognition_Manager : MonoBehaviour
    {
        private const string ENGLISH = "en-US";
        private const string HEBREW = "he-IL";

        private string _language = HEBREW;
        private string[] _contextPhrases = new string[0];
        private bool _includePhrases;
        private float _recordingStarted;

        public event Action OnVoiceRecognitionStarted;
        public event Action<Speech_Answer> OnVoiceRecognitionSuccess;
        public event Action OnVoiceRecognitionFailed;

        private void OnEnable()
        {
            GCSpeechRecognition.Instance.RecognizeSuccessEvent += RecognizeSuccess;
            GCSpeechRecognition.Instance.RecognizeFailedEvent += RecognizeFailed;
        }

        private void OnDisable()
        {
            GCSpeechRecognition.Instance.RecognizeSuccessEvent -= RecognizeSuccess;
            GCSpeechRecognition.Instance.RecognizeFailedEvent -= RecognizeFailed;
        }

        public void SetContextPhrases(string[] phrases)
        {
            _contextPhrases = phrases ?? new string[0];
        }

        public void SetLanguage(bool english)
        {
            _language = english ? ENGLISH : HEBREW;
        }

        /// <summary>
        /// Starts recording; with includePhrases the context phrases go with the recognition.
        /// </summary>
        public void StartRecordButtonOnClickHandler(bool includePhrases)
        {
            _includePhrases = includePhrases;
            _recordingStarted = Time.time;
            GCSpeechRecognition.Instance.StartRecord();
            OnVoiceRecognitionStarted?.Invoke();
        }

        /// <summary>
        /// Stops recording and asks for the recognition of what the button recorded.
        /// </summary>
        public void StopRecordButtonOnClickHandler(Recording_Button button)
        {
            GCSpeechRecognition.Instance.StopRecord();
            GCSpeechRecognition.Instance.Recognize(_language, _includePhrases ? _contextPhrases : new string[0]);
        }

        /// <summary>
        /// The answer's time is the recording's length in milliseconds; when nothing was heard the
        /// answer has no words, and its listeners tell the player so.
        /// </summary>
        private void RecognizeSuccess(string transcript)
        {
            var answer = new Speech_Answer((int)((Time.time - _recordingStarted) * 1000));
            if (!string.IsNullOrEmpty(transcript))
                answer.AddMainAnswer(transcript);
            OnVoiceRecognitionSuccess?.Invoke(answer);
        }

        private void RecognizeFailed(string reason)
        {
            Debug.Log("Speech not recognized: " + reason);
            OnVoiceRecognitionFailed?.Invoke();
        }
    }
}
