// Stand-in for the Frostweep Google Cloud text to speech plug-in: every synthesis succeeds on the
// next frame with empty audio, which decodes to a blank clip: a second of silence at the sample
// rate that the request asked for; no network.
using System;
using UnityEngine;

namespace FrostweepGames.Plugins.GoogleCloud.TextToSpeech
{
    public static class Enumerators
    {
        public enum SsmlVoiceGender { MALE, FEMALE }
        public enum AudioEncoding { LINEAR16 }
    }

    public class VoiceConfig
    {
        public string languageCode;
        public string name;
        public Enumerators.SsmlVoiceGender gender;
    }

    public class PostSynthesizeResponse
    {
        /// <summary>The audio, base64: empty here.</summary>
        public string audioContent = "";
    }

    public class GCTextToSpeech : MonoBehaviour
    {
        private static GCTextToSpeech _instance;

        /// <summary>The scene's synthesizer, else one made on first use that outlives scene loads.</summary>
        public static GCTextToSpeech Instance
        {
            get
            {
                if (!_instance) _instance = FindObjectOfType<GCTextToSpeech>() ?? Create();
                return _instance;
            }
        }

        private static GCTextToSpeech Create()
        {
            var go = new GameObject(nameof(GCTextToSpeech));
            DontDestroyOnLoad(go);
            return go.AddComponent<GCTextToSpeech>();
        }

        public event Action<PostSynthesizeResponse> SynthesizeSuccessEvent;
        public event Action<string> SynthesizeFailedEvent;

        private int _sampleRate = 16000;

        public void Synthesize(string content, VoiceConfig voice, bool ssml, double pitch, double speakingRate, int sampleRateHertz)
        {
            _sampleRate = sampleRateHertz;
            Engine_Loop.Post(() => SynthesizeSuccessEvent?.Invoke(new PostSynthesizeResponse()));
        }

        /// <summary>A blank clip named "speech": one second, mono, at the last request's sample rate.</summary>
        public AudioClip GetAudioClipFromBase64(string audioContent, Enumerators.AudioEncoding encoding) =>
            AudioClip.Create("speech", _sampleRate, 1, _sampleRate, false);
    }
}
