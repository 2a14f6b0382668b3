/*
 * Base behaviour shared by the trivia game modes: it shows the question text, fetches question and
 * answer recordings from the server, voices them through the Patty character and tracks round
 * state. Subclasses call BeginRound and EndRound around each round, and BeginRound sets a flag
 * that keeps fetched answer audio silent until EndRound clears it. Answer audio is addressed
 * through _answersMap, which GetMappedAnswers fills from the round's comma-separated map. The
 * correct answer position comes from comparing a hashed value with four precomputed MD5 strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LitJson;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using Assets.Code.Games._Common;
using Assets.Code.Managers;
using Code.Games.Trivia;

namespace Assets.Code.Games.Trivia.Game_Modes
{
    public abstract class Trivia_Manager : MonoBehaviour, UI_Behaviour, IGameMode
    {

        [SerializeField]
        protected Question_Answer_Highlighter _question;
        /// <summary>
        /// Points at whichever of the Hebrew or English text components SetQuestion last chose. It
        /// stays null until SetQuestion runs, so GetQuestion throws before that.
        /// </summary>
        private TextMeshProUGUI _questionText;
        [SerializeField]
        protected TextMeshProUGUI _englishQuestionText;
        [SerializeField]
        protected RTLTextMeshPro _hebrewQuestionText;
        [SerializeField]
        protected Animator _questionAnimator;
        [SerializeField]
        protected Patty _patty;
        [SerializeField]
        protected Asset_Player assetPlayer;
        [SerializeField]
        protected Recording_Button _recordingButton;
        [SerializeField]
        protected Mic_Side_Helper _recordingHelper;
        [SerializeField]
        protected GameObject _gamePanel;
        [SerializeField]
        protected VerticalLayoutGroup _layout;
        [SerializeField]
        protected Speaker_Question _questionSpeaker;

        protected int _level;

        [SerializeField]
        protected AudioClip _veryClose;

        [SerializeField]
        protected AudioClip _timesUp;

        [SerializeField]
        protected AudioClip _goodTry;

        [SerializeField]
        protected AudioClip _perfectAnswer;

        [SerializeField]
        protected AudioClip _answeredQuestionRightSound;
        [SerializeField]
        protected AudioClip _answeredWrongSound;
        [SerializeField]
        protected AudioClip _answeredSelectedSound;

        protected Hashtable _playersHashtable;

        /// <summary>
        /// Lowercase MD5 hex digests, one per answer position 1 to 4, compared against the hashed
        /// correct-answer value in GetCorrectIndex.
        /// </summary>
        private string md5FirstAnswer = Util.Crypto.GetMD5HashString("ANSWER_HASH_SECRET1", "utf-8").ToLower();
        private string md5SecondAnswer = Util.Crypto.GetMD5HashString("ANSWER_HASH_SECRET2", "utf-8").ToLower();
        private string md5ThirdAnswer = Util.Crypto.GetMD5HashString("ANSWER_HASH_SECRET3", "utf-8").ToLower();
        private string md5FourthAnswer = Util.Crypto.GetMD5HashString("ANSWER_HASH_SECRET4", "utf-8").ToLower();

        /// <summary>
        /// Maps a 1-based answer position to the number used in that answer's audio file name.
        /// </summary>
        protected Dictionary<int, int> _answersMap = new Dictionary<int, int>();
        protected Trivia_Manager()
        {
        }

        /// <summary>
        /// Set by PreloadRightAnswer. While it is true, PlayRightAnswer plays the preloaded clip
        /// instead of downloading through a map lookup.
        /// </summary>
        private bool _preloadingAnswer;
        private AudioClip _preloadedAnswer;
        private bool _playRightAnswer = false;
        /// <summary>
        /// True between BeginRound and EndRound, and PlayAudio stays silent while it is set.
        /// </summary>
        private bool _roundStarted = false;

        protected int _highlightedAnswer;
        private int _attmepts;

        public virtual void SetPicturesRoadblock(Roadblock_Data data) { }
        public virtual void ShowPicturesRoadblock() { }
        public virtual void PicturesRoadblockCorrect() { }
        public virtual void PicturesRoadblockIncorrect(float delay, string spokenAnswer) { }
        public abstract void PicturesSetRelevantAnswer(string relaventAnswer);

        public abstract Game_Type GetGameType();
        public abstract void QuestionAnswered(Speech_Answer answer);
        public abstract void SetupMode();
        public abstract void SetCorrectAnswer(int index, bool right);

        protected AudioClip _questionClip;
        protected AudioClip _answerClip;

        protected const string questionKey = "q";
        protected const string correctAnswerIndexKey = "can";
        protected const string answerKey = "a";
        protected const string IdKey = "i";
        protected const string MapKey = "map";
        protected const string LevelKey = "l";
        protected int _questionId;
        protected Game_Name _gameName;
        private IGameMode _gameModeImplementation;
        public virtual List<string> GetAnswers() { return new List<string>(); }
        public virtual void SendAnswer(int index) { }

        public virtual void SetTutorialQuestion(string question, string[] answers, float delayTime) { }

        /// <summary>
        /// Resets the per-round clips and preload state, and unloads any clip kept from the
        /// previous round, before showing the panel. Because this sets _roundStarted, answer audio
        /// that finishes downloading during the round is not played.
        /// </summary>
        public virtual void BeginRound(JsonData jsonData)
        {
            _questionClip = null;
            _answerClip = null;
            _preloadingAnswer = false;
            _playRightAnswer = false;
            _roundStarted = true;
            if (_preloadedAnswer != null)
            {
                _preloadedAnswer.UnloadAudioData();
                _preloadedAnswer = null;
            }

            if (!IsActive())
            {
                // Show here binds to this class's non-virtual method, which activates _gamePanel.
                Show();
            }
        }

        /// <summary>
        /// Only clears the round flag; subclasses build and return the actual result.
        /// </summary>
        public virtual Round_Result EndRound(JsonData jsonData)
        {
            _roundStarted = false;

            return null;
        }

        public void SetQuestion(string question)
        {
            // Hebrew text goes to the right-to-left component and everything else to the English
            // one, and only the chosen component stays active.
            bool isHebrew = Util.Text.ContainsHebrewLetters(question);
            _hebrewQuestionText.gameObject.SetActive(isHebrew);
            _englishQuestionText.gameObject.SetActive(!isHebrew);
            if (isHebrew)
            {
                _questionText = _hebrewQuestionText;
            }
            else
            {
                _questionText = _englishQuestionText;
            }

            question = Util.Text.ChangeQuestionMarkPosition(question);
            _questionText.text = Util.Text.ReplaceIllegalChars(question);
            // The length check uses the text after question-mark repositioning but before illegal
            // characters are replaced. For example, a 25-character question outside the Regular
            // game gets a left padding of 131, while any question in Regular gets 0.
            _layout.padding.left = _gameName == Game_Name.Regular || question.Length < 20 ? 0 : 131;
        }

        private string DropLine(string question)
        {
            // Turns each '|' into a line break; text without one comes back unchanged.
            if (question.Contains("|"))
            {
                question = question.Replace("|", "\n");
            }
            return question;
        }


        /// <summary>
        /// Returns the 1-based position whose digest matches, ignoring case, or 0 when none match.
        /// </summary>
        protected int GetCorrectIndex(string hashedAnswer)
        {
            if (hashedAnswer.ToLower().Equals(md5FirstAnswer))
            {
                return 1;
            }
            if (hashedAnswer.ToLower().Equals(md5SecondAnswer))
            {
                return 2;
            }
            if (hashedAnswer.ToLower().Equals(md5ThirdAnswer))
            {
                return 3;
            }
            if (hashedAnswer.ToLower().Equals(md5FourthAnswer))
            {
                return 4;
            }

            return 0;
        }

        protected void PlayRightAnswer(int rightAnswerIndex)
        {
            // When a preload was requested, the clip plays only if it has already arrived.
            // Otherwise PreloadedAnswerLoaded plays it later, once the round is over.
            if (_preloadingAnswer)
            {
                if (_preloadedAnswer != null)
                {
                    PlayAudio(_preloadedAnswer);
                }
            }
            else
            {
                // The map value, not the position, names the file: with question 57 and
                // _answersMap[2] = 4, position 2 loads "57_a4". A position missing from the map
                // throws KeyNotFoundException.
                int sound = _answersMap[rightAnswerIndex];
                StartCoroutine(PlayAudioFromServer(_questionId + "_a" + sound, PlayAudio));
            }
        }

        public void SpeakWord(int index, Action<AudioClip> action)
        {
            // Uses the same naming as PlayRightAnswer, but the clip goes to the caller's action
            // instead of to Patty.
            StartCoroutine(PlayAudioFromServer(_questionId + "_a" + _answersMap[index], action));
        }

        private void PlayAudio(AudioClip clip)
        {
            // Answer audio is voiced only after EndRound, so a download that completes mid-round
            // is dropped.
            if (_roundStarted) return;
            _patty.PlayVoice(clip, "talk");
        }

        /// <summary>
        /// Unlike PlayRightAnswer, the number goes straight into the file name without a map
        /// lookup.
        /// </summary>
        public void PreloadRightAnswer(int answerNumber)
        {
            _preloadingAnswer = true;
            StartCoroutine(PlayAudioFromServer(_questionId + "_a" + answerNumber, PreloadedAnswerLoaded));
        }

        private void PreloadedAnswerLoaded(AudioClip clip)
        {
            _preloadedAnswer = clip;
            if (!_roundStarted)
            {
                PlayAudio(_preloadedAnswer);
            }
        }

        public void PlayQuestionVoice(Action<AudioClip> action)
        {
            // When nothing is cached, the clip is downloaded and handed to the action. Once
            // cached, the clip is played directly and the action is not called.
            if (_questionClip == null)
            {

                StartCoroutine(PlayAudioFromServer(_questionId + "_q", action));
            }
            else
            {
                _patty.PlayVoice(_questionClip, "talk");
            }
        }

        protected void PlayQuestion()
        {
           
            if (assetPlayer.IsQuestionExist())
            {
                _patty.PlayVoice(assetPlayer.GetLastAudioClip(), "talk");
            }
            else
            {
                // The handler removes itself after the first load, so the question plays once.
                assetPlayer.OnNewQuestionLoaded += LoadQuestionASAP;
            }
        }

        private void LoadQuestionASAP()
        {
            _patty.PlayVoice(assetPlayer.GetLastAudioClip(), "talk");
            Object_Mapper.FindObjectOfType<Asset_Player>().OnNewQuestionLoaded -= LoadQuestionASAP;
        }

        /// <summary>
        /// Fetches "&lt;id&gt;.ogg" from the questions folder on the current host with a 12-second
        /// timeout. It passes the clip, or null on failure, to the action, so callers must cope
        /// with a null clip.
        /// </summary>
        protected IEnumerator PlayAudioFromServer(string audioId, Action<AudioClip> action)
        {
            string audioURL = "http://XXX/apps/taxiyork/questions/Regular/" + audioId + ".ogg";
            audioURL = audioURL.Replace("XXX", Util.Internet.GetHost());
            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(audioURL, AudioType.OGGVORBIS))
            {
                www.timeout = 12;
                // Download time is measured only until one slow download has been reported; after
                // that the global flag stays set.
                if (!General.SOUNDS_DOWNLOAD_DELAY)
                {
                    Util.Common.StartWatch();
                }
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    if (!General.SOUNDS_DOWNLOAD_DELAY)
                    {
                        Util.Common.StopWatch();
                    }
                    action?.Invoke(null);
                    Exceptions_Handler.Instance.SendInitiatedReportForObservation("Trivia_Manager", "PlayAudioFromServer", "error loading sound: " + audioId +
                        "; with error: " + www.error +
                        "; and response code: " + www.responseCode +
                        " time it took in seconds: " + Auxiliary.Util.Common.StopWatch(), this);
                }
                else
                {
                    // Answer ids contain "_a", while question ids are a number followed by "_q",
                    // so the letter a tells the two kinds apart.
                    if (audioId.Contains("a"))
                    {
                        _answerClip = DownloadHandlerAudioClip.GetContent(www);
                        _answerClip.name = audioId;
                        action?.Invoke(_answerClip);
                    }
                    else
                    {
                        _questionClip = DownloadHandlerAudioClip.GetContent(www);
                        _questionClip.name = audioId;
                        action?.Invoke(_questionClip);
                    }
                   
                    // The timing check runs after the action, so a slow download still reaches its
                    // caller before it is reported.
                    if (!General.SOUNDS_DOWNLOAD_DELAY && Auxiliary.Util.Common.StopWatch() > 2)
                    {
                        Exceptions_Handler.Instance.SendInitiatedReportForObservation("Trivia_Manager", "PlayAudioFromServer",
                            "It takes more than 2 seconds to download a sound file in the game!", this);
                        General.SOUNDS_DOWNLOAD_DELAY = true;
                    }
                }
            }
        }

        public void SetGameName(Game_Name gameName)
        {
            _gameName = gameName;
        }

        public Game_Name GetGameName()
        {
            return _gameName;
        }

        public void SetPlayers(Hashtable playersList)
        {
            _playersHashtable = playersList;
        }

        public virtual void HighlightAnswer(int answer, int stars)
        {
            Sound_Manager.Instance.PlaySound(_answeredSelectedSound);
        }

        public string GetQuestion()
        {
            return _questionText.text;
        }

        public virtual void Halve(int[] indexes)
        {
        }

        public virtual void NoAnswerFound()
        {
            // Shows a spoken-answer error in Hebrew or English depending on the game language,
            // then puts the microphone button in its error state.
            UI_Manager.Instance.GetPrompt<Speech_Error_Notification>(l => l.SetupMessage(Util.IsGameHebrewLanguage() ? "מה שאמרת אינו חלק מהתשובות. נסו שוב" : "the answer is not part of the options"));
            _recordingButton.ErrorButton();
        }

        /// <summary>
        /// Returns the clip length so callers can wait for the voice line to end; a null clip
        /// throws.
        /// </summary>
        protected float PlayPatty(AudioClip clip)
        {
            _patty.PlayVoice(clip, "talk");
            return clip.length;
        }


        public void AnimateQuestion(bool animateIn)
        {
            _questionAnimator.SetTrigger(animateIn ? "show" : "hide");
        }

        protected void GetMappedAnswers(string map)
        {
            // Clearing first lets each round remap without duplicate-key errors. For "3,1,4,2" the
            // result is {1:3, 2:1, 3:4, 4:2}, and a non-numeric entry, including an empty string,
            // makes int.Parse throw.
            _answersMap.Clear();
            string[] answers = map.Split(',');
            for (int answerIndex = 0; answerIndex < answers.Length; answerIndex++)
            {
                _answersMap.Add(answerIndex + 1, int.Parse(answers[answerIndex]));
            }
        }

        protected IEnumerator HideHighlight(float delayTime)
        {
            // Adds 0.2 seconds to the requested delay before hiding the question highlight.
            yield return new WaitForSeconds(delayTime + 0.2f);
            _question.Hide();
        }

        public void Show()
        {
            _gamePanel.SetActive(true);
        }

        public void Hide()
        {
            _gamePanel.SetActive(false);
        }

        public bool IsActive()
        {
            // activeInHierarchy is false when any parent is inactive, even if the panel's own flag
            // is on, so BeginRound may call Show again in that case.
            return _gamePanel.activeInHierarchy;
        }

        public Recording_Button GetMicrophone()
        {
            return _recordingButton;
        }

        public void AnimateRecordingButtonIn()
        {
            _recordingHelper.ShowMicrophone();
        }

        public void AnimateRecordingButtonOut()
        {
            _recordingHelper.HideMicrophone();
        }
    }
}
