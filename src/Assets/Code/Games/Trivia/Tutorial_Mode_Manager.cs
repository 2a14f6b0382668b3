/*
 * Runs a scripted two-question practice round of the trivia game and then joins the player to a
 * multiplayer room. SetupMode switches to the game view, marks the user in PlayerPrefs and
 * disables chat and the recording button. It then starts a timed intro coroutine with presenter
 * text and audio and a spotlit microphone hint, ending with the tutorial panel. Spoken answers
 * reach QuestionAnswered, which matches them to the four answer entries and hands the index to
 * CheckTutorial. _questionCounter tells which question is live: a correct answer advances or
 * finishes, while a wrong answer or timeout repeats the question after five seconds. SkipTutorial
 * instead sends a join request and, on the joined-room event, moves to the Trivia_Intro scene.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using Assets.Code.Games._Common;
using Assets.Code.Games.Trivia.Game_Modes;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;
using Assets.Code.Network;
using Assets.Code.UI;
using Code.Games.Trivia;
using Code.UI.Chats;
using DG.Tweening;
using JetBrains.Annotations;
using LitJson;
using SmartFoxClientAPI.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Code.Games.Trivia {
    public class Tutorial_Mode_Manager : Trivia_Manager, IGameMode {
        [SerializeField] private Trivia_Board _board;
        [SerializeField] private GameObject _tutorialPanel;
        [SerializeField] private GameObject[] _questionsPanel;
        [SerializeField] private Answer_Entry[] _answers = new Answer_Entry[4];
        [SerializeField] private Animator _questionAnswer;
        [SerializeField] private Button _exitButton;
        [SerializeField] private Mic_Side_Helper _microphoneHelper;
        [SerializeField] private AudioClip _wereClose;
        [SerializeField] private AudioClip _welcome;
        [SerializeField] private AudioClip _pressHold;
        [SerializeField] private AudioClip _ready;
        [SerializeField] private AudioClip _success;
        [SerializeField] private AudioClip _questionOne;
        [SerializeField] private AudioClip _questionTwo;
        [SerializeField] private Animator _buttonsAnimator;
        [SerializeField] private EventTrigger _eventTrigger;
        [SerializeField] private Image _blackOpacity;

        /// <summary>
        /// Correct indexes into _answers for each question: 0 is "yellow" in the first question's
        /// list and 2 is "five" in the second.
        /// </summary>
        private int firstIndexCorrectAnswer = 0;
        private int secondIndexCorrectAnswer = 2;

        /// <summary>
        /// 0 while the first question is live, 1 once NextQuestion has moved on. It stays at 1 on
        /// repeats because NextQuestion only increments from 0.
        /// </summary>
        private int _questionCounter;

        private bool _tutorialMode;
        /// <summary>
        /// Set on the first SkipTutorial call so repeated exit clicks send one join request and
        /// subscribe only once.
        /// </summary>
        private bool _skip;
        private const string FIRST_QUESTION = "What is the color of a banana?";
        private const string MIC_PRESS = "Press and hold the microphone button, then say the correct answer";
        private const string READY = "Are you ready for the first question?";

        private const string CHATTY_INTRO =
            "Hey, I am chatty patty! I will teach you how to play Taxi Millionaire New York!";

        private const string SECOND_QUESTION = "What number comes after four?";
        private const string FINISH = "You did it! You are now ready to play with your friends!";

        private const string THREE_STARS_FEEDBACK = "Excellent!";
        private const string TWO_STARS_FEEDBACK = "You were close! The correct answer; is";
        private const string ONE_STARS_FEEDBACK = "Nice try, but the correct answer; is";

        private const string CHATTY_INTRO_HEBREW = "היי, אני צ'אטי פאטי!\nבואו נתאמן קצת לפני שנשחק עם חברים!";
        
        private const string MIC_PRESS_HEBREW = "לחצו על כפתור המיקרופון, החזיקו אותו ואמרו בקול את התשובה הנכונה. ";
        
        private const string READY_HEBREW = "מוכנים לשאלה הראשונה?";

        private const string CHATTY_INTRO_ENGLISH = "Hi, I'm Chatty Patty\nLet's practice before you're playing with friends";
        
        private const string MIC_PRESS_ENGLISH = "Press and hold the microphone button, then say the correct answer";
        
        private const string READY_ENGLISH = "Ready for the first question?";

        public bool TutorialMode {
            get { return _tutorialMode; }
        }

        private void Awake() {
            // When the tutorial isn't flagged to start as this object wakes, the _questionAnswer
            // Animator component is removed up front.
            if (!General.START_TUTORIAL) {
                Destroy(_questionAnswer);
            }
        }

        public override void SetupMode() {
            _tutorialMode = true;
            foreach (Answer_Entry entry in _answers) {
                entry.SetAnswerType(hebrew: false);
            }
            // Clearing the listeners first leaves SkipTutorial as the exit button's only handler.
            _exitButton.onClick.RemoveAllListeners();
            _exitButton.onClick.AddListener(SkipTutorial);
            Object_Mapper.FindObjectOfType<Trivia_Intro_Logic>().SwitchToGame();
            // The key includes the user name, so the mark is kept per account on the device.
            PlayerPrefs.SetString("tutorial" + Globals.Player.Myself.UserName, "tutorial");
            General.START_TUTORIAL = false;
            ShowAnswers(show: false);
            _board.SetMyAvatarForTutorial();
            StartCoroutine(StartIntroSequence());
            _layout.padding.left = 131;

            if (Object_Mapper.FindObjectOfType<Chats_List_Panel>() != null) {
                Object_Mapper.FindObjectOfType<Chats_List_Panel>().Disable();
            }

            if (Object_Mapper.FindObjectOfType<Chat_InputField>() != null) {
                Object_Mapper.FindObjectOfType<Chat_InputField>().Disable();
            }

            if (Object_Mapper.FindObjectOfType<Recording_Button>() != null) {
                Object_Mapper.FindObjectOfType<Recording_Button>().DisableButton();
                // Removing the EventTrigger strips the recording button's pointer handlers as well
                // as disabling it.
                Destroy(Object_Mapper.FindObjectOfType<Recording_Button>().GetComponent<EventTrigger>());
            }
        }

        /// <summary>
        /// Waits 2 s, shows the intro for 6 s, plays the press-and-hold clip and waits its length,
        /// spotlights the microphone for 5.5 s, then waits 2 s before the panel. With a 4 s clip
        /// that is about 2 + 6 + 4 + 5.5 + 2 = 19.5 s plus one frame.
        /// </summary>
        private IEnumerator StartIntroSequence() {
            yield return new WaitForSeconds(2f);
            
            _board.PlayPatty(_welcome);
            _board.ShowTutorialText(Util.IsGameHebrewLanguage() ? CHATTY_INTRO_HEBREW : CHATTY_INTRO_ENGLISH);
            // The left padding is set to 131 again after every ShowTutorialText call in this
            // class.
            _layout.padding.left = 131;
            yield return new WaitForSeconds(6f);
            
            _board.ShowTutorialText(Util.IsGameHebrewLanguage() ? MIC_PRESS_HEBREW : MIC_PRESS);
            _layout.padding.left = 131;
            _board.PlayPatty(_pressHold);
            
            yield return new WaitForSeconds(_pressHold.length);
            
            // The added Canvas lets the microphone helper draw above the 0.75-alpha black overlay.
            // overrideSorting is switched on only after WaitForEndOfFrame, and destroying the
            // Canvas 5.5 s later returns the helper to its normal draw order.
            Canvas canvas = _microphoneHelper.gameObject.AddComponent<Canvas>();
            canvas.sortingOrder = 500;
            
            _blackOpacity.gameObject.SetActive(true);
            _blackOpacity.DOFade(endValue: 0.75f, duration: 0.5f);
            
            ShowAnswers(show: true);
            _questionAnswer.enabled = true;
            _questionAnswer.SetTrigger("show");
            
            yield return new WaitForEndOfFrame();
            canvas.overrideSorting = true;
            
            yield return new WaitForSeconds(5.5f);
            
            Destroy(canvas);
            
            // The overlay fades out over 0.5 s and its Image component is then destroyed, so the
            // dim-and-spotlight step can't run again on this object.
            DOTween.Sequence().Append(_blackOpacity.DOFade(endValue: 0, duration: 0.5f)
                .OnComplete(() => {
                    Destroy(_blackOpacity);
                }));
            
            _board.ShowTutorialText(Util.IsGameHebrewLanguage() ? READY_HEBREW : READY_ENGLISH);
            _layout.padding.left = 131;
            _board.PlayPatty(_ready);
            // _questionAnswer is destroyed after its single show, as Awake does outside the
            // tutorial.
            Destroy(_questionAnswer);
            ShowAnswers(false);
            
            yield return new WaitForSeconds(2);
            
            _tutorialPanel.SetActive(true);
            _buttonsAnimator.SetTrigger("show");
        }

        private void ShowAnswers(bool show) {
            foreach (GameObject g in _questionsPanel) {
                g.SetActive(show);
            }
        }

        /// <summary>
        /// Join parameters name the trivia extension, and nameExtended is the user name for guests
        /// or the database id otherwise.
        /// </summary>
        public void SkipTutorial() {
            if (_skip) {
                return;
            }
            
            _skip = true;

            _tutorialPanel.SetActive(false);

            Hashtable raScParams = new Hashtable();
            raScParams["name"] = "apptrivia";
            raScParams["type"] = "york";
            raScParams["nameExtended"] = Globals.Player.Myself._guest
                ? Globals.Player.Myself.UserName
                : Globals.Player.Myself._databaseId.ToString();
            Comm.Get.SendExtension("multi_join", raScParams, "ExtManager", "json");
            // OnReadyForMulti unsubscribes on the first joined-room event, so one skip leads to
            // one ProceedToRoom.
            Comm.Get.OnJoinedRoomEvent += OnReadyForMulti;
        }

        private void OnReadyForMulti([NotNull] Room roomJoined) {
            Comm.Get.OnJoinedRoomEvent -= OnReadyForMulti;
            Executor.QueueExecution(ProceedToRoom);
        }

        /// <summary>
        /// The buttons hide now and the question appears after 0.4 s. ShowQuestion then waits
        /// another 0.4 s in RemovePanel, so the tutorial panel closes about 0.8 s after this call.
        /// </summary>
        public void ProceedToQuestion() {
            _buttonsAnimator.SetTrigger("hide");
            StartCoroutine(ShowQuestion(0.4f));
        }

        private IEnumerator ShowQuestion(float delayTime) {
            yield return new WaitForSeconds(delayTime);

            _microphoneHelper.ShowMicrophone();
            _recordingButton.TurnStarted();
            _board.PlayPatty(_questionOne);
            foreach (GameObject g in _questionsPanel) {
                g.SetActive(true);
            }

            // Order matters: firstIndexCorrectAnswer is 0, which is "yellow".
            string[] arr = new[] {"yellow", "blue", "green", "grey"};
            _board.TutorialRoundStarted(FIRST_QUESTION, arr, _questionOne.length);
            StartCoroutine(RemovePanel());
            _layout.padding.left = 131;
        }

        /// <summary>
        /// index is 1-based here: index 1 sends the text of _answers[0], passed with -1 as the
        /// second argument.
        /// </summary>
        public override void SendAnswer(int index) {
            Object_Mapper.FindObjectOfType<Game_Logic_Trivia>()
                .SendAnswer(_answers[index - 1].GetAnswer(), -1);
        }

        private IEnumerator RemovePanel() {
            yield return new WaitForSeconds(0.4f);

            _tutorialPanel.SetActive(false);
        }

        /// <summary>
        /// Does nothing outside tutorial mode or when _questionCounter is past 1. A correct first
        /// answer leads to the second question, and a correct second answer finishes. A wrong
        /// answer plays _wereClose and repeats the current question.
        /// </summary>
        public void CheckTutorial(int answerNumber) {
            if (_tutorialMode) {
                if (_questionCounter == 0) {
                    if (answerNumber == firstIndexCorrectAnswer) {
                        _board.TutorialCorrect(answerNumber);
                        StartCoroutine(MoveToNextQuestion());
                    }
                    else {
                        _board.PlayPatty(_wereClose);
                        _board.TutorialIncorrect();
                        StartCoroutine(AskQuestionAgain());
                    }
                }
                else if (_questionCounter == 1) {
                    if (answerNumber == secondIndexCorrectAnswer) {
                        _board.TutorialCorrect(answerNumber);
                        StartCoroutine(Finished());
                    }
                    else {
                        _board.PlayPatty(_wereClose);
                        _board.TutorialIncorrect();
                        StartCoroutine(AskQuestionAgain());
                    }
                }
            }
        }

        private IEnumerator MoveToNextQuestion() {
            yield return new WaitForSeconds(3);

            _recordingButton.TurnStarted();
            NextQuestion();
        }

        private IEnumerator Finished() {
            yield return new WaitForSeconds(3);

            _board.PlayPatty(_success);
            // Waits the success clip's length plus 0.3 s before ending; a 2.5 s clip gives 2.8 s.
            StartCoroutine(DelayFinish(_success.length + 0.3f));
        }

        private IEnumerator DelayFinish(float successLength) {
            yield return new WaitForSeconds(successLength);

            Comm.Get.SendExtension("multi_endTutorial");
            _board.TutorialEnd();
        }

        /// <summary>
        /// Runs after 5 s. At counter 0 it goes through ProceedToQuestion, which adds another 0.4 s
        /// and re-hides the buttons. At counter 1 the second question is shown again at once.
        /// </summary>
        private IEnumerator AskQuestionAgain() {
            yield return new WaitForSeconds(5);

            if (_questionCounter == 0) {
                ProceedToQuestion();
            }
            else {
                NextQuestion();
            }
        }

        /// <summary>
        /// Uses the same 5 s repeat path as a wrong answer, but plays the _timesUp clip and doesn't
        /// mark an answer.
        /// </summary>
        public void TimesUp() {
            _board.PlayPatty(_timesUp);
            StartCoroutine(RepeatQuestion());
        }

        private IEnumerator RepeatQuestion() {
            yield return new WaitForSeconds(5);

            if (_questionCounter == 0) {
                ProceedToQuestion();
            }
            else {
                NextQuestion();
            }
        }

        /// <summary>
        /// Increments only from 0, so repeating the second question leaves _questionCounter at 1.
        /// </summary>
        private void NextQuestion() {
            if (_questionCounter == 0) {
                _questionCounter++;
            }

            _recordingButton.TurnStarted();
            _board.PlayPatty(_questionTwo);
            foreach (GameObject g in _questionsPanel) {
                g.SetActive(true);
            }

            // Index 2, "five", is secondIndexCorrectAnswer.
            string[] arr = new[] {"eleven", "eight", "five", "three"};
            _board.TutorialRoundStarted(SECOND_QUESTION, arr, _questionTwo.length);
            _layout.padding.left = 131;
        }

        /// <summary>
        /// Stops the pending server-request timeout and lifts the room suspension. It then loads
        /// Trivia_Intro after a further 1 s.
        /// </summary>
        private void ProceedToRoom() {
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
            Object_Mapper.FindObjectOfType<Room_Manager>().SetSuspension(suspended: false);
            StartCoroutine(GoToRoom(room: "Trivia_Intro"));
        }

        public override Game_Type GetGameType() {
            return Game_Type.NewYork;
        }

        private IEnumerator GoToRoom(string room) {
            yield return new WaitForSeconds(1);
            Object_Mapper.FindObjectOfType<Scene_Traversal>().GoTo(room, true, true, true);
        }

        /// <summary>
        /// The round, roadblock and player-list hooks do nothing and EndRound returns null. The
        /// tutorial's questions run through SetTutorialQuestion and CheckTutorial instead.
        /// </summary>
        public void BeginRound(JsonData jsonData) {
        }

        public override void SetPicturesRoadblock(Roadblock_Data data) {
        }

        public override void ShowPicturesRoadblock() {
        }

        public override void PicturesRoadblockCorrect() {
        }

        public override void PicturesRoadblockIncorrect(float delay, string spokenAnswer) {
        }

        public override void PicturesSetRelevantAnswer(string relaventAnswer) {
        }

        public override Round_Result EndRound(JsonData jsonData) {
            return null;
        }

        public void SetPlayers(Hashtable playersList) {
        }

        public override void QuestionAnswered(Speech_Answer answer) {
            string answerString = answer.Answer;

            // A numeric result is passed through ConvertWholeNumber before matching, so it can be
            // compared with the spelled-out answer texts.
            if (int.TryParse(answerString, out int number)) {
                answerString = Util.Text.ConvertWholeNumber(number.ToString());
            }

            for (int i = 0; i < _answers.Length; i++) {
                // Matching is case-insensitive and uses only the text before the first comma. For
                // example, "Yellow, yes" matches entry 0, and the first matching entry wins.
                if (_answers[i].GetAnswer().ToLower().Equals(answerString.Split(',')[0].ToLower())) {
                    _recordingButton.TurnEnded();
                    HighlightAnswer(answer: i, stars: 3);
                    CheckTutorial(i);
                    return;
                }
            }

            // With no match, the question stays open: an error prompt is shown with 2 as its
            // second argument, the button is set to its error state, and CheckTutorial isn't
            // called.
            UI_Manager.Instance.GetPrompt<Speech_Error_Notification>(p => { p.SetupMessage(Util.IsGameHebrewLanguage() ? "מה שאמרת אינו חלק מהתשובות. נסו שוב" : "the answer is not part of the options", 2); });
            _recordingButton.ErrorButton();
        }

        /// <summary>
        /// stars is ignored; every match gets the same selected state.
        /// </summary>
        public override void HighlightAnswer(int answer, int stars) {
            _answers[answer].SetSelected();
        }

        public override void SetCorrectAnswer(int answer, bool right) {
            if (right) {
                _answers[answer].SetCorrect();
            }
            else {
                _answers[answer].SetRightAnswerAfterWrong();
            }
        }

        /// <summary>
        /// If answers is null, only the question text changes. The second loop reads answers[i] for
        /// every entry, so answers must hold at least as many items as _answers; both tutorial
        /// calls pass exactly four.
        /// </summary>
        public override void SetTutorialQuestion(string question, string[] answers, float delayTime) {
            question = Util.Text.ReplaceIllegalChars(question);
            SetQuestion(question);
            if (answers == null) {
                return;
            }

            for (int i = 0; i < answers.Length; i++) {
                _answers[i].SetRegular();
            }

            for (int i = 0; i < _answers.Length; i++) {
                _answers[i].SetAnswer(answers[i]);
            }

            // The speech recogniser receives the current answer words as context phrases.
            Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().SetContextPhrases(answers);
        }

        /// <summary>
        /// Returns the four entry texts in index order, the same order CheckTutorial's indexes
        /// refer to.
        /// </summary>
        public override List<string> GetAnswers() {
            List<string> list = new List<string>();
            list.Add(_answers[0].GetAnswer());
            list.Add(_answers[1].GetAnswer());
            list.Add(_answers[2].GetAnswer());
            list.Add(_answers[3].GetAnswer());
            return list;
        }

        public Recording_Button GetMicrophone() {
            return _recordingButton;
        }
    }
}
