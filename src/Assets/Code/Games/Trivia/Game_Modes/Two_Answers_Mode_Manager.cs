/*
 * Runs a trivia round with two answer options on a four-slot layout, hiding the third and fourth
 * slots in SetupMode. BeginRound reads the question, id, hashed correct position, audio map, level
 * and answers a1 and a2 from the round JSON. It then fills the slots and starts the question voice
 * and the speech-recognition context. Chosen answers go to Game_Logic_Trivia, and EndRound turns
 * the server's per-user results into statuses, plays feedback for the local player and schedules
 * ReadAnswer to voice and mark the correct answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Auxiliary;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Games._Common;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;

namespace Assets.Code.Games.Trivia.Game_Modes
{
    public class Two_Answers_Mode_Manager : Trivia_Manager, UI_Behaviour
    {

        [SerializeField]
        private Answer_Entry[] _answers = new Answer_Entry[4];

        [SerializeField]
        private Question_Answer_Highlighter _answerOne;

        [SerializeField]
        private Question_Answer_Highlighter _answerTwo;

        /// <summary>
        /// JSON key of the correct answer's text; its value is kept in _correctAnswer.
        /// </summary>
        private const string correctAnswerKey = "cat";
        private const int answerCount = 2;
        private string _correctAnswer;
        /// <summary>
        /// Holds a 1-based position after BeginRound and is turned zero-based in place by
        /// ReadAnswer.
        /// </summary>
        private int _correctAnswerIndex;



        public override void SetupMode()
        {
            foreach (Answer_Entry answer in _answers)
            {
                answer.SetAnswerType(false);
            }
            // Slots are zero-based here, so entries 3 and 4 are hidden and only the first two are
            // used.
            _answers[2].HideAnswerPanel();
            _answers[3].HideAnswerPanel();
            ShowSpeakers();
        }

        /// <summary>
        /// Both loops run for the length of answers, so a two-answer array fills only the first
        /// two entries.
        /// </summary>
        public override void SetTutorialQuestion(string question, string[] answers, float delayTime)
        {
            question = Util.Text.ReplaceIllegalChars(question);
            SetQuestion(question);
            if (answers == null) return;
            // More than four answers would run past the _answers array and throw.
            for (int answer = 0; answer < answers.Length; answer++)
            {
                _answers[answer].SetRegular();
            }

            for (int answer = 0; answer < answers.Length; answer++)
            {
                _answers[answer].SetAnswer(answers[answer]);
            }
        }


        public override void BeginRound(JsonData jsonData)
        {
            base.BeginRound(jsonData);
            _questionSpeaker.Show();

            string question = (string)jsonData[questionKey];
            _questionId = (int)jsonData[IdKey];
            // A null value leaves correctAnswer null rather than failing the cast.
            string correctAnswer = jsonData[correctAnswerKey] != null ? (string)jsonData[correctAnswerKey] : null;
            // When the hashed index is null, the field keeps its earlier value, including any
            // decrement made by ReadAnswer.
            if (jsonData[correctAnswerIndexKey] != null)
            {
                _correctAnswerIndex = GetCorrectIndex((string)jsonData[correctAnswerIndexKey]);
            }

            GetMappedAnswers((string)jsonData[MapKey]);
            _level = (int)jsonData[LevelKey];

            string[] answers = new string[answerCount];
            for (int answerIndex = 0; answerIndex < answerCount; answerIndex++)
            {
                // Stops at the first null answer, leaving that slot and any later one null in the
                // array.
                if (jsonData[answerKey + (answerIndex + 1)] == null)
                {
                    break;
                }
                answers[answerIndex] = (string)jsonData[answerKey + (answerIndex + 1)];
            }

            AnimateQuestion(true);
            AnimateRecordingButtonIn();
            _correctAnswer = correctAnswer;
            SetQuestion(question);

            if (answers.Length == 0)
                return;

            for (int answerIndex = 0; answerIndex < answers.Length; answerIndex++)
            {
                // Null or empty answers leave their slot's previous text in place.
                if (string.IsNullOrEmpty(answers[answerIndex]))
                    continue;
                _answers[answerIndex].SetAnswer(Util.Text.ReplaceIllegalChars(answers[answerIndex]));
            }

            {
                // Resets all four entries to the regular look, including hidden ones, after the
                // texts are set.
                foreach (Answer_Entry entry in _answers)
                {
                    entry.SetRegular();
                }
            }

            PlayQuestion();
            // The answers array, which may hold nulls, becomes the recognizer's context phrases.
            Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().SetContextPhrases(answers);
        }



        public override void SetPicturesRoadblock(Roadblock_Data data)
        {
        }

        public override void ShowPicturesRoadblock()
        {
        }

        public override void PicturesRoadblockCorrect()
        {
        }

        public override void PicturesRoadblockIncorrect(float delay, string spokenAnswer)
        {
        }

        public override void PicturesSetRelevantAnswer(string relaventAnswer)
        {
        }

        public override void QuestionAnswered(Speech_Answer answer)
        {
            Object_Mapper.FindObjectOfType<Game_Logic_Trivia>().SendAnswer(answer.GetAnswers(), answer.Time);
        }

        public override void SendAnswer(int index)
        {
            // index is 1-based, and -1 goes in place of a timing value on this path.
            Object_Mapper.FindObjectOfType<Game_Logic_Trivia>().SendAnswer(_answers[index - 1].GetAnswer(), -1);
        }

        public override List<string> GetAnswers()
        {
            List<string> answers = new List<string>
            {
                _answers[0].GetAnswer(),
                _answers[1].GetAnswer()
            };
            return answers;
        }

        public override Game_Type GetGameType()
        {
            return Game_Type.NewYork;
        }

        /// <summary>
        /// Indexes are 1-based, so [2] hides the second slot.
        /// </summary>
        public override void Halve(int[] indexes)
        {
            foreach (int index in indexes)
            {
                _answers[index - 1].SetInvisible();
            }
        }

        public override void HighlightAnswer(int answer, int stars)
        {
            base.HighlightAnswer(answer, stars);
            AnimateRecordingButtonOut();
            // Stored zero-based for EndRound, so answer 2 becomes 1.
            _highlightedAnswer = answer - 1;
            _answers[answer - 1].SetSelected();
        }

        /// <summary>
        /// Takes a zero-based index, unlike HighlightAnswer and Halve.
        /// </summary>
        public override void SetCorrectAnswer(int answer, bool right)
        {
            if (right)
            {
                _answers[answer].SetCorrect();
            }
            else
            {
                _answers[answer].SetRightAnswerAfterWrong();
            }
        }

        public override Round_Result EndRound(JsonData jsonData)
        {
			base.EndRound(jsonData);

			_questionSpeaker.Hide();
            _recordingButton.TurnEnded();
            AnimateRecordingButtonOut();
            ArrayList answers = new ArrayList();

            // Each entry of the answers array must carry integer status, userId and stars fields.
            for (int answerIndex = 0; answerIndex < jsonData["answers"].Count; answerIndex++)
            {
                answers.Add(new Answer((int)jsonData["answers"][answerIndex]["status"],
                    (int)jsonData["answers"][answerIndex]["userId"],
                    (int)jsonData["answers"][answerIndex]["stars"]));
            }

            int right = 0;
            Dictionary<Player_Behaviour, Round_Status_Personal> usersStatuses = new Dictionary<Player_Behaviour, Round_Status_Personal>();
            int numberOfStarHarvested = 0;

            foreach (Answer answer in answers)
            {
                // Every userId must be in the players table; a missing one yields null, and the
                // Username access throws.
                Player_Behaviour answeringPlayer = (Player_Behaviour)_playersHashtable[answer.UserId];

                if (Util.Text.IsThisMe(answeringPlayer.Username))
                {
                    // Stars stay 0 unless the local player appears in the results.
                    numberOfStarHarvested = answer.Stars;
                    Round_Status_Personal resultStatus = UserStatus(answer.Status);

                    switch (resultStatus)
                    {
                        case Round_Status_Personal.Right:
                            Sound_Manager.Instance.PlaySound(_answeredQuestionRightSound);
                            SetCorrectAnswer(_highlightedAnswer, true);
                            // A three-star answer plays only the perfect line, so ReadAnswer is
                            // not scheduled and the correct answer is not voiced or revealed
                            // again.
                            if (answer.Stars == 3)
                            {
                                _patty.PlayVoice(_perfectAnswer, "perfect");
                            }
                            else
                            {
                                Sound_Manager.Instance.PlaySound(_veryClose);
                                _patty.VeryGood();
                                // ReadAnswer waits for the length of the feedback clip before
                                // voicing the correct answer.
                                StartCoroutine(ReadAnswer(true, _veryClose.length));
                            }

                            break;
                        case Round_Status_Personal.Idle:
                            _patty.Talk();
                            Sound_Manager.Instance.PlaySound(_timesUp);
                            StartCoroutine(ReadAnswer(false, _timesUp.length));
                            break;
                        case Round_Status_Personal.Wrong:
                            Sound_Manager.Instance.PlaySound(_answeredWrongSound);
                            _patty.Nice();
                            Sound_Manager.Instance.PlaySound(_goodTry);
                            StartCoroutine(ReadAnswer(false, _goodTry.length));
                            // Marks the local player's chosen slot as wrong; ReadAnswer then
                            // reveals the correct one.
                            _answers[_highlightedAnswer].SetIncorrect();
                            break;
                    }
                }

                // The right count uses status 1 alone, not the UserStatus mapping.
                if (answer.Status == 1)
                {
                    right++;
                }

                // Dictionary.Add throws if the same player appears twice in the results.
                usersStatuses.Add(answeringPlayer, UserStatus(answer.Status));
            }

            // For example, 3 results with 1 right give Partial. With no results both counts are 0,
            // and the round counts as Right.
            Round_Status_All status = RoundStatus(right, answers.Count);

            return new Round_Result(usersStatuses, status, numberOfStarHarvested);
        }

        public void ShowSpeakers()
        {
            _answers[0].ShowSpeaker();
            _answers[1].ShowSpeaker();
        }

        /// <summary>
        /// Runs after EndRound has cleared the round flag, so PlayAudio does not drop the voiced
        /// answer. With _correctAnswerIndex 2, it calls PlayRightAnswer for position 2, then turns
        /// the index into 1 and marks _answers[1].
        /// </summary>
        private IEnumerator ReadAnswer(bool right, float delay)
        {
            yield return new WaitForSeconds(delay);
            PlayRightAnswer(_correctAnswerIndex);
            if (_correctAnswerIndex != 0)
            {
                _correctAnswerIndex -= 1;
            }
            SetCorrectAnswer(_correctAnswerIndex, right);
        }

        private Round_Status_Personal UserStatus(int status)
        {
            if (status == 1)
            {
                return Round_Status_Personal.Right;
            }
            if (status == 0)
            {
                return Round_Status_Personal.Idle;
            }
            if (status == -1)
            {
                return Round_Status_Personal.Wrong;
            }
            // Any status other than 1, 0 or -1 is also treated as Right.
            return Round_Status_Personal.Right;
        }

        private Round_Status_All RoundStatus(int rightAnswers, int participants)
        {
            if (rightAnswers == participants)
            {
                return Round_Status_All.Right;
            }
            if (rightAnswers == 0)
            {
                return Round_Status_All.Wrong;
            }
            if (rightAnswers != 0 && rightAnswers != participants)
            {
                return Round_Status_All.Partial;
            }
            return Round_Status_All.Right;
        }

        /// <summary>
        /// These toggle the whole GameObject and hide the base Show and Hide, which toggle only
        /// _gamePanel. Calls made through a Trivia_Manager reference, such as the one in
        /// BeginRound, still reach the base versions.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
