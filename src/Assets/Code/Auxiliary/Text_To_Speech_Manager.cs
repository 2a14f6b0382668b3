/*
 * Wraps the Google Cloud text-to-speech plugin singleton. Start subscribes to its success and
 * failure events, and Synthesize chooses one of two voices and sends a request. The success
 * handler decodes the returned audio, saves it as a wav file and raises this component's events.
 * SynthesizeFiles sets the fields that name the saved file, and these are read only when the
 * response arrives.
 */
using System.Text;
using FrostweepGames.Plugins.GoogleCloud.TextToSpeech;
using UnityEngine;

namespace Assets.Code.Auxiliary
{
    public class Text_To_Speech_Manager : MonoBehaviour
    {
        private GCTextToSpeech _gcTextToSpeech;
        
        [SerializeField]
        private float _pitch = 1;
        [SerializeField]
        private bool _patty = true;
        [SerializeField]
        private float _speakingRate = 1;

        public delegate void TextToSpeechSuccess(AudioClip clip);

        public TextToSpeechSuccess onTextToSpeechSuccessEvent;

        public delegate void TextToSpeechAutomaticSuccess(AudioClip clip);

        public TextToSpeechAutomaticSuccess onTextToSpeechAutomaticSuccessEvent;
        
        [SerializeField]
        private AudioSource audioSource;

        /// <summary>
        /// Holds only the latest call's flag, and the success handler reads it when a response
        /// arrives.
        /// </summary>
        private bool _automaticPlay;

        private int _id;
        private bool _isQuestion;
        private int _answerId;

        
        private bool _embed;
        private int i;

        private void Start()
        {
            // The instance stays null until Start runs, so Synthesize cannot send a request before
            // then.
            _gcTextToSpeech = GCTextToSpeech.Instance;
            
            _gcTextToSpeech.SynthesizeSuccessEvent += _gcTextToSpeech_SynthesizeSuccessEvent;
            _gcTextToSpeech.SynthesizeFailedEvent += _gcTextToSpeech_SynthesizeFailedEvent;
        }

        public void Synthesize(string content, bool automaticPlay = false)
        {
            // Null or empty text sends no request, so neither event is raised.
            if (string.IsNullOrEmpty(content))
                return;

            // A direct call leaves the naming fields as last set; with defaults the file is
            // "Questions/0_a0".
            _automaticPlay = automaticPlay;
            VoiceConfig voice;
            if (_patty)
            {
                voice = new VoiceConfig
                {
                    gender = Enumerators.SsmlVoiceGender.FEMALE,
                    languageCode = "en-US",
                    name = "en-US-Wavenet-F"
                };
            }
            else
            {
                voice = new VoiceConfig
                {
                    gender = Enumerators.SsmlVoiceGender.MALE,
                    languageCode = "en-GB",
                    name = "en-GB-Wavenet-B"
                };
            }
            _gcTextToSpeech.Synthesize(content, voice,false,_pitch,_speakingRate,24000);
        }

        private void _gcTextToSpeech_SynthesizeFailedEvent(string error)
        {
            Debug.Log(error);
        }

        private void _gcTextToSpeech_SynthesizeSuccessEvent(PostSynthesizeResponse response)
        {
            AudioClip clip = _gcTextToSpeech.GetAudioClipFromBase64(response.audioContent,Enumerators.AudioEncoding.LINEAR16);

            var sb = new StringBuilder();
            sb.Append("Questions/" + _id.ToString() + "_");
            // The conditional's false branch is "a" plus the answer id: id 5 as a question gives
            // "Questions/5_q", and answer 2 gives "Questions/5_a2".
            sb.Append(_isQuestion ? "q" : "a" + _answerId.ToString());

            SavWav.Save(sb.ToString(), clip);

            onTextToSpeechSuccessEvent?.Invoke(clip);

            if (_automaticPlay)
                onTextToSpeechAutomaticSuccessEvent?.Invoke(clip);
        }

        public void SynthesizeFiles(int id, string content, int answerId)
        {
            // An answerId of -1 marks a question.
            _isQuestion = (answerId == -1);
            _answerId = answerId;

            _id = id;
            
            Synthesize(content);
        }
    }
}
