/*
 * Runs the picture trivia mode. Each round it reads a question, its answers and a picture id from
 * JSON, shows the picture, and sends the player's spoken answer to the trivia game logic. At round
 * end it turns each player's status code into a personal result. For the local player it plays
 * feedback sounds and, once the clip ends, reveals the right answer in a coroutine. A separate
 * roadblock path shows a stored picture: the owner can answer, and other players see fixed text.
 * The fields _correctAnswerIndex, _correctAnswer and _answerType carry state from HighlightAnswer
 * and EndRound into that later reveal.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Games._Common;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using Util = Assets.Code.Auxiliary.Util;

namespace Assets.Code.Games.Trivia.Game_Modes
{
    public class Picture_Mode_Manager : Trivia_Manager
    {
        [SerializeField] Animator _animator;
        [SerializeField] TextMeshProUGUI _answer;
        [SerializeField] GameObject _answersPanel;
        [SerializeField] GameObject _picturesPanel;
        [SerializeField] Image _picture;
        [SerializeField] Sprite _pictureDefault;
        [SerializeField] Image _pictureContainer;
        [SerializeField] Image _answerBG;
        [SerializeField] Sprite _correctSprite;
        [SerializeField] Sprite _incorrectSprite;
        [SerializeField] Sprite _selectedSprite;
        [SerializeField] Sprite _correctAfterWrongSprite;
        [SerializeField] Sprite _questionSprite;
        [SerializeField] private TMP_FontAsset _passengerFont;
        [SerializeField] private TMP_FontAsset _ownerFont;
        private AsyncOperationHandle<Sprite> _handle;
        /// <summary>
        /// Roadblock data stored by SetPicturesRoadblock; the roadblock reveal methods read its
        /// Answer.
        /// </summary>
        private Roadblock_Data _data;
        /// <summary>
        /// True when PicturesSetRelevantAnswer has already put text on screen, so
        /// PicturesRoadblockCorrect keeps that text; it is cleared once used.
        /// </summary>
        private bool _relevantAnswerSet = false;
        /// <summary>
        /// Chosen in EndRound from the local player's result and read by SetCorrectAnswer after the
        /// reveal delay.
        /// </summary>
        private Answer_Type _answerType;
        /// <summary>
        /// Caps the answer keys read from JSON at a1 to a4.
        /// </summary>
        private int _maxAnswers = 4;
        private List<string> _answers;
        private const string PICTURE_ID_KEY = "i";
        /// <summary>
        /// One-based position of the correct answer in _answers, where 0 means none is known; code
        /// subtracts 1 before indexing.
        /// </summary>
        private int _correctAnswerIndex = 0;
        private string _correctAnswer;
        /// <summary>
        /// Set by ShowPicturesRoadblock so the next BeginRound restores the owner font and size.
        /// </summary>
        private bool _roadblock = false;
        /// <summary>
        /// Written by DelayPictureLoad and read by ShowPicturesRoadblock to fetch the roadblock
        /// picture.
        /// </summary>
        [SerializeField] private int _roadblockPictureId;

        private enum Answer_Type
        {
            Correct = 0,
            Incorrect = 1,
            Partial = 2,
        }

        public void QuestionStarted()
        {
            _answer.text = string.Empty;
        }

        /// <summary>
        /// Reads the picture id stored by DelayPictureLoad, so it relies on SetPicturesRoadblock
        /// having run and its one-second wait having finished.
        /// </summary>
        public override void ShowPicturesRoadblock()
        {
            _roadblock = true;
            InitQuestion();        
            _picture.sprite = Object_Mapper.FindObjectOfType<Asset_Player>().GetLastPicture(_roadblockPictureId);

            AnimateQuestion(true);
            PlayQuestion();
            bool owner = Object_Mapper.FindObjectOfType<Trivia_Board>().Me.Player.Owner;
            ChangeAnswer();
            if (!owner)
            {
                _answer.text = "...גהנה תבושתל םיניתממ";
                // Keeps the text's RGB and sets its alpha to 0.8.
                _answer.color = new Color(_answer.color.r, _answer.color.g, _answer.color.b, 0.8f);
                _answerBG.color = new Color(0f, 0f, 0f, 0.8f);
                _answerBG.gameObject.SetActive(true);
            }
            else
            {
                AnimateRecordingButtonIn();
            }
        }
        /// <summary>
        /// The owner gets 40pt text in the owner font and other players get 30pt text in the
        /// passenger font; ResetUIForNewRound later undoes this.
        /// </summary>
        private void ChangeAnswer() {
            bool owner = Object_Mapper.FindObjectOfType<Trivia_Board>().Me.Player.Owner;
            _answer.fontSize = owner ? 40 : 30;
            _answer.font = owner ? _ownerFont : _passengerFont;

        }


        public override void SetupMode()
        {
            _answers = new List<string>();
            _answersPanel.SetActive(false);
            _picturesPanel.SetActive(true);
        }

        private void ResetPicture()
        {
            if (_picture.sprite != null)
            {
                _picture.sprite = null;
            }      
            _picture.sprite = _pictureDefault;
        }

        public override Game_Type GetGameType()
        {
            return Game_Type.NewYork;
        }

        /// <summary>
        /// Order matters: ProcessQuestionData sets _questionId before LoadQuestionPicture uses it,
        /// and ProcessAnswers fills _answers before the speech context phrases are set.
        /// </summary>
        public override void BeginRound(JsonData jsonData)
        {
            base.BeginRound(jsonData);

            ResetUIForNewRound();

            _questionSpeaker.Show();
            _pictureContainer.sprite = _questionSprite;

            _answerBG.gameObject.SetActive(false);
            _answer.text = string.Empty;

            ResetPicture();
            // Expects SetupMode to have created the list.
            _answers.Clear();

            string question = ProcessQuestionData(jsonData);
            LoadQuestionPicture();
            ProcessCorrectAnswerIndex(jsonData);
            ProcessAnswers(jsonData);

            AnimateQuestion(true);
            AnimateRecordingButtonIn();

            SetQuestion(question);
            PlayQuestion();
            InitQuestion();
            SetSpeechRecognitionContextPhrases();
        }

        /// <summary>
        /// Undoes any font change made by ChangeAnswer during a roadblock by putting back the 40pt
        /// owner font.
        /// </summary>
        private void ResetUIForNewRound()
        {
            if (_roadblock)
            {
                _answer.fontSize = 40f;
                _answer.font = _ownerFont;
                _roadblock = false;
            }
        }

        private string ProcessQuestionData(JsonData jsonData)
        {
            string question = (string)jsonData["q"];
            _questionId = (int)jsonData["i"];
            _level = (int)jsonData["l"];
            // Passes the string stored under MapKey to GetMappedAnswers.
            GetMappedAnswers((string)jsonData[MapKey]);
            return question;
        }
        private void SetSpeechRecognitionContextPhrases()
        {
            // The round's answer texts become the speech recognizer's context phrases.
            Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().SetContextPhrases(_answers.ToArray());
        }

        private void LoadQuestionPicture()
        {
            // If a picture is ready it is shown at once; otherwise LoadPictureASAP is subscribed
            // and unsubscribes itself after its first call.
            if (Object_Mapper.FindObjectOfType<Asset_Player>().IsPictureExist())
            {
                _picture.sprite = Object_Mapper.FindObjectOfType<Asset_Player>().GetLastPicture(_questionId);
            }
            else
            {
                Object_Mapper.FindObjectOfType<Asset_Player>().OnNewPictureLoaded += LoadPictureASAP;
            }
        }

        private void ProcessAnswers(JsonData jsonData)
        {
            // Stops at the first null key: with a1 to a3 set and a4 null, three answers are added
            // and the loop breaks at i = 3.
            for (int i = 0; i < _maxAnswers; i++)
            {
                string answerKey = "a" + (i + 1).ToString();

                if (jsonData[answerKey] == null)
                    break;

                _answers.Add((string)jsonData[answerKey]);
            }

            // The first answer is the default correct answer until HighlightAnswer or
            // NoAnswerFound replaces it.
            _correctAnswer = _answers[0];
        }

        private void ProcessCorrectAnswerIndex(JsonData jsonData)
        {
            // When the value is null, the index from the previous round is kept.
            if (jsonData[correctAnswerIndexKey] != null)
            {
                _correctAnswerIndex = GetCorrectIndex((string)jsonData[correctAnswerIndexKey]);
            }
        }

        /// <summary>
        /// Ignores pictureId and always loads the picture for the current _questionId.
        /// </summary>
        private void LoadPictureASAP(int pictureId)
        {
            _picture.sprite = Object_Mapper.FindObjectOfType<Asset_Player>().GetLastPicture(_questionId);
            Object_Mapper.FindObjectOfType<Asset_Player>().OnNewPictureLoaded -= LoadPictureASAP;
        }

        public override void PicturesRoadblockIncorrect(float delay, string spokenAnswer)
        {
            // Shows the spoken answer with the incorrect sprite, then after the delay replaces it
            // with the roadblock answer.
            Idle();
            _answer.text = spokenAnswer;
            StartCoroutine(DelayAnswer(delay));
        }
        IEnumerator DelayAnswer(float delay) 
        {
            yield return new WaitForSeconds(delay);
            _answer.text = _data.Answer;
            InCorrect();

        }
        public override void PicturesRoadblockCorrect()
        {
            if (!_relevantAnswerSet)
                _answer.text = _data.Answer;
            else
                _relevantAnswerSet = false;

            Correct();
        }

        public override void PicturesSetRelevantAnswer(string relaventAnswer)
        {
            _answer.text = relaventAnswer;
            _relevantAnswerSet = true;
        }

        public override void SetPicturesRoadblock(Roadblock_Data data)
        {

            _pictureContainer.sprite = _questionSprite;
            _answerBG.gameObject.SetActive(false);
            _data = data;
            _correctAnswer = data.Answer;
            _answer.text = string.Empty;

            StartCoroutine(DelayPictureLoad(data));
        }

        /// <summary>
        /// After one second it resets the picture, asks Asset_Player to load the roadblock question
        /// and stores its id for ShowPicturesRoadblock.
        /// </summary>
        IEnumerator DelayPictureLoad(Roadblock_Data data) {
            yield return new WaitForSeconds(1);
            ResetPicture();

            Object_Mapper.FindObjectOfType<Asset_Player>().LoadRoadblockQuestion(data.Id);

            SetQuestion(data.Question);
            _roadblockPictureId = data.Id;
        }


        public override List<string> GetAnswers()
        {
            return _answers;
        }

        public void Correct()
        {
            _pictureContainer.sprite = _correctSprite;
            _answerBG.gameObject.SetActive(true);
        }

        public void Idle()
        {
            _pictureContainer.sprite = _incorrectSprite;
        }

        public void InCorrect()
        {
            Idle();
            _answerBG.gameObject.SetActive(true);
            _pictureContainer.sprite = _incorrectSprite;
        }

        /// <summary>
        /// SetRightAnswer sets the correct-after-wrong sprite, and the next line overwrites it, so
        /// the result is the right answer text with the correct sprite.
        /// </summary>
        public void Partial() 
        {
            SetRightAnswer();
            _pictureContainer.sprite = _correctSprite;
            _answerBG.gameObject.SetActive(true);
        }

        public void SetRightAnswer()
        {       
            _answer.text = _correctAnswer;
            _pictureContainer.sprite = _correctAfterWrongSprite;
            _answerBG.gameObject.SetActive(true);
        }

        public void Answered(string answer)
        {
            _answer.text = answer;
            _pictureContainer.sprite = _selectedSprite;
            _answerBG.gameObject.SetActive(true);
        }

        public override void NoAnswerFound()
        {
            // For example, an index of 2 with three answers picks _answers[1]; an index of 0
            // leaves _correctAnswer unchanged.
            if (_correctAnswerIndex > 0 && _answers.Count > _correctAnswerIndex - 1) {
                _correctAnswer = _answers[_correctAnswerIndex - 1];
            }
            AnimateRecordingButtonOut();
        }
        public void InitQuestion() {

        }
        /// <summary>
        /// The index is one-based; anything other than a 3-star result also preloads the right
        /// answer for _answersMap at that index.
        /// </summary>
        public override void HighlightAnswer(int index ,int stars)
        {
            base.HighlightAnswer(index, stars);

            AnimateRecordingButtonOut();

            _correctAnswerIndex = index;

            if (index > 0 && _answers.Count > index - 1)
            {
             
                _correctAnswer = Util.Text.ReplaceIllegalChars(_answers[index - 1]);
                // True when neither string contains the other. With a correct answer of "Paris", a
                // shown "Paris France" is kept and a shown "London" is replaced.
                if (IsAnswerSaidInCorrectWay(_correctAnswer, _answer.text)) {
                    _answer.text = _correctAnswer;
                }
            }

            if (stars != 3)
            {
                PreloadRightAnswer(_answersMap[_correctAnswerIndex]);
            }
        }
        private bool IsAnswerSaidInCorrectWay(string correctAnswer, string userAnswer) {
            return !userAnswer.Contains(correctAnswer) && !correctAnswer.Contains(userAnswer);
        }

        /// <summary>
        /// Both parameters are ignored; the display depends only on _answerType.
        /// </summary>
        public override void SetCorrectAnswer(int answer, bool right)
        {
            if (_answerType == Answer_Type.Correct)
                Correct();
            else if (_answerType == Answer_Type.Incorrect)
                SetRightAnswer();
            else if (_answerType == Answer_Type.Partial)
                Partial();
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Status codes are 1 right, 0 idle and -1 wrong. Only the local player's entry sets the
        /// sounds, stars and _answerType, but every entry is counted. Stars stay 0 if the local
        /// player has no entry.
        /// </summary>
        public override Round_Result EndRound(JsonData jsonData)
        {
            base.EndRound(jsonData);
            _questionSpeaker.Hide();
            _recordingButton.TurnEnded();

            AnimateRecordingButtonOut();

            ArrayList answers = new ArrayList();

            for (int i = 0; i < jsonData["answers"].Count; i++) { 
                answers.Add(new Answer((int)jsonData["answers"][i]["status"], (int)jsonData["answers"][i]["userId"], (int)jsonData["answers"][i]["stars"]));
            }

            int rightAnswers = 0;
            Dictionary<Player_Behaviour, Round_Status_Personal> playersAnswers = new Dictionary<Player_Behaviour, Round_Status_Personal>();
            int stars = 0;

            foreach (Answer answer in answers)
            {
                // _playersHashtable is keyed by user id.
                Player_Behaviour player = (Player_Behaviour)_playersHashtable[answer.UserId];
                if (Util.Text.IsThisMe(player.Username))
                {
                    stars = answer.Stars;

                    Round_Status_Personal status = UserStatus(answer.Status);
                    if (status == Round_Status_Personal.Right)
                    {

                        Mono_Singleton<Sound_Manager>.Instance.PlaySound(_answeredQuestionRightSound);

                        if (answer.Stars == 3)
                        {
                            _patty.PlayVoice(_perfectAnswer, "perfect");
                            _answerType = Answer_Type.Correct;
                            Correct();
                        }
                        else
                        {
                            _answerType = Answer_Type.Partial;

                            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_veryClose);
                            _patty.VeryGood();
                            // Waits for the length of the sound clip so the right answer is read
                            // after the clip finishes.
                            StartCoroutine(ReadAnswer(true, _veryClose.length));
                            _pictureContainer.sprite = _correctSprite;
                        }
                    }

                    else
                    {
                        _answerType = Answer_Type.Incorrect;
                        if (status == Round_Status_Personal.Idle)
                        {
                            _patty.Talk();
                            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_timesUp);
                            StartCoroutine(ReadAnswer(false, _timesUp.length));
                        }
                        else
                        {
                            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_answeredWrongSound);

                            _patty.Nice();
                            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_goodTry);
                            StartCoroutine(ReadAnswer(false, _goodTry.length));
                        }

                        Idle();
                    }
                }

                if (answer.Status == 1)
                {
                    rightAnswers++;
                }

                // Dictionary.Add throws if two answers map to the same player.
                playersAnswers.Add(player, UserStatus(answer.Status));
            }

            Round_Status_All roundStatus = RoundStatus(rightAnswers, answers.Count);
            return new Round_Result(playersAnswers, roundStatus, stars);
        }

        /// <summary>
        /// Plays the right answer using the one-based index, then makes it zero-based. For example,
        /// 2 plays answer 2 and becomes 1; 0 stays 0.
        /// </summary>
        IEnumerator ReadAnswer(bool right, float delay)
        {
            yield return new WaitForSeconds(delay);
            PlayRightAnswer(_correctAnswerIndex);

            if (_correctAnswerIndex != 0)
            {
                _correctAnswerIndex--;
            }

            SetCorrectAnswer(0, right);
        }

        /// <summary>
        /// Any code other than 1, 0 or -1 also counts as Right.
        /// </summary>
        private Round_Status_Personal UserStatus(int status)
        {
            if (status == 1)
                return Round_Status_Personal.Right;
            if (status == 0)
                return Round_Status_Personal.Idle;
            if (status == -1)
                return Round_Status_Personal.Wrong;

            return Round_Status_Personal.Right;
        }

        /// <summary>
        /// With 3 participants: 3 right gives Right, 0 gives Wrong and 1 gives Partial. With no
        /// participants, 0 equals 0 and the result is Right.
        /// </summary>
        private Round_Status_All RoundStatus(int rightAnswers, int participants)
        {
            if (rightAnswers == participants) {
                return Round_Status_All.Right;
            }
            if (rightAnswers == 0)
            {
                return Round_Status_All.Wrong;
            }
            if (rightAnswers != 0 && rightAnswers != participants) {
                return Round_Status_All.Partial;
            }
            return Round_Status_All.Right;
        }

        public override void QuestionAnswered(Speech_Answer answer)
        {
            // GetAnswers returns a comma-separated string; only its first part is shown, and the
            // full string is sent with the answer time.
            Answered(answer.GetAnswers().Split(',')[0]);
            Object_Mapper.FindObjectOfType<Game_Logic_Trivia>().SendAnswer(answer.GetAnswers(),answer.Time);
        }

        public void Halve(int index)
        {
        }
    }
}
