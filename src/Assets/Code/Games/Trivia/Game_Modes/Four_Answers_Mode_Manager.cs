/*
 * Runs the four-answer trivia mode. Each round's JSON fills the question and up to four answer
 * entries, the question is played, and the answers are passed to speech recognition as context
 * phrases. At round end the server's per-player statuses become local feedback and a Round_Result.
 * Answer numbers coming from outside are 1-based and are turned into 0-based indexes into
 * _answers. _highlightedAnswer holds the local player's 0-based choice between HighlightAnswer and
 * EndRound, and ReadAnswer reveals the correct entry after a voice line.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Games._Common;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


namespace Assets.Code.Games.Trivia.Game_Modes
{
	public class Four_Answers_Mode_Manager : Trivia_Manager
	{
		#region DataMembers

		[SerializeField] private Question_Answer_Highlighter _answerOne;
		[SerializeField] private Question_Answer_Highlighter _answerTwo;
		[SerializeField] private Question_Answer_Highlighter _answerThree;
		[SerializeField] private Question_Answer_Highlighter _answerFour;
		private const string questionKey = "q";
		private const string answerKey = "a";
		private const string correctAnswerKey = "cat";
		private const string correctAnswerIndexKey = "can";
		private const int answerCount = 4;

		private string _correctAnswer;
		private int _correctAnswerIndex;

		/// <summary>
		/// Indexes 0..3 match the 1-based answer numbers 1..4 used by SendAnswer, Halve and
		/// HighlightAnswer.
		/// </summary>
		[SerializeField] private Answer_Entry[] _answers = new Answer_Entry[4];
		#endregion

		public override void QuestionAnswered(Speech_Answer answer)
		{
			Object_Mapper.FindObjectOfType<Game_Logic_Trivia>().SendAnswer(answer.GetAnswers(), answer.Time);
		}

		public override void SetupMode()
		{
			foreach (Answer_Entry answer in _answers)
			{
				answer.SetAnswerType(false);
			}
			ShowSpeakers();
		}

		private void ShowSpeakers()
		{
			foreach (Answer_Entry answer in _answers)
			{
				answer.ShowSpeaker();
			}
		}

		public override void BeginRound(JsonData jsonData)
		{
			base.BeginRound(jsonData);
			_questionSpeaker.Show();
			string question = (string)jsonData[questionKey];
			_questionId = (int)jsonData["i"];
			// Both keys may be absent. A missing "cat" leaves the correct text null, and a missing
			// "can" keeps the previous round's index.
			string correctAnswer = (jsonData[correctAnswerKey] != null) ? (string)jsonData[correctAnswerKey] : null;
			if (jsonData[correctAnswerIndexKey] != null)
			{
				_correctAnswerIndex = GetCorrectIndex((string)jsonData[correctAnswerIndexKey]);
			}
			GetMappedAnswers((string)jsonData[MapKey]);

			_level = (int)jsonData["l"];
			string[] answers = new string[answerCount];
			// Reads a1..a4 and stops at the first missing key. The array keeps length 4 with nulls
			// after that point, so the Length check below always passes and nulls are skipped
			// entry by entry.
			for (int i = 0; i < answerCount; i++)
			{
				if (jsonData[answerKey + (i + 1)] == null)
					break;
				answers[i] = (string)jsonData[answerKey + (i + 1)];
			}
			AnimateQuestion(true);
			AnimateRecordingButtonIn();
			_correctAnswer = correctAnswer;
			SetQuestion(question);
			if (answers.Length != 0)
			{
				for (int i = 0; i < answers.Length; i++)
				{
					if (string.IsNullOrEmpty(answers[i]) == false)
						_answers[i].SetAnswer(Text.ReplaceIllegalChars(answers[i]));
				}
			}

			// Resets the look of every entry, including any left empty this round.
			foreach (Answer_Entry entry in _answers)
			{
				entry.SetRegular();
			}
			PlayQuestion();
			// The array may hold null slots when fewer than four answers were sent.
			Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().SetContextPhrases(answers);
		}

		public override void PicturesSetRelevantAnswer(string relaventAnswer)
		{
		}

		public override List<string> GetAnswers()
		{
			List<string> list = new List<string>();
			list.Add(_answers[0].GetAnswer());
			list.Add(_answers[1].GetAnswer());
			list.Add(_answers[2].GetAnswer());
			list.Add(_answers[3].GetAnswer());
			return list;
		}

		public override void SendAnswer(int index)
		{
			// index is 1-based; 1 sends the text of _answers[0].
			Object_Mapper.FindObjectOfType<Game_Logic_Trivia>().SendAnswer(_answers[index - 1].GetAnswer());
		}

		public override Game_Type GetGameType()
		{
			return Game_Type.NewYork;
		}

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
			_highlightedAnswer = answer - 1;
			_answers[answer - 1].SetSelected();
		}

		/// <summary>
		/// Takes a 0-based index, unlike HighlightAnswer and Halve.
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
			AnimateRecordingButtonOut();
			_recordingButton.TurnEnded();

			ArrayList answers = new ArrayList();

			for (int i = 0; i < jsonData["answers"].Count; i++)
			{
				answers.Add(new Answer((int)jsonData["answers"][i]["status"],
					(int)jsonData["answers"][i]["userId"],
					(int)jsonData["answers"][i]["stars"]));
			}

			int rightAnswers = 0;

			Dictionary<Player_Behaviour, Round_Status_Personal> userAnswersDic =
				new Dictionary<Player_Behaviour, Round_Status_Personal>();
			int stars = 0;
			foreach (Answer answer in answers)
			{
				// Every userId must be a key in _playersHashtable. A missing key yields null, and
				// the Username access then throws.
				var player = (Player_Behaviour)_playersHashtable[answer.UserId];
				if (Text.IsThisMe(player.Username))
				{
					stars = answer.Stars;
					var personalStatus = UserStatus(answer.Status);
					if (personalStatus == Round_Status_Personal.Right)
					{
						Sound_Manager.Instance.PlaySound(_answeredQuestionRightSound);
						SetCorrectAnswer(_highlightedAnswer, true);
						// Three stars plays the perfect line and skips the reveal. Fewer stars
						// play a voice line and then reveal the correct entry through ReadAnswer.
						if (answer.Stars == 3)
						{
							_patty.PlayVoice(_perfectAnswer, "perfect");
						}
						else
						{
							_patty.VeryGood();
							Sound_Manager.Instance.PlaySound(_veryClose);
							StartCoroutine(ReadAnswer(true, _veryClose.length));
						}
					}
					else if (personalStatus == Round_Status_Personal.Idle)
					{
						_patty.Talk();
						Sound_Manager.Instance.PlaySound(_timesUp);
						StartCoroutine(ReadAnswer(false, _timesUp.length));
					}
					else
					{
						// On a wrong answer the chosen entry is marked incorrect at once, and
						// ReadAnswer reveals the right one after the voice line.
						Sound_Manager.Instance.PlaySound(_answeredWrongSound);
						_patty.Nice();
						Sound_Manager.Instance.PlaySound(_goodTry);
						StartCoroutine(ReadAnswer(false, _goodTry.length));
						_answers[_highlightedAnswer].SetIncorrect();
					}
				}

				// rightAnswers counts only an exact status of 1.
				if (answer.Status == 1)
				{
					rightAnswers++;
				}

				// Dictionary.Add throws if the same player appears twice in the answers array.
				userAnswersDic.Add(player, UserStatus(answer.Status));
			}

			Round_Status_All allStatus = RoundStatus(rightAnswers, answers.Count);

			// stars is the local player's count, or 0 when the local player is not among the
			// answers.
			return new Round_Result(userAnswersDic, allStatus, stars);
		}

		private IEnumerator ReadAnswer(bool right, float delay)
		{
			// Waits for the feedback clip so the correct answer is voiced after it. The field is
			// then decremented in place before marking: 3 is played as 3 and marks _answers[2],
			// while 0 stays 0 and marks _answers[0].
			yield return new WaitForSeconds(delay);
			PlayRightAnswer(_correctAnswerIndex);
			if (_correctAnswerIndex != 0)
				_correctAnswerIndex -= 1;
			SetCorrectAnswer(_correctAnswerIndex, right);
		}


		/// <summary>
		/// Maps 1 to Right, 0 to Idle, -1 to Wrong, and any other code to Right.
		/// </summary>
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
			return Round_Status_Personal.Right;
		}

		/// <summary>
		/// All right gives Right, none right gives Wrong, and anything between gives Partial. With
		/// zero participants, 0 equals 0, so the result is Right.
		/// </summary>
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
			if ((rightAnswers != 0) && (rightAnswers != participants))
			{
				return Round_Status_All.Partial;
			}
			return Round_Status_All.Right;
		}
	}
}
