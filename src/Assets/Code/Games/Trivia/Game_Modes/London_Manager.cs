/*
 * Runs the London trivia mode, in which the character and the recording button are hidden and
 * players pick one of four answers or a numbered chat button. SetupMode switches the board to this
 * layout and leaves the number buttons dimmed and disabled. BeginRound enables those buttons and
 * fills in the answers and the question, which is wrapped in a prompt chosen by topic. SendAnswer
 * marks the choice and disables the buttons again. EndRound locks input and builds a Round_Result
 * from the server's per-player statuses.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Text = Assets.Code.Auxiliary.Util.Text;
using Assets.Code.Games._Common;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Games.Trivia.Game_Modes
{
	public class London_Manager : Trivia_Manager
	{
		#region DataMembers

		[SerializeField] private GameObject[] _answerNumbers;
		[SerializeField] private GameObject _chatNumbers;
		[SerializeField] private Button[] _chatNumbersButtons;
		[SerializeField] private Answer_Entry[] _answers = new Answer_Entry[4];
		private const string correctAnswerKey = "cat";
		private const int answerCount = 4;
		private int _correctAnswerIndex;
		private string _correctAnswer;
		#endregion

		public override void SetupMode()
		{
			foreach (Answer_Entry answer in _answers)
			{
				answer.SetAnswerType(true);
			}

			Object_Mapper.FindObjectOfType<Trivia_Board>().SetLondon();
			_patty.transform.parent.parent.gameObject.SetActive(false);
			_recordingButton.transform.parent.gameObject.SetActive(false);
			foreach (GameObject answer in _answerNumbers)
			{
				answer.SetActive(true);
			}

			DisableNumberButtons();
			_chatNumbers.SetActive(true);
		}

		public override Game_Type GetGameType()
		{
			return Game_Type.London;
		}
		
		private void ToggleButton(bool enable)
		{
			foreach (Answer_Entry answer in _answers)
			{
				answer.ToggleButton(enable);
			}
		}

		private void DisableNumberButtons()
		{
			// Buttons are made non-interactable and shown at half opacity, and BeginRound reverses
			// both. Each button needs a CanvasGroup, or the alpha assignment throws.
			_chatNumbersButtons.ToList().ForEach((n) => { n.interactable = false; });
			_chatNumbersButtons.ToList().ForEach((n) => { n.GetComponent<CanvasGroup>().alpha = 0.5f; });
		}
		public override void BeginRound(JsonData jsonData)
		{
			base.BeginRound(jsonData);

			// Re-enabled at the start of each round; DisableNumberButtons turns them off again
			// after an answer and at round end.
			_chatNumbersButtons.ToList().ForEach((n) => { n.interactable = true; });
			_chatNumbersButtons.ToList().ForEach((n) => { n.GetComponent<CanvasGroup>().alpha = 1f; });

			int topic = (int)jsonData["t"];
			string question = (string)jsonData["q"];
			// An unknown topic gives an empty question string.
			question = SetQuestionWithTitle(question, topic);

			ToggleButton(true);
			string correctAnswer = (jsonData[correctAnswerKey] != null) ? (string)jsonData[correctAnswerKey] : null;
			// A missing index key keeps the previous round's value.
			if (jsonData[correctAnswerIndexKey] != null)
			{
				_correctAnswerIndex = GetCorrectIndex((string)jsonData[correctAnswerIndexKey]);
			}

			string[] answers = new string[answerCount];
			// Stops at the first missing aN key. Later slots stay null and are skipped when the
			// entries are filled.
			for (int i = 0; i < answerCount; i++)
			{
				if (jsonData[answerKey + (i + 1)] == null)
					break;
				answers[i] = (string)jsonData[answerKey + (i + 1)];
			}
			AnimateQuestion(true);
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

			foreach (Answer_Entry entry in _answers)
			{
				entry.SetRegular();
			}
		}

		public override void PicturesSetRelevantAnswer(string relaventAnswer)
		{
		}

		public override Round_Result EndRound(JsonData jsonData)
		{
			// Both answer paths are locked before results are processed. Unlike the four-answer
			// mode, base.EndRound is not called here.
			ToggleButton(false);
			DisableNumberButtons();

			ArrayList answers = new ArrayList();

			for (int i = 0; i < jsonData["answers"].Count; i++)
			{
				// No stars are read in this mode, so the result always carries 0 stars.
				answers.Add(new Answer((int)jsonData["answers"][i]["status"], (int)jsonData["answers"][i]["userId"]));
			}
			int rightAnswers = 0;

			Dictionary<Player_Behaviour, Round_Status_Personal> userAnswersDic =
				new Dictionary<Player_Behaviour, Round_Status_Personal>();
			int stars = 0;
			foreach (Answer answer in answers)
			{
				// Every userId must be a key in _playersHashtable, or the Username access throws.
				var player = (Player_Behaviour)_playersHashtable[answer.UserId];
				if (Text.IsThisMe(player.Username))
				{
					var personalStatus = UserStatus(answer.Status);
					if (personalStatus == Round_Status_Personal.Right)
					{
						Sound_Manager.Instance.PlaySound(_answeredQuestionRightSound);
						SetCorrectAnswer(_highlightedAnswer, true);
					}
					else if (personalStatus != Round_Status_Personal.Idle)
					{
						// Only Wrong reaches this branch, because UserStatus never returns
						// anything other than Right, Idle or Wrong. An idle local player gets no
						// sound and no marking.
						Sound_Manager.Instance.PlaySound(_answeredWrongSound);
						SetCorrectAnswer(_highlightedAnswer, false);
					}
				}

				if (answer.Status == 1)
				{
					rightAnswers++;
				}
				// Dictionary.Add throws if the same player appears twice.
				userAnswersDic.Add(player, UserStatus(answer.Status));
			}
			// All right gives Right, none right gives Wrong, and otherwise Partial; zero answers
			// give Right.
			Round_Status_All allStatus = RoundStatus(rightAnswers, answers.Count);

			return new Round_Result(userAnswersDic, allStatus, stars);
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
			if ((rightAnswers != 0) && (rightAnswers != participants))
			{
				return Round_Status_All.Partial;
			}
			return Round_Status_All.Right;
		}

		public override void HighlightAnswer(int answer, int stars)
		{
			base.HighlightAnswer(answer, stars);
			// answer is 1-based; _highlightedAnswer keeps the 0-based index that EndRound marks.
			_highlightedAnswer = answer - 1;
			_answers[answer - 1].SetSelected();
		}

		/// <summary>
		/// Takes a 0-based index. A wrong result marks the local choice incorrect and does not
		/// reveal the right entry.
		/// </summary>
		public override void SetCorrectAnswer(int answer, bool right)
		{
			if (right)
			{
				_answers[answer].SetCorrect();
			}
			else
			{
				_answers[answer].SetIncorrect();
			}
		}

		public override void Halve(int[] indexes)
		{
			foreach (int index in indexes)
			{
				_answers[index - 1].SetInvisible();
			}
		}

		private string SetQuestionWithTitle(string question, int topic)
		{
			// Topics 3 and 4 pass through unchanged, and 2 and 7 share one prompt. The prompts for
			// topics 2, 5, 6 and 7 go through ChangeQuestionMarkPosition, and any other topic
			// yields an empty string.
			switch (topic)
			{
				case 1:
					return question + " בעברית";
				case 2:
				case 7:
					return Text.ChangeQuestionMarkPosition("לאיזו קבוצה שייכת המילה " + question + "?");
				case 3:
				case 4:
					return question;
				case 5:
					return Text.ChangeQuestionMarkPosition("איזו מילה שייכת ל" + question + "?");
				case 6:
					return Text.ChangeQuestionMarkPosition("מה לא שייך ל" + question + "?");
			}

			return string.Empty;
		}

		public override void SendAnswer(int index)
		{
			int selectedAnswer = index;
			// Codes 80..83 map to answers 1..4, so 80 gives 1 and 83 gives 4. Any other value is
			// taken as a 1-based answer number. The raw index, not the mapped one, is passed to
			// SendChatAnswer.
			if (selectedAnswer >= 80 && selectedAnswer <= 83)
			{
				selectedAnswer = selectedAnswer - 79;
			}

			_highlightedAnswer = selectedAnswer - 1;
			_answers[selectedAnswer - 1].SetSelected();
			Object_Mapper.FindObjectOfType<Game_Logic_Trivia>().SendChatAnswer(index);
			Sound_Manager.Instance.PlaySound(_answeredSelectedSound);
			// Disabling the buttons right after sending allows one chat answer per round, until
			// BeginRound enables them again.
			DisableNumberButtons();
		}

		public override void QuestionAnswered(Speech_Answer starsData)
		{
		}

		public override void SetTutorialQuestion(string question, string[] answers, float delayTime)
		{
		}
	}
}
