/*
 * Runs one trivia game scene. It takes round, roadblock, checkpoint, powerup and player events,
 * mostly as JsonData or boxed objects, and passes each to the active IGameMode and to
 * inspector-wired managers for timer, roof, glows, fuel, map, coins and transitions. SetupBoard
 * must run before Start, because Start reads _gameMode to get the microphone, set up the timer and
 * pick the roadblock manager. Spoken answers come back through QuestionAnswered, which sends them
 * to the roadblock manager during a roadblock and otherwise to the game mode. The shared
 * _roundEnded flag gates answers and upgrades: UpdateBoard clears it and EndRound sets it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Games._Common;
using Assets.Code.Games.Trivia;
using Assets.Code.Games.Trivia.Game_Modes;
using Assets.Code.Games.Trivia.Tween;
using Assets.Code.Managers;
using Assets.Code.UI;
using Code.Games.Trivia;
using LitJson;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

namespace Assets.Code.Games.trivia {
	/**
	 * This class manages the game of trivia and the flow of the questions, setups, transitions and such.
	 */
	public class Trivia_Board : MonoBehaviour {

		/// <summary>
		/// Raised at the end of UpdateBoard, after the game mode has begun the round and the timer
		/// has started.
		/// </summary>
		public delegate void NewQuestionStarted();

		/// <summary>
		/// Raised by EndRound after the timer stops and _roundEnded is set, before the per-player
		/// reactions run.
		/// </summary>
		public delegate void TurnEnded();

		#region Inspector Interface

		[SerializeField] private Game_End_Summary _summaryPrefab;
		[SerializeField] private GameObject _winParty;

		[SerializeField] private Timer_Manager _timer;
		[SerializeField] private Roof_Manager _roofManager;
		[SerializeField] private Powerups_Manager _powerupsManager;
		[SerializeField] private Fuel_Manager _fuelManager;
		/// <summary>
		/// Seats indexed by Player.Position. SetupFaces reads indices 0 to 3, so four entries are
		/// needed. Seat 0 gets the driver hat and is the tutorial avatar.
		/// </summary>
		[SerializeField] private Player_Behaviour[] _players;

		[Header("Map")] [SerializeField]
		private Map_Manager _mapManager;

		[SerializeField] private Points_Manager _pointsManager;

		/// <summary>
		/// Not serialized despite the header; Start assigns it from the game mode's microphone.
		/// </summary>
		[Header("Speech Recognition")]
		private Recording_Button _recordingButton;

		[SerializeField] private Speech_Error_Notification _speechNotification;

		[Header("Patty")] [SerializeField]
		private Patty _patty;

		[Header("Audio Clips")] [SerializeField]
		private AudioClip _checkpointPassedSound;

		[SerializeField] private AudioClip _outOfFuelSound;
		[SerializeField] private AudioClip _perfectAnswer;
		[SerializeField] private AudioClip _answer;
		[SerializeField] private AudioClip _refreshQuestionSound;
		[SerializeField] private AudioClip _repeat;


		// ROADBLOCK

		[Header("Roadblock")] [SerializeField]
		private Recording_Button _roadblockRecordingButton;

		[SerializeField] private London_Roadblock_Manager _londonRoadblock;
		[SerializeField] private New_York_Roadblock_Manager _newYorkRoadblock;
		/// <summary>
		/// Passed into InitManager of whichever city manager Start picks. IsUpgradeAllowed reads
		/// its Roadblock flag directly.
		/// </summary>
		[SerializeField] private Roadblock_Manager _baseRoadblockManager;

		#region Manager References

		[Header("Transitions")] [SerializeField]
		private Checkpoint_Transition_Manager _checkpointTransitionManager;

		[SerializeField] private Progress_Transition_Manager _progressTransitionManager;
		[SerializeField] private Lost_Transition_Manager _lostTransitionManager;
		[SerializeField] private Roadblock_Transition_Manager _roadblockTransitionManager;
		[SerializeField] private Intro_Transition_Manager _introTransitionManager;
		[SerializeField] private Glow_Manager _glowManager;
		[SerializeField] private Tutorial_Mode_Manager _tutorialModeManager;
		[SerializeField] private Coins_Manager _coinsManager;
		[SerializeField] private Team_Bonus_Manager _teamBonusManager;
		[SerializeField] private Driver_Excahnge_Manager _driverExcahngeManager;

		#endregion

		[SerializeField] private Chats_List_Panel _chatList;

		[SerializeField] private GameObject _exitArea;
		[SerializeField] private GameObject _emojiIcon;
		[SerializeField] private GameObject _animationIcon;

		#endregion

		#region Public Properties


		public IGameMode GameMode => _gameMode;
		public Player_Behaviour Me => _me;

		#endregion

		#region Private Properties

		private IGameMode _gameMode;
		private int _highlightedAnswer;
		private bool _isLondon;

		/// <summary>
		/// Filled by CreatePlayer with UserId keys and handed to the game mode in ShowPlayers.
		/// </summary>
		private Hashtable _playersHashtable;
		private Player_Behaviour _me;


		private int _chatListCounter;


		private End_Game_Data _endGameData;


		// ROADBLOCK

		private IRoadblock _roadblockManager;
		/// <summary>
		/// Counts empty recognition results. It selects which prompt QuestionAnswered shows.
		/// </summary>
		private int _failedAttempts;
		/// <summary>
		/// Starts true, so spoken answers are ignored until the first UpdateBoard. Tutorial mode
		/// clears it in Start instead.
		/// </summary>
		private bool _roundEnded = true;

		#endregion

		#region Public Members
		[SerializeField] private Asset_Player assetPlayer;

		/// <summary>
		/// Iterated by value in ShowPlayers. Its Count also feeds the map manager and
		/// SendToOtherPlayers.
		/// </summary>
		public Dictionary<int, Player> PlayersList;

		public NewQuestionStarted OnNewQuestionStarted;
		public TurnEnded OnTurnEnded;

		#endregion

		#region Private Methods

		private void Start() {
			// A delay of 0 skips the wait, so the theme plays as soon as the addressable clip
			// loads.
			StartCoroutine(PlayTheme(0));
			_timer.StopTimer();
			_recordingButton = _gameMode.GetMicrophone();
			var speechRecognitionManager = Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>();
			speechRecognitionManager.OnVoiceRecognitionStarted += VoiceSpeechStarted;

			_recordingButton.Setup(QuestionAnswered, HoldLonger);
			_timer.SetupTimer(_gameMode);
			// Every game type other than London gets the New York roadblock manager.
			_roadblockManager = _gameMode.GetGameType() != Game_Type.London 
													? (IRoadblock) _newYorkRoadblock : _londonRoadblock;
			_roadblockManager.InitManager(_baseRoadblockManager);

			// In tutorial mode setup stops here: no players are shown, no idle-loss handler is
			// added, and the roadblock button is not set up. Clearing _roundEnded lets the
			// tutorial's spoken answers pass the guard in QuestionAnswered.
			if (_tutorialModeManager.TutorialMode) {
				_roundEnded = false;
				return;
			}

			// The flag is true only for the Pictures game.
			assetPlayer.SetGame(_gameMode.GetGameName() == Game_Name.Pictures);

			_roadblockRecordingButton.Setup(QuestionAnswered, HoldLonger);

			ShowPlayers();
			_chatList.OnUserLostIdleEvent += UserLost;
		}

		/// <summary>
		/// Undoes the event subscriptions made in Start.
		/// </summary>
		private void OnDisable() {
			_chatList.OnUserLostIdleEvent -= UserLost;
			var speechRecognitionManager = Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>();
			speechRecognitionManager.OnVoiceRecognitionStarted -= VoiceSpeechStarted;
		}

		/// <summary>
		/// A user is only removed while more than one seat is occupied, so a lone player is never
		/// removed here. If the lost user is the local one, the idle-loss flow also starts.
		/// </summary>
		private void UserLost(string username) {
			if (_players.Count(x => !x.IsSeatEmpty()) > 1) {
				RemoveUser(username);
				if (Assets.Code.Auxiliary.Globals.Player.Myself.User.GetName().Equals(username)) {
					LostIdle();
				}
			}
		}

		/// <summary>
		/// Called by the recording button when a press is too short. It shows the same two-second
		/// prompt as the short-recording branch of QuestionAnswered.
		/// </summary>
		private void HoldLonger() {
			UI_Manager.Instance.GetPrompt<Speech_Error_Notification>(n => { n.SetupMessage("החזיקו את הכפתור לחוץ בזמן הדיבור", 2); });
		}

		public void SpeakWord(int answerIndex, Action<AudioClip> action) {
			_gameMode.SpeakWord(answerIndex, action);
		}

		/**
		 * Play a voice coming from patty.
		 */

		public float PlayPatty(AudioClip clip, bool unloadData = true) {
			// Returns the clip length so callers can wait for the voice to finish. It returns 0
			// when Patty's object has been destroyed.
			try {
				_patty.PlayVoice(clip, "talk", unloadData);
				return clip.length;
			}
			catch (MissingReferenceException) {
				return 0;
			}
		}

		#endregion

		#region Public Interface

		/// <summary>
		/// Hands the first seat whose username matches to the driver exchange manager. With no
		/// match nothing happens.
		/// </summary>
		public void ReplaceDriver(string username) {
			foreach (var player in _players) {
				if (player.Username.Equals(username)) {
					_driverExcahngeManager.ReplaceDriver(player);
					return;
				}
			}
		}

		public void EndRound(JsonData jsonData) {
			// The game mode turns the server data into per-player statuses, a star count and an
			// overall result.
			var result = _gameMode.EndRound(jsonData);


			_teamBonusManager.CheckForBonus(jsonData);
			_timer.StopTimer();
			_roundEnded = true;
			OnTurnEnded?.Invoke();

			// For Right, every player cheers and changes seat, and only other players get
			// PointsUp(10). For any other status, players look sad; only the local player changes
			// seat with false, and only others get PointsDown.
			foreach (var pair in result.PlayersStatus) {
				var player = pair.Key;
				var isMe = player.Username.IsThisMe();
				var status = pair.Value;

				switch (status) {
					case Round_Status_Personal.Right:
						player.Happy();
						player.ChangeSeat(true);
						if (!isMe) {
							player.PointsUp(10);
						}

						break;

					default:
						player.Sad();
						if (isMe) {
							player.ChangeSeat(false);
						}

						if (!isMe) {
							player.PointsDown();
						}

						break;
				}

				// _me is first assigned here, or in TutorialCorrect, so Me stays null before the
				// first round ends.
				if (isMe) {
					_me = player;
					if (status == Round_Status_Personal.Right) {
						// A correct answer shows the round's stars. Any other status shows 0 stars
						// as a failure.
						StartCoroutine(DelayAnswerRating(result.Stars, true));
					}
					else {
						StartCoroutine(DelayAnswerRating(0, false));
					}
				}
			}


			// Partial only updates the roof, with no glow or button colour change.
			switch (result.RoundResult) {
				case Round_Status_All.Right:
					_roofManager.CorrectAnswer(true);
					_glowManager.PlayCheckpointGlows();
					_recordingButton.SuccessColor();
					break;
				case Round_Status_All.Partial:
					_roofManager.CorrectAnswer(false);
					break;
				case Round_Status_All.Wrong:
					_roofManager.WrongAnswer();
					_glowManager.PlayLostGlows();
					_recordingButton.FailColor();
					break;
			}
		}

		public void HighlightAnswer(int answer, int stars) {
			_gameMode.HighlightAnswer(answer, stars);
		}

		private void VoiceSpeechStarted() {
			// Only New York games react to speech starting.
			if (_gameMode.GetGameType() == Game_Type.NewYork) {
				_timer.IsRecordingCloseToEndTime();
			}
		}

		public void ExtraTimeAdded() {
			if (_gameMode.GetGameType() == Game_Type.NewYork) {
				_timer.ExtraRecordingTimeInitiated();
			}
		}


		public void UpdateBoard(JsonData jsonData) {
			_roundEnded = false;
			// A blank chat line is added only when the entry count differs from _chatListCounter.
			// The counter is then set to one above the count read before CreateBlankLine.
			if (_chatList.ChatsEntries.Count != _chatListCounter) {
				_chatListCounter = _chatList.ChatsEntries.Count + 1;
				_chatList.CreateBlankLine();
			}

			Sound_Manager.Instance.PlaySound(_refreshQuestionSound, 0.2f);

			// The game mode loads the question from jsonData before the effects and timer start,
			// so listeners to OnNewQuestionStarted see the new question.
			_gameMode.BeginRound(jsonData);

			EnableUpgrades();

			_glowManager.PlayRegular();
			_roofManager.QuestionStarted();
			_recordingButton.TurnStarted();
			_timer.StartTimer();
			OnNewQuestionStarted?.Invoke();
		}

		// Tutorial

		public void SetMyAvatarForTutorial() {
			// Seat 0 becomes the local user in the tutorial, matching _me in TutorialCorrect.
			_players[0].SetName(Assets.Code.Auxiliary.Globals.Player.Myself.User.GetName());
			_players[0].SetTutorialFace();

			_fuelManager.TutorialTank();
		}

		// show tutorial question
		public void TutorialRoundStarted(string question, string[] answers, float delayTime) {
			_glowManager.PlayRegular();
			_recordingButton.RegularColor();
			_roofManager.QuestionStarted();

			_gameMode.SetTutorialQuestion(question, answers, delayTime);
			_timer.StartTimer();
			// Starts a 20-second limit. TutorialCorrect and TutorialIncorrect cancel it through
			// StopAllCoroutines.
			StartCoroutine(TutorialRoundEnded());
		}

		/// <summary>
		/// Reports time up to the tutorial manager unless a coroutine stop cancelled the wait
		/// first.
		/// </summary>
		private IEnumerator TutorialRoundEnded() {
			yield return new WaitForSeconds(20);
			Object_Mapper.FindObjectOfType<Tutorial_Mode_Manager>().TimesUp();
		}

		public void CheckTutorialAnswer(int answerNumber) {
			// The answer is highlighted with 0 stars before the tutorial manager judges it.
			HighlightAnswer(answerNumber, 0);
			Object_Mapper.FindObjectOfType<Tutorial_Mode_Manager>().CheckTutorial(answerNumber);
		}

		public void ShowTutorialText(string questionText) {
			_gameMode.AnimateQuestion(true);
			_gameMode.SetTutorialQuestion(questionText);
		}

		public void NoSuitableAnswerFound() {
			_gameMode.NoAnswerFound();
		}

		public void TutorialCorrect(int answerIndex) {
			// _me is set here because EndRound never runs in the tutorial, and DelayAnswerRating
			// below reads _me.
			_me = _players[0];
			_patty.PlayVoice(_perfectAnswer, "perfect");
			// Also stops any other coroutine on this board, such as a pending PlayTheme. The
			// rating coroutine is started afterwards, so it survives.
			StopAllCoroutines();
			_me.Happy();
			_timer.StopTimer();
			_roofManager.CorrectAnswer(true);
			_glowManager.PlayCheckpointGlows();
			_recordingButton.SuccessColor();
			_me.ChangeSeat(true);
			_gameMode.SetCorrectAnswer(answerIndex, true);

			StartCoroutine(DelayAnswerRating(3, true));
		}

		public void TutorialIncorrect() {
			_patty.Nice();
			StopAllCoroutines();
			_timer.StopTimer();
			_roofManager.WrongAnswer();
			_glowManager.PlayLostGlows();
			_recordingButton.FailColor();
		}

		public void TutorialEnd() {
			_timer.StopTimer();
			_gameMode.AnimateQuestion(false);
			Sound_Manager.Instance.PlaySound(_checkpointPassedSound, 1f);
			_roofManager.Checkpoint();
			// Finishing the tutorial grants a fixed 100 coins.
			_coinsManager.IncrementCoins(100);
			_checkpointTransitionManager.TutorialEnd();
		}

		public void ShowPlayers() {
			// Rebuilt on every call. Hashtable.Add throws if two players share a UserId.
			_playersHashtable = new Hashtable();

			foreach (var item in PlayersList) {
				var player = item.Value;
				CreatePlayer(player);
			}

			_gameMode.SetPlayers(_playersHashtable);

			// The driver hat is applied 0.1 seconds later, after the seats have been set up.
			StartCoroutine(SetDriverAvatar());
		}

		private IEnumerator SetDriverAvatar() {
			yield return new WaitForSeconds(.1f);
			_players[0].SetDriversHat();
		}

		public void SetCheckpointDetails(int coins) {
			_gameMode.AnimateQuestion(false);
			_progressTransitionManager.Show();
			_glowManager.PlayRegular();
			// The checkpoint screen appears 5.2 seconds after the progress transition starts.
			StartCoroutine(CheckpointTransitionManager(coins));
		}

		private IEnumerator CheckpointTransitionManager(int coins) {
			yield return new WaitForSeconds(5.2f);
			_checkpointTransitionManager.SetupCheckpoint(coins);
			// Adds the coins, moves the map and schedules the theme to resume 7 seconds later.
			UpdateCheckPointData(coins);
			StartCoroutine(StartWinningAnimation());
			_glowManager.PlayCheckpointGlows();
			_recordingButton.SuccessColor();
			Sound_Manager.Instance.PlaySound(_checkpointPassedSound, .6f);
		}

		/**
		 * Called after a speech is recorded.
		 */
		private void QuestionAnswered(Speech_Answer spokenAnswer) {
			// Answers arriving between rounds are dropped unless a roadblock is active.
			if (_roundEnded && !_roadblockManager.Roadblock) {
				return;
			}

			// Empty recognition results never reach the game mode. A Time of 300 or less always
			// gets the first prompt. Otherwise the first empty result gets the third prompt and
			// later ones get the second. For example, Time 500 gives the third prompt on the first
			// attempt and the second prompt on the next.
			if (string.IsNullOrEmpty(spokenAnswer.Answer)) {
				_failedAttempts++;

				if (spokenAnswer.Time <= 300) {
					UI_Manager.Instance.GetPrompt<Speech_Error_Notification>(n => {
						n.SetupMessage("החזיקו את הכפתור לחוץ בזמן הדיבור", 2);
					});
				}
				else if (_failedAttempts > 1) {
					UI_Manager.Instance.GetPrompt<Speech_Error_Notification>(n => {
						n.SetupMessage("וודאו שהמיקרופון שלכם מופעל", 2);
					});
				}

				else {
					UI_Manager.Instance.GetPrompt<Speech_Error_Notification>(n => { n.SetupMessage("התקרבו יותר למיקרופון", 2); });
				}

				PlayPatty(_repeat);
				_recordingButton.ErrorButton();
				return;
			}

			// During a roadblock the answer goes only to the roadblock manager. A false result
			// pauses the theme and stops the timer; true leaves both running.
			if (_roadblockManager.Roadblock) {
				if (!_roadblockManager.SendYorkRoadblockAnswer(spokenAnswer)) {
					Sound_Manager.Instance.PauseTheme();
					_timer.StopTimer();
				}
				return;
			}

			_gameMode.QuestionAnswered(spokenAnswer);
		}

		private IEnumerator DelayAnswerRating(int starsCount, bool success = false) {
			// Waits until the end of the frame before the rating is applied to _me.
			yield return new WaitForEndOfFrame();
			_me.SetSpeechRating(starsCount, success);
		}

		/// <summary>
		/// The roadblock manager's RoadblockPassed runs once; Pictures games call it after
		/// SuccessPictures.
		/// </summary>
		public void RoadblockPassed(bool allPassed = false) {
			if (_gameMode.GetGameName() != Game_Name.Pictures) {
				_roadblockManager.RoadblockPassed(allPassed);
			}
			else {
				_roadblockManager.SuccessPictures();
				_gameMode.PicturesRoadblockCorrect();
				_roadblockManager.RoadblockPassed(allPassed);
			}

			// Every occupied seat cheers, whichever manager path ran above.
			var gameType = _gameMode.GetGameName();
			foreach (var t in _players) {
				if (!t.IsSeatEmpty()) {
					t.Happy();
					t.ChangeSeat(true);
				}
			}

			Sound_Manager.Instance.PlaySound(_checkpointPassedSound, 1);
			_glowManager.PlayCheckpointGlows();
			_recordingButton.SuccessColor();
			_roofManager.Checkpoint();
			// The map is told how many players are in the game.
			_mapManager.RoadblockPassed(PlayersList.Count);
			_timer.StopTimer();
			// Resumes the theme right away after UpdateRoadblockQuestion paused it.
			StartCoroutine(PlayTheme());
		}

		public void SendAnswerButtonClick(int index) {
			// Clicks are ignored once Game_Logic_Trivia has sent an answer or after the round has
			// ended.
			if (Object_Mapper.FindObjectOfType<Game_Logic_Trivia>().AnswerSent || _roundEnded) return;
			var ynmPanel = _gameMode;
			ynmPanel.SendAnswer(index);
		}

		/**
		 * Fails the user on roadblock.
		 */
		public void RoadBlockFailed(bool millionQuestion, string info = null) {
			// Pictures games get a key back from the roadblock manager and pass it, with info, to
			// the game mode so it can show the failure. The theme is not resumed here.
			var isPictures = _gameMode.GetGameName() == Game_Name.Pictures;
			if (!isPictures) {
				_roadblockManager.RoadBlockFailed(millionQuestion);
			}
			else {
				var key = _roadblockManager.FailedPictures(millionQuestion);
				_gameMode.PicturesRoadblockIncorrect(key, info);
			}

			_glowManager.PlayLostGlows();
			_recordingButton.FailColor();
			_roofManager.WrongAnswer();

			_timer.StopTimer();
		}

		private IEnumerator PlayTheme(int delayTime = 0) {
			if (delayTime > 0) {
				yield return new WaitForSeconds(delayTime);
			}

			// Any type other than London uses the New York theme. The clip is loaded through
			// Addressables on every call.
			var path = _gameMode.GetGameType() == Game_Type.London
													   ? "Assets/Sounds/Trivia/london_theme.ogg"
													   : "Assets/Sounds/Trivia/new_york_theme.ogg";

			var t = Addressables.LoadAssetAsync<AudioClip>(path);

			// Yielding on the handle waits for the load to finish before Result is read.
			yield return t;

			Sound_Manager.Instance.PlayTheme(t.Result, 0.2f);
		}

		/**
		 * Updates the roadblock data for both showing to other players on our device and sending to them on their devices.
		 */
		public void UpdateRoadblockQuestion(Roadblock_Data data) {
			// For Pictures, the city manager only stores the data, the base manager sets the
			// roadblock up directly, and the game mode shows the pictures.
			if (_gameMode.GetGameName() != Game_Name.Pictures) {
				_roadblockManager.SetupRoadblock(data);
			}
			else {
				_roadblockManager.SetData(data);
				_baseRoadblockManager.SetupRoadblock(data);
				_gameMode.SetPicturesRoadblock(data);
			}

			_gameMode.AnimateQuestion(false);

			_glowManager.PlayRoadblockGlows();
			_recordingButton.RegularColor();
			_roofManager.Static();

			// The theme stays paused until RoadblockPassed restarts it.
			Sound_Manager.Instance.PauseTheme();
		}

		public void RoadblockStart() {
			// Non-Pictures games hide the regular question view. Pictures games clear _roundEnded
			// so QuestionAnswered accepts answers during the pictures roadblock.
			if (_gameMode.GetGameName() != Game_Name.Pictures) {
				_roadblockManager.StartRoadblock();
				_gameMode.Hide();
			}
			else {
				_roundEnded = false;
				_roadblockManager.StartRoadblockPictures();
				_gameMode.ShowPicturesRoadblock();
			}

			_gameMode.AnimateQuestion(true);
			_roofManager.Roadblock();
			// The true argument starts the roadblock variant of the timer.
			_timer.StartTimer(true);
		}

		public void RoadblockPassedEndTransition() {
			_roadblockTransitionManager.RoadblockPassedEndTransition();
		}

		public void UpdateCheckPointData(int coins) {
			_coinsManager.IncrementCoins(coins);
			_mapManager.CheckPoint();
			_roofManager.Checkpoint();
			// The theme resumes 7 seconds after the checkpoint.
			StartCoroutine(PlayTheme(7));
		}

		public void PlayIntro() {
			// The intro is skipped in tutorial mode.
			if (_tutorialModeManager.TutorialMode) {
				return;
			}

			_introTransitionManager.StartIntro();
		}

		public void EndIntro() {
			_introTransitionManager.EndIntro();
		}

		private void SendReport(string reason, Speech_Answer spokenAnswer) {
			var sb = new StringBuilder();
			sb.AppendLine("reason: " + reason);

			sb.AppendLine("q:" + _gameMode.GetQuestion());
			var answers = _gameMode.GetAnswers();
			for (var i = 0; i < answers.Count; i++) {
				if (!string.IsNullOrEmpty(answers[i])) {
					sb.AppendLine("a" + (i + 1) + ":" + answers[i]);
				}
			}

			if (spokenAnswer != null) {
				sb.AppendLine("google answer:" + spokenAnswer.Answer);

				sb.AppendLine("google alt answers:");

				if (spokenAnswer.AlternativeAnswers.Count > 0) {
					for (var index = 0; index < spokenAnswer.AlternativeAnswers.Count; index++) {
						sb.AppendLine("alt" + (index + 1) + ": " + spokenAnswer.AlternativeAnswers[index].ToLower());
					}
				}
			}
		}

		/// <summary>
		/// Incorrect and idle failures on the million question both end through RoadBlockFailed
		/// with millionQuestion set.
		/// </summary>
		public void MillionFailedIncorrect() {
			RoadBlockFailed(true);
		}

		public void MillionFailedIdle() {
			RoadBlockFailed(true);
		}

		/// <summary>
		/// The celebration starts 6 seconds after the progress transition is shown.
		/// </summary>
		public void WinGame() {
			_timer.StopTimer();
			Sound_Manager.Instance.StopAllSoundsEffects();
			Sound_Manager.Instance.ResumeTheme();

			_progressTransitionManager.Show();

			StartCoroutine(WinCelebration());
		}

		private IEnumerator WinCelebration() {
			yield return new WaitForSeconds(6);

			// Unlike PlayTheme, this does not wait for the load. The win theme plays when loading
			// completes while the rest of the celebration runs at once.
			var t = Addressables.LoadAssetAsync<AudioClip>("Assets/Sounds/New Sounds/win_1_million.ogg");
			t.Completed += handle => Sound_Manager.Instance.PlayTheme(handle.Result, 0.2f);

			// Winning adds a fixed 1,000,000 coins.
			_coinsManager.IncrementCoins(1000000);

			_roofManager.Million();

			_glowManager.PlayCheckpointGlows();
			_recordingButton.SuccessColor();

			_checkpointTransitionManager.SetupMillion();

			_mapManager.GameWon();

			_winParty.SetActive(true);

		    _gameMode.AnimateQuestion(false);
		}

		public void NoFuel(int coinsAccumilated, int kmAccumilated) {
			// The out-of-fuel sound plays before the normal, non-idle loss.
			Sound_Manager.Instance.PlaySound(_outOfFuelSound, 1f);

			Lost();
		}

		public void EnableUpgrades() {
		}

		public void EnablePowerup(object bonus) {
			// The bonus must be a string, or the cast throws InvalidCastException. The chat shows
			// it in yellow with an empty sender.
			var s = (string) bonus;

			_powerupsManager.EnablePowerup(s);

			_chatList.AddPowerMessage(string.Empty, s, Color.yellow);
		}

		private void LostEffects() {
			_glowManager.PlayLostGlows();
			_recordingButton.FailColor();
			_roofManager.GameOver();
		}

		/// <summary>
		/// Hides the emoji, animation and exit controls and removes any open notification before
		/// the loss effects. The idle flag is passed to the loss transition.
		/// </summary>
		private void Lost(bool idle = false) {
			_emojiIcon.gameObject.SetActive(false);
			_animationIcon.gameObject.SetActive(false);
			_exitArea.gameObject.SetActive(false);

			if (Object_Mapper.FindObjectOfType<Speech_Error_Notification>() != null) {
				Destroy(Object_Mapper.FindObjectOfType<Speech_Error_Notification>().gameObject);
			}

			_gameMode.AnimateQuestion(false);
			LostEffects();
			_lostTransitionManager.PlayerLost(idle);
		}

		public void LostError() {
			Lost();
		}

		public void LostIdle() {
			Lost(true);
		}

		public void ChangeRoadblockAnswer(object value) {
			// Only non-owner players copy the owner's input, and this always uses the London
			// roadblock. It needs _me to be assigned.
			if (!_me.Player.Owner) {
				_londonRoadblock.SetInputToPassengers((string) value);
			}
		}

		public void RemoveExitButton() {
			_exitArea.SetActive(false);
		}

		public void ReplaceQuestion() {
			_powerupsManager.UpgradeUsed("up_nextQ");
		}

		public void ExtraFuel() {
			_powerupsManager.UpgradeUsed("up_fuel");
		}

		public void UpdateBoardFuelMeter(object obj) {
			_fuelManager.UpdateBoardFuelMeter(obj);
		}

		public bool isFuelMaxedOut() {
			// When the tank is full, any open notification is replaced by a new two-second one,
			// and true tells the caller to refuse.
			if (_fuelManager.MaxedFuel) {
				if (Object_Mapper.FindObjectOfType<Speech_Error_Notification>() != null) {
					Object_Mapper.FindObjectOfType<Speech_Error_Notification>().DestroyMe();
				}

				UI_Manager.Instance.GetPrompt<Speech_Error_Notification>(n => { n.SetupMessage("מד הדלק מלא", 2); });
				return true;
			}

			return false;
		}

		public void UpdateBoardKmMeter(object data) {
			// Expects a numeric string; int.Parse throws FormatException otherwise.
			int km = int.Parse((string) data);
			_mapManager.UpdateBoardKmMeter(km, PlayersList.Count);
		}

		public void Halve(int[] indexes) {
			// The game mode hides the answers at the given indexes, then the 50/50 upgrade is
			// marked as used.
			_gameMode.Halve(indexes);
			_powerupsManager.UpgradeUsed("up_5050");
		}

		public void RemoveUser(object user) {
			// Expects a User_Left; any other object makes the cast throw.
			var u = (User_Left) user;
			RemoveUser(u.Username);
		}

		private void RemoveUser(string username) {
			// Only the first seat with a matching username is reset and scheduled for removal.
			for (var i = 0; i < _players.Length; i++) {
				if (_players[i] != null && _players[i].Username.Equals(username)) {
					if (_players[i] != null) {
						_players[i].ResetUser();
						StartCoroutine(RemoveAfterAnimation(_players[i]));
					}

					return;
				}
			}
		}

		private IEnumerator RemoveAfterAnimation(Player_Behaviour player) {
			// The seat object is deactivated and dropped from _playersHashtable 1.5 seconds after
			// ResetUser.
			yield return new WaitForSeconds(1.5f);
			player.gameObject.SetActive(false);
			_playersHashtable.Remove(player.Username);
		}

		private void CreatePlayer(Player player) {
			// Position indexes _players directly, so it must be within the seat array.
			_players[player.Position].Setup(player);
			_playersHashtable.Add(player.UserId, _players[player.Position]);
		}

		public void SetupBoard(IGameMode gameMode) {
			// Must run before Start, which reads _gameMode.
			_gameMode = gameMode;
			_gameMode.SetupMode();
		}

		public void RoadblockRetry() {
			_roadblockManager.Retry();
		}

		public void SetLondon() {
			_isLondon = true;
		}

		public bool IsLondon() {
			return _isLondon;
		}

		public void SetEndGameData(End_Game_Data data) {
			_endGameData = data;
		}

		public void EndGameSummary() {
			// With no data or zero total stars, the game exits straight away with "l" and no
			// summary is shown.
			if (_endGameData == null || _endGameData.StarsTotal == 0) {
				Object_Mapper.FindObjectOfType<Game_Logic_Trivia>().ExitGame(true, "l");
				return;
			}

			_timer.StopTimer();
			Sound_Manager.Instance.StopAllSounds();
			var summary = Instantiate(_summaryPrefab);
			summary.Init(_endGameData);
		}

		public void HideUser(Dictionary<int, int> playersInGame) {
			// playersInGame is keyed by user id. Seats whose user is missing are reset and removed
			// after the delay, then the faces are refreshed.
			foreach (var t in _players) {
				if (t == null || t.Player == null)
					continue;
				if (!playersInGame.ContainsKey(t.Player.User.GetId())) {
					t.ResetUser();
					StartCoroutine(RemoveAfterAnimation(t));
				}
			}

			SetupFaces();
		}

		public bool SendToOtherPlayers() {
			// Returns false until _me is set by EndRound or TutorialCorrect.
			if (Me == null) {
				return false;
			}

			// Only the owner sends, and only when more than one player is in the game.
			return Me.Player.Owner && PlayersList.Count > 1;
		}

		public void SetupFaces() {
			// Each face gets two flags: one for occupied lower-numbered seats, one for
			// higher-numbered seats. Seat 0's first flag and seat 3's second flag are always
			// false. With seats 0 and 2 occupied: seat 0 gets (false, true), seat 1 (true, true),
			// seat 2 (true, false), seat 3 (true, false).
			_players[0].Face.SetupFace(false, _players.Count(x => !x.IsSeatEmpty()) > 1);
			_players[1].Face.SetupFace(!_players[0].IsSeatEmpty(), !_players[2].IsSeatEmpty() || !_players[3].IsSeatEmpty());
			_players[2].Face.SetupFace(!_players[0].IsSeatEmpty() || !_players[1].IsSeatEmpty(), !_players[3].IsSeatEmpty());
			_players[3].Face.SetupFace(_players.Count(x => !x.IsSeatEmpty()) > 1, false);

			// Answer buttons refresh their state after the seating changes.
			foreach (var entry in Object.FindObjectsOfType<Answer_Entry>()) {
				entry.SetButtonState();
			}
		}

		public void SetGame() {
			// Uses _isLondon, so SetLondon must be called first for a London game.
			_mapManager.LondonGame(_isLondon);
			_progressTransitionManager.LondonGame(_isLondon);
		}

		private IEnumerator StartWinningAnimation() {
			yield return new WaitForSeconds(1);
			// Occupied seats cheer one after another, 0.5 seconds apart, after a 1-second wait.
			// With three occupied seats the last cheers at 2 seconds.
			foreach (var t in _players) {
				if (!t.IsSeatEmpty()) {
					AnimatePlayer(t);
					yield return new WaitForSeconds(0.5f);
				}
			}
		}

		private void AnimatePlayer(Player_Behaviour player) {
			player.Happy();
			player.ChangeSeat(true);
		}

		public bool IsUpgradeOwner() {
			// Non-owners get false, and any open notification is closed.
			if (_me != null && _me.Player != null && _me.Player.Owner) return true;

			if (Object_Mapper.FindObjectOfType<Speech_Error_Notification>() != null) {
				Object_Mapper.FindObjectOfType<Speech_Error_Notification>().DestroyMe();
			}

			return false;
		}

		public void PlayQuestionVoice(Action<AudioClip> action) {
			_gameMode.PlayQuestionVoice(action);
		}

		public bool IsUpgradeAllowed() {
			// Upgrades are refused during a roadblock and between rounds, each time replacing any
			// open notification with the same prompt.
			if (_baseRoadblockManager.Roadblock) {
				if (Object_Mapper.FindObjectOfType<Speech_Error_Notification>() != null) {
					Object_Mapper.FindObjectOfType<Speech_Error_Notification>().DestroyMe();
				}

				UI_Manager.Instance.GetPrompt<Speech_Error_Notification>(n => { n.SetupMessage("הפעילו את השדרוג בזמן שאלה", 2); });

				return false;
			}

			if (_roundEnded) {
				if (Object_Mapper.FindObjectOfType<Speech_Error_Notification>() != null) {
					Object_Mapper.FindObjectOfType<Speech_Error_Notification>().DestroyMe();
				}

				UI_Manager.Instance.GetPrompt<Speech_Error_Notification>(n => { n.SetupMessage("הפעילו את השדרוג בזמן שאלה", 2); });

				return false;
			}

			return true;
		}

		public bool SkipIfTutorialMode() {
			// The result is the TutorialMode flag as read after SkipTutorial has run.
			if (_tutorialModeManager.TutorialMode) {
				_tutorialModeManager.SkipTutorial();
			}

			return _tutorialModeManager.TutorialMode;
		}

		public void StopRecording() {
			// Tells the recording button that time is up.
			_recordingButton.TimesUp();
		}

		public void SetRelevantAnswer(string info) {
			_gameMode.PicturesSetRelevantAnswer(info);
		}

		#endregion
	}
}
