/*
 * Runs one roadblock question round in the trivia game. SetupRoadblock stores the round data,
 * raises the Roadblock flag, shows the question text after two seconds and starts an addressable
 * theme clip, while StartRoadblock reveals the container and plays the start audio. The round ends
 * through RoadBlockFailed or RoadblockPassed. Each plays a result sound and clears the flag, then
 * after a delay hides the question animator, calls Hide on the IRoadblock given to InitRoadblock
 * and hands off to Transition_Million_Question. InitRoadblock therefore has to run before either
 * result method's delay runs out.
 */
using System.Collections;
using Assets.Code.Auxiliary;
using Assets.Code.Games._Common;
using Assets.Code.Games.Trivia.Game_Modes;
using Assets.Code.Managers;
using UnityEngine;
using UnityEngine.AddressableAssets;
using RTLTMPro;
using TMPro;

namespace Assets.Code.Games.Trivia
{
    public class Roadblock_Manager : MonoBehaviour
    {
        [SerializeField] private Question_Answer_Highlighter _question;
        
        [SerializeField] private Animator _questionAnimator;
        
        [SerializeField] private Roadblock_Transition_Manager _roadblockTransitionManager;
        
        [SerializeField] private Transition_Million_Question _transitionMillionQuestion;
        
        [SerializeField] protected TextMeshProUGUI _englishQuestionText;
        
        [SerializeField] protected RTLTextMeshPro _hebrewQuestionText;
        /// <summary>
        /// Points at whichever of the two question components SetQuestion last activated; it is
        /// null until SetQuestion first runs.
        /// </summary>
        private TextMeshProUGUI _questionText;
        
        [SerializeField] private GameObject _roadblockContainer;
        
        protected AudioClip _roadblockAppearSound;
        
        [SerializeField] protected AudioClip _roadblockQuestionAppearSound;
        
        [SerializeField] protected AudioClip _roadblockRightSound;
        
        [SerializeField] protected AudioClip _roadblockStartSound;
        
        [SerializeField] protected AudioClip _roadblockWrongSound;

        private Roadblock_Data _data;
        /// <summary>
        /// True from SetupRoadblock until RoadBlockFailed or RoadblockPassed runs; callers read and
        /// write it through the Roadblock property.
        /// </summary>
        private bool _roadblock;
        
        /// <summary>
        /// SetupRoadblock sets this to true, and nothing in this class sets it back to false.
        /// </summary>
        public bool _isFirstTime;
        public bool Roadblock
        {
            get => _roadblock;
            set => _roadblock = value;
        }
        
        [SerializeField] protected GameObject _microphonePanel;
        [SerializeField] protected GameObject _keyboardPanel;
        
        private Roadblock_Manager _manager;
        /// <summary>
        /// Receives Hide at the end of both result transitions; it is assigned only through
        /// InitRoadblock.
        /// </summary>
        private IRoadblock _roadblockManager;

        public void InitRoadblock(IRoadblock roadblock)
        {
            _roadblockManager = roadblock;
        }

        /// <summary>
        /// Picks the right-to-left component when the text has any Hebrew letter and the plain
        /// component otherwise, activating only that one so the two never overlap; "What is 2+2?"
        /// goes to _englishQuestionText, for example. The text passes through
        /// Util.Text.ReplaceIllegalChars before it is shown.
        /// </summary>
        public void SetQuestion(string question)
        {
            var hebrew = Util.Text.ContainsHebrewLetters(question); 
            _hebrewQuestionText.gameObject.SetActive(hebrew);
            _englishQuestionText.gameObject.SetActive(!hebrew);
            _questionText = hebrew ? _hebrewQuestionText : _englishQuestionText;

            _questionText.text = Util.Text.ReplaceIllegalChars(question);
        }

        private IEnumerator PlayTheme()
        {
            // Loads the clip by its addressable key and yields on the handle, so PlayTheme
            // receives a finished load result rather than a pending one.
            var asyncLoad = Addressables.LoadAssetAsync<AudioClip>("Assets/Sounds/Trivia/cab_question_appear.ogg");
            yield return asyncLoad;
            
            Sound_Manager.Instance.PlayTheme(asyncLoad.Result , .2f);
        }
        
        public void SetupRoadblock(Roadblock_Data data)
        {
            // Data and flag are set before the coroutines start, so DelayQuestion finds _data when
            // its two seconds end; the theme load and the million-question setup run during that
            // wait.
            _isFirstTime = true;
            _data = data;
            _roadblock = true;
            StartCoroutine(DelayQuestion());
            StartCoroutine(PlayTheme());
            _transitionMillionQuestion.Setup(data.LastQuestion);
        }

        /// <summary>
        /// _data is read only after the wait, so a second SetupRoadblock within those two seconds
        /// makes both pending calls show the newer question.
        /// </summary>
        private IEnumerator DelayQuestion()
        {
            yield return new WaitForSeconds(2f);
            SetQuestion(_data.Question);
        }

        public void StartRoadblock()
        {
            _roadblockContainer.SetActive(true);
            StartRoadblockPictures();
        }

        public void StartRoadblockPictures()
        {
            // Switches the theme to the question-appear clip, resumes theme playback and layers
            // the start sound on top.
            Sound_Manager.Instance.PlayTheme(_roadblockQuestionAppearSound, .2f);
            Sound_Manager.Instance.ResumeTheme();
            Sound_Manager.Instance.PlaySound(_roadblockStartSound);
        }

        /// <summary>
        /// delayTime sets how long the wrong-answer state lasts before the hide-and-transition
        /// step; the passed path uses a fixed five seconds instead.
        /// </summary>
        public void RoadBlockFailed(bool millionQuestion, float delayTime)
        {
            Sound_Manager.Instance.PlaySound(_roadblockWrongSound);
            // The flag clears at once, not after the delay, so anything reading Roadblock sees the
            // round as over while the result sound plays.
            _roadblock = false;

            StartCoroutine(DelayRoadblockFailedTransition(millionQuestion, delayTime));
        }

        public void RoadblockPassed(bool allPassed = false)
        {
            Sound_Manager.Instance.PlaySound(_roadblockRightSound);
            _roadblock = false;
            
            StartCoroutine(DelayRoadblockSuccessTransition());
        }


        private IEnumerator DelayRoadblockFailedTransition(bool millionQuestion, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            // The hide trigger and IRoadblock.Hide run before the failed transition starts; this
            // throws if InitRoadblock has not set _roadblockManager by now.
            _questionAnimator.SetTrigger("hide");
            _roadblockManager.Hide();
            
            _transitionMillionQuestion.RoadblockFailedTransition();
        }

        private IEnumerator DelayRoadblockSuccessTransition()
        {
            yield return new WaitForSeconds(5f);
            _questionAnimator.SetTrigger("hide");
            _roadblockManager.Hide();

            _transitionMillionQuestion.RoadblockPassedTransition();
        }

        /// <summary>
        /// The microphone and keyboard panels are exclusive: each state method activates one and
        /// deactivates the other.
        /// </summary>
        public void KeyboardState()
        {
            _microphonePanel.SetActive(false);
            _keyboardPanel.SetActive(true);
        }

        public void MicrophoneState()
        {
            _microphonePanel.SetActive(true);
            _keyboardPanel.SetActive(false);
        }
    }
}
