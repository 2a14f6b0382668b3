// Stand-in for the Frostweep Google Cloud speech recognition plug-in: a recorder that hears what the
// player's say command queued (Engine_Settings.Heard) and answers a recognition with that text on
// the next frame, as a network reply would come; no microphone and no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FrostweepGames.Plugins.GoogleCloud.SpeechRecognition
{
    public class Config
    {
        /// <summary>The level that counts as voice; the volume displays scale the frame level by it.</summary>
        public float voiceDetectionThreshold = 0.02f;
    }

    public class GCSpeechRecognition : MonoBehaviour
    {
        private static GCSpeechRecognition _instance;

        /// <summary>The scene's recognizer, else one made on first use that outlives scene loads.</summary>
        public static GCSpeechRecognition Instance
        {
            get
            {
                if (!_instance) _instance = FindObjectOfType<GCSpeechRecognition>() ?? Create();
                return _instance;
            }
        }

        private static GCSpeechRecognition Create()
        {
            var go = new GameObject(nameof(GCSpeechRecognition));
            DontDestroyOnLoad(go);
            return go.AddComponent<GCSpeechRecognition>();
        }

        public List<Config> configs = new List<Config> { new Config() };
        public int currentConfigIndex;

        /// <summary>The transcript of what was heard (empty when nothing was, as the service answers no results).</summary>
        public event Action<string> RecognizeSuccessEvent;
        /// <summary>The recognition could not be had (a failed request): the reason.</summary>
        public event Action<string> RecognizeFailedEvent;

        public bool IsRecording { get; private set; }

        public void StartRecord() => IsRecording = true;
        public void StopRecord() => IsRecording = false;

        /// <summary>The microphone level: the voice threshold while recording with something heard, else 0.</summary>
        public float GetLastFrame() =>
            IsRecording && Engine_Settings.Heard.Count > 0 ? configs[currentConfigIndex].voiceDetectionThreshold : 0f;
        public float GetMaxFrame() => GetLastFrame();

        /// <summary>
        /// Takes the next heard text (none: an empty transcript), raised on the next frame. The language and
        /// the expected phrases steer a real recognizer; here the text comes back as it was said.
        /// </summary>
        public void Recognize(string languageCode, string[] contextPhrases)
        {
            var text = Engine_Settings.Heard.TryDequeue(out var heard) ? heard.Trim() : "";
            Engine_Loop.Post(() => RecognizeSuccessEvent?.Invoke(text));
        }
    }
}
