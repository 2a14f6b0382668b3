/*
 * Runs the client side of a multiplayer trivia road game. It routes server extension responses by
 * command name to handlers, watches room variables for fuel, distance, player positions and
 * power-ups, and passes the results to the Trivia_Board, which does the drawing. Outgoing traffic
 * goes through Comm.Get.SendExtension under ExtensionName: a "ready" signal, one answer per round,
 * power-up requests, a roadblock start and an exit request. Answering is gated by _answerSent,
 * which starts true, is cleared half a second after each round arrives, and is set again when an
 * answer goes out. Once _gameEnded is set, answers, power-ups and status updates are dropped, and
 * queued Executor work is cleared on disable and on exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Assets.Code.Auxiliary;
using Assets.Code.Games._Common;
using Assets.Code.Games.Trivia;
using Assets.Code.Games.Trivia.Game_Modes;
using Assets.Code.Managers;
using Assets.Code.Network;
using Assets.Code.UI;
using Assets.Code.UI.Prompts;
using Code.Games.Trivia;
using LitJson;
using RTLTMPro;
using SmartFoxClientAPI.Data;
using UnityEngine;

namespace Assets.Code.Games.trivia
{
    /// <summary>
    /// Scene component holding the trivia session state for the local player; the serialized mode
    /// managers are the candidates SelectedTopic chooses from for _gameMode.
    /// </summary>
    public class Game_Logic_Trivia : Game_Logic_Base
    {
        /// <summary>
        /// Most handlers below end in a call on this board, which shows every visual change.
        /// </summary>
        [SerializeField] private Trivia_Board _board;

        [SerializeField] private Chats_List_Panel _chatList;

        /// <summary>
        /// Checked two seconds after Start: if this label is inactive, the driver is treated as
        /// gone and the game ends.
        /// </summary>
        [SerializeField] private RTLTextMeshPro _driversName;

        [SerializeField] private Picture_Mode_Manager _pictureModeManager;
        [SerializeField] private Four_Answers_Mode_Manager _fourAnswersModeManager;
        [SerializeField] private Two_Answers_Mode_Manager _twoAnswersModeManager;
        [SerializeField] private Tutorial_Mode_Manager _tutorialModeManager;
        [SerializeField] private London_Manager _londonManager;

        /// <summary>
        /// Handed to the board in Awake, so the board holds this same dictionary object rather than
        /// a copy.
        /// </summary>
        public Dictionary<int, Player> PlayersList;
        
        /// <summary>
        /// True while no answer may be sent. It is set in Start and by each outgoing answer, and
        /// cleared half a second after a round begins or when the server reports no suitable
        /// answer.
        /// </summary>
        private bool _answerSent;
        /// <summary>
        /// Last distance read from the "km" room variable.
        /// </summary>
        private int _kmAccumilated;
        /// <summary>
        /// Coins as last reported by a checkpoint packet, which replaces the value rather than
        /// adding to it, or 1000000 after a win; whether it is zero decides which leave prompt
        /// appears.
        /// </summary>
        private int _coinsAccumilated;
        private IGameMode _gameMode;

        /// <summary>
        /// Set by GameEnded and ExitMidGame; once true, answers, power-ups and further status
        /// packets are dropped.
        /// </summary>
        private bool _gameEnded;
        /// <summary>
        /// Set when the server's start command arrives; before that, ExitMidGame leaves at once
        /// without waiting for a summary.
        /// </summary>
        private bool _gameStarted;

        /// <summary>
        /// Codes carried in the "info" field of an "endGame" status; UpdateStatus switches on them,
        /// and a code without a case only ends the game.
        /// </summary>
        private const int MSG_USER_IS_NOT_PARTICIPATING = 1;
        private const int MSG_USER_EXIT = 2;
        private const int MSG_OWNER_EXIT = 3;
        private const int MSG_OWNER_ACTIVATE_UPGRADE = 4;
        private const int MSG_ROADBLOCK_INCORRECT = 5;
        private const int MSG_WIN = 6;
        private const int MSG_NO_FUEL = 7;
        private const int MSG_QUIZ_TIMEOUT = 8;
        private const int MSG_GENERAL_ERROR = 10;

        /// <summary>
        /// Compared against the status as strings, so a status of "13" or "14" selects these
        /// branches.
        /// </summary>
        private const int NO_SUITABLE_ANSWER_FOUND = 13;
        private const int ANSWER_FOUND = 14;

        /// <summary>
        /// Server command names; the incoming ones are keys in InitializeHandlers, while
        /// SEND_UPGRADE, ANSWER and START_ROADBLOCK name outgoing requests.
        /// </summary>
        private const string SEND_UPGRADE = "activateUpgrade";
        private const string STATUS = "status";
        private const string RESULTS = "results";
        private const string TURN = "turn";
        private const string UP_5050 = "up_5050";
        private const string ANSWER = "answer";
        private const string REACHED_CHECKPOINT = "checkpoint";
        private const string ROADBLOCK_QUESTION = "roadblock";
        private const string WIN = "winPrize";
        private const string START = "start";
        private const string MESSAGE_FROM_SERVER = "msg";
        private const string CHART_UPDATE = "chart";
        private const string START_INTRO = "startIntro";
        private const string RANK = "rank";
        private const string SUMMARY = "sum";
        private const string FUTURE_QUESTIONS = "PQ";
        private const string ROADBLOCK_TRANSMIT = "qul";
        private const string EXTRA_TIME = "answerWait";
        private const string START_ROADBLOCK = "startRoadblock";

        private bool _recievedPrize; 
        /// <summary>
        /// Cleared by EndIntro the first time a round begins, so the board's intro is ended only
        /// once.
        /// </summary>
        private bool _isIntro = true;
        /// <summary>
        /// Set when the player leaves mid-game. It makes GameSummary show the summary at once and
        /// makes UpdateStatus skip its endGame handling.
        /// </summary>
        private bool _endedMidGame;
        /// <summary>
        /// Set by any roadblock packet and cleared at the next checkpoint, which then plays the
        /// roadblock-passed end transition.
        /// </summary>
        private bool _roadblockOn;
        /// <summary>
        /// Set once GameSummary has shown the summary, so CheckForSummary does not show it a second
        /// time.
        /// </summary>
        private bool _summaryShown;
        private Ad_Type _adType;

        public bool AnswerSent => _answerSent;

        /// <summary>
        /// Runs before Start, so the board has the players dictionary before Start enables it.
        /// </summary>
        private void Awake()
        {
            _board.PlayersList = PlayersList;
        }

        private void Start()
        {
            // The board and chat are enabled here, after Awake has given the board its players
            // list.
            _board.GetComponent<Trivia_Board>().enabled = true;
            _chatList.enabled = true;
            
            // If the Game_Manager already holds a round received before this scene started, that
            // stored round is replayed through BeginRound and the manager unsubscribes from
            // responses; IntroStarted is reset in either case.
            if (Object_Mapper.FindObjectOfType<Game_Manager>().IntroStarted)
            {
                if (Object_Mapper.FindObjectOfType<Game_Manager>().RoundObject != null)
                {
                    BeginRound(Object_Mapper.FindObjectOfType<Game_Manager>().RoundObject);
                    Object_Mapper.FindObjectOfType<Game_Manager>().UnsubscribeFromResponses();
                }

                Object_Mapper.FindObjectOfType<Game_Manager>().IntroStarted = false;
            }
            
            // Until the start command has arrived, the intro plays and the two-second driver check
            // is scheduled.
            if (!_gameStarted)
            {
                _board.PlayIntro();
                StartCoroutine(CheckDriverExistance());
            }
            
            // Answers stay blocked until the first round's WaitForTransitionEnd clears this flag.
            _answerSent = true;
            // Tells the server this client is ready; StartGame sends the same signal again when
            // the start command arrives.
            SignalReady();
            
            // The fuel meter is seeded from the room variable when it is a non-empty string, e.g.
            // "75" queues a meter update with 75f.
            if (Comm.Get.CurrentRoom.GetVariable("fuel") is string fuel && !fuel.Equals(string.Empty))
            {
                Executor.QueueExecution(_board.UpdateBoardFuelMeter, float.Parse(fuel));
            }
        }

        /// <summary>
        /// Regaining focus or resuming from pause rechecks the room status, in case the server
        /// ended the game in the meantime.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus)
            {
                CheckIfGameEnded();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                CheckIfGameEnded();
            }
        }

        private void CheckIfGameEnded()
        {
            // The _gameEnded guard keeps the intro end, idle-loss screen and end handling from
            // running twice.
            if (Comm.Get.CurrentRoom.GetVariable(STATUS) is string status && status.Equals("ended") && !_gameEnded)
            {
                EndIntro();
                _board.LostIdle();
                GameEnded();
            }
        }

        private IEnumerator CheckDriverExistance()
        {
            yield return new WaitForSeconds(2f);
            
            if (!_driversName.gameObject.activeInHierarchy)
            {
                // The prompt is queued on Executor.ExecutionQueueEmpty instead of being started
                // here.
                Action showDriverExitPrompt = (() =>
                {
                    StartCoroutine(ShowDriverLeftMessage());
                });
                
                Executor.ExecutionQueueEmpty.Enqueue(showDriverExitPrompt);
            }
        }

        private void SignalReady()
        {
            Comm.Get.SendExtension("ready", null, ExtensionName);
        }

        /// <summary>
        /// Room-variable, connection-loss and user-leave events are subscribed here and
        /// unsubscribed in OnDisable with the same methods, so each subscription has a matching
        /// removal.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            
            Comm.Get.OnRoomVariablesUpdateEvent += OnRoomVariablesUpdate;
            Comm.Get.OnConnectionLostEvent += OnConnectionLost;
            Comm.Get.OnUserLeaveRoomEvent += OnUserLeaveRoom;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            Comm.Get.OnRoomVariablesUpdateEvent -= OnRoomVariablesUpdate;
            Comm.Get.OnConnectionLostEvent -= OnConnectionLost;
            Comm.Get.OnUserLeaveRoomEvent -= OnUserLeaveRoom;

            // Drops any board updates still queued, so none of them run after the component is
            // disabled.
            Executor.Clear();
        }

        /// <summary>
        /// Maps each server command name to its handler; every handler receives the raw payload and
        /// casts it to JsonData itself.
        /// </summary>
        public override void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, Action<object>>
            {
                {STATUS, UpdateStatus},
                {RESULTS, UpdateRoundResults},
                {TURN, BeginRound},
                {UP_5050, SetHalfAnswers},
                {REACHED_CHECKPOINT, CheckpointReached},
                {ROADBLOCK_QUESTION, ShowRoadBlock},
                {WIN, GameWon},
                {START, StartGame},
                {MESSAGE_FROM_SERVER, GetMessage},
                {CHART_UPDATE, UpdateChart},
                {START_INTRO, StartIntro},
                {RANK, ShowRank},
                {SUMMARY, GameSummary},
                {FUTURE_QUESTIONS, FutureQuestions},
                {ROADBLOCK_TRANSMIT, RoadblockTransmit},
                {EXTRA_TIME, ExtraTimeNewYork}
            };
        }

        /// <summary>
        /// Ignores payloads that are not JsonData; the content is never read, so only the packet's
        /// arrival matters.
        /// </summary>
        private void ExtraTimeNewYork(object jsonDataObject)
        {
            var packet = jsonDataObject as JsonData;

            if (packet == null)
                return;

            _board.ExtraTimeAdded();
        }

        private void FutureQuestions(object jsonDataObject)
        {
            var packet = jsonDataObject as JsonData;

            if (packet == null)
                return;

            // Field "l" is serialized back to JSON, unescaped with Regex.Unescape and parsed
            // again, so a list sent as escaped text becomes a JSON structure.
            var futureQuestions = JsonMapper.ToObject(new JsonReader(Regex.Unescape(packet["l"].ToJson())));
            // Any non-null "n" sets the second flag passed to Asset_Player.SetData.
            var isCurrentQuestionEnough = packet["n"] != null;
               
            Object_Mapper.FindObjectOfType<Asset_Player>().SetData(futureQuestions, isCurrentQuestionEnough);
        }

        /// <summary>
        /// Stores the player's rank parsed from the "rank" field; a missing field or a non-JsonData
        /// payload leaves the rank unchanged.
        /// </summary>
        private void ShowRank(object jsonDataObject)
        {
            var ans = jsonDataObject as JsonData;

            if (ans != null && ans[RANK] != null)
            {
                Globals.Player.Myself._rank = int.Parse(ans[RANK].ToString());
            }
        }

        /// <summary>
        /// Reads end-of-game totals, with each missing field defaulting to 0 except "m", which
        /// defaults to 1.
        /// </summary>
        private void GameSummary(object jsonDataObject)
        {
            var packet = jsonDataObject as JsonData;

            if (packet != null)
            {
                var coins = packet["c"] != null ? (int) packet["c"] : 0;
                var kms = packet["st"] != null ? (int) packet["st"] : 0;
                var streak = packet["m"] != null ? (int) packet["m"] : 1;
                var correctedSequentially = packet["sa"] != null ? (int) packet["sa"] : 0;
                var bonus = packet["b"] != null ? (int) packet["b"] : 0;
                var highestStreak = packet["hs"] != null ? (int) packet["hs"] : 0;
                var maxCombo = packet["mc"] != null ? (int) packet["mc"] : 0;

                // Coins plus bonus are added to the player's global total, e.g. c=120 and b=30 add
                // 150.
                Globals.Player.Myself._coinsAccumilated += (bonus + coins);
                    
                var endGameData = new End_Game_Data(kms, correctedSequentially, coins, maxCombo, highestStreak, bonus,
                    streak, _gameMode.GetGameType());
                
                _board.SetEndGameData(endGameData);

                // A free-games count, when present, is stored only for the London or NewYork game
                // types; any other type drops it.
                if (packet["f"] != null)
                {
                    var freeGames = (int)packet["f"];

                    if ((int)_gameMode.GetGameType() == (int)Game_Type.London)
                    {
                        Globals.Player.Myself._freeGamesLondon = freeGames;
                    }
                    else if (_gameMode.GetGameType() == Game_Type.NewYork)
                    {
                        Globals.Player.Myself._freeGamesNewYork = freeGames;
                    }
                }

                Globals.ShowGameFeedback = true;

                // When the player left mid-game, the summary is shown here, and _summaryShown
                // stops CheckForSummary from showing it again.
                if (_endedMidGame)
                {
                    _summaryShown = true;
                    _board.EndGameSummary();
                }
            }
        }

        private void OnConnectionLost()
        {
            // Connection loss is queued on Executor.ExecutionQueueEmpty; the queued call only
            // marks the game ended and does not leave the scene.
            Executor.ExecutionQueueEmpty.Enqueue(ShowLostConnectionMessage);
        }

        private void ShowLostConnectionMessage()
        {
            GameEnded();
        }

        /// <summary>
        /// Registered for START_INTRO but takes no action; the intro is driven from Start and
        /// EndIntro.
        /// </summary>
        private void StartIntro(object jsonDataObject)
        {
        }

        private void UpdateChart(object jsonDataObject)
        {
            var ans = jsonDataObject as JsonData;

            // Field "pos" is a comma-separated string whose first item is the chart position, e.g.
            // "12,40" stores 12.
            if (ans != null && ans["pos"] != null)
            {
                var str = ans["pos"].ToString();
                var separator = new char[] {','};
                var data = str.Split(separator);

                Globals.Player.Myself._chartPosition = int.Parse(data[0]);

                // Then sets ChartUp and RefreshLeaderboard on the Game_Manager.
                Object_Mapper.FindObjectOfType<Game_Manager>().ChartUp = true;
                Object_Mapper.FindObjectOfType<Game_Manager>().RefreshLeaderboard = true;
            }
        }

        /// <summary>
        /// Only the "info" values "up_fuel" and "up_nextQ" act; any other value or a missing field
        /// is ignored.
        /// </summary>
        private void GetMessage(object jsonDataObject)
        {
            var packet = jsonDataObject as JsonData;

            if (packet == null)
                return;

            var command = packet["info"];
            string userMessageFromPacket = null;

            if (command != null)
                userMessageFromPacket = (string) packet["info"];

            if (userMessageFromPacket != null)
            {
                if (userMessageFromPacket.Equals("up_fuel"))
                {
                    _board.ExtraFuel();
                }
                else if (userMessageFromPacket.Equals("up_nextQ"))
                {
                    _board.ReplaceQuestion();
                }
            }
        }

        private void CheckpointReached(object jsonDataObject)
        {
            var ans = jsonDataObject as JsonData;

            if (ans == null)
            {
                Debug.LogError($"{DateTime.UtcNow} >> Game Logic Trivia >> CheckpointReached >> Wrong parameter type!");
                return;
            }

            // Needs both "num" and "coins" before doing anything; the coins replace the tally
            // rather than add to it.
            if (ans.Contains("num") && ans.Contains("coins"))
            {
                var checkpointNumber = (int) ans["num"];
                _coinsAccumilated = (int) ans["coins"];

                // A checkpoint reached after a roadblock closes the roadblock transition once and
                // clears the flag.
                if (_roadblockOn)
                {
                    _board.RoadblockPassedEndTransition();
                    _roadblockOn = false;
                }

                _board.SetCheckpointDetails(_coinsAccumilated);
            }
        }

        private void ShowRoadBlock(object jsonDataObject)
        {
            var ans = jsonDataObject as JsonData;

            if (ans == null)
            {
                Debug.LogError(
                    $"{DateTime.UtcNow} >> Game Logic Trivia >> Update Round Results >> Wrong parameter type!");
                return;
            }

            string roadblockStatus = null;
            string roadblockQuestion = null;
            string roadblockAnswer = null;
            string roadblockUpgradeType = null;
            var roadblockIsLast = false;

            if (ans.Contains(STATUS))
                roadblockStatus = (string) ans[STATUS];

            // Status "init" builds a Roadblock_Data from "id", "quiz" and the optional "a",
            // "upgrade" and "last", where "last" counts as true when present; the texts go through
            // ReplaceIllegalChars. Status "d" starts the roadblock on the board.
            if (roadblockStatus != null)
            {
                if (roadblockStatus.Equals("init"))
                {
                    var roadblockId = (int) ans["id"];

                    roadblockQuestion = (string) ans["quiz"];
                    roadblockAnswer = ans["a"] != null ? (string) ans["a"] : null;
                    roadblockUpgradeType = ans["upgrade"] != null ? (string) ans["upgrade"] : null;
                    roadblockIsLast = ans["last"] != null;
                    roadblockQuestion = Util.Text.ReplaceIllegalChars(roadblockQuestion);

                    if (roadblockAnswer != null)
                        roadblockAnswer = Util.Text.ReplaceIllegalChars(roadblockAnswer);

                    var roadblockData = new Roadblock_Data(roadblockId, roadblockQuestion, roadblockAnswer,
                        roadblockUpgradeType, roadblockIsLast);

                    // A "spaceArr" field marks a keyboard roadblock, laid out from that string and
                    // "answerLength".
                    if (ans["spaceArr"] != null)
                    {
                        var spaceArray = (string) ans["spaceArr"];
                        var answerLength = (int) ans["answerLength"];
                        roadblockData.KeyboardRoadblock(spaceArray, answerLength);
                    }

                    _board.UpdateRoadblockQuestion(roadblockData);
                }
                else if (roadblockStatus.Equals("d"))
                {
                    _board.RoadblockStart();
                }
            }

            // Set for every roadblock packet whatever its status, so the next checkpoint ends the
            // roadblock transition.
            _roadblockOn = true;
        }

        /// <summary>
        /// Asks the server to start a roadblock, with "type" fixed to "york".
        /// </summary>
        public void StartRoadblock()
        {
            var hashTable = new Hashtable();
            hashTable["type"] = "york";

            Comm.Get.SendExtension(START_ROADBLOCK, hashTable, ExtensionName);
        }

        /// <summary>
        /// Sends ready again and sets up the board; once _gameStarted is set, ExitMidGame waits for
        /// a summary.
        /// </summary>
        private void StartGame(object obj)
        {
            SignalReady();
            _board.SetupFaces();
            _board.SetGame();
            _gameStarted = true;
        }

        private void OnUserLeaveRoom(int roomid, int userid, string username)
        {
            try
            {
                // Leaves from the lobby room are ignored; for any other room, the board's
                // RemoveUser is queued with the leaver's id and name.
                if (roomid != Comm.Get.LobbyRoom.GetId())
                {
                    Executor.QueueExecution(_board.RemoveUser, new User_Left(userid, username));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// The London extension uses the London manager whatever the topic. Otherwise -1 picks the
        /// tutorial, and Jeprody reuses the two-answer manager under its own game name. An id
        /// matching no case leaves _gameMode as it was before the board is set up with it.
        /// </summary>
        public void SelectedTopic(int currentTopicId)
        {
            if (ExtensionName.Equals("extTriviaLondon"))
            {
                _gameMode = _londonManager;
            }
            else
            {
                switch (currentTopicId)
                {
                    case -1:
                        _gameMode = _tutorialModeManager;
                        break;
                    case (int) Game_Name.Pictures:
                        _gameMode = _pictureModeManager;
                        _gameMode.SetGameName(Game_Name.Pictures);
                        break;
                    case (int) Game_Name.Two_Answers:
                        _gameMode = _twoAnswersModeManager;
                        _gameMode.SetGameName(Game_Name.Two_Answers);
                        break;
                    case (int) Game_Name.Four_Answers:
                        _gameMode = _fourAnswersModeManager;
                        _gameMode.SetGameName(Game_Name.Four_Answers);
                        break;
                    case (int) Game_Name.Jeprody:
                        _gameMode = _twoAnswersModeManager;
                        _gameMode.SetGameName(Game_Name.Jeprody);
                        break;
                }
            }

            _board.SetupBoard(_gameMode);
        }

        /// <summary>
        /// Ends at once if the game has already ended, so the driver prompt appears only once; both
        /// prompt actions return to the lobby through BackToLobbyUnfinishedGame.
        /// </summary>
        private IEnumerator ShowDriverLeftMessage()
        {
            if (_gameEnded)
            {
                yield break;
            }
            
            yield return new WaitForSeconds(.5f);
            
            UI_Manager.Instance.GetPrompt<Prompt_Accept>((n =>
            {
                n.Setup("המשחק נגמר מכיוון שהנהג \n עזב את המשחק", BackToLobbyUnfinishedGame, BackToLobbyUnfinishedGame, null, false, false);
            }));
            
            Sound_Manager.Instance.StopAllSounds();
                
            GameEnded();
        }

        /// <summary>
        /// Leaves with updateProgress set to false.
        /// </summary>
        public void BackToLobbyUnfinishedGame()
        {
            ExitGame(false);
        }
        
        /// <summary>
        /// Tutorial mode is handled by the board's own check. A solo player with no coins exits
        /// straight away; otherwise a leave prompt is shown, its text chosen by player count and by
        /// whether any coins were earned, in Hebrew or English.
        /// </summary>
        public void LeaveTheGame()
        {
            if(_board.SkipIfTutorialMode())
                return;
            
            var message = "";

            if (_board.PlayersList.Count == 1)
            {
                if (_coinsAccumilated == 0)
                {
                    ExitMidGame();
                    return;
                }
                message = Util.IsGameHebrewLanguage()
                    ? "יש עוד מלא מטבעות לצבור!\nאולי תישארו עוד קצת?"
                    : "There's more coins to earn\nMaybe stay longer?";
            }
            else
            {
                if (_coinsAccumilated == 0)
                {
                    message = Util.IsGameHebrewLanguage()
                        ? "הכיף רק התחיל, שווה להישאר\nחלק מהקבוצה ולהרוויח בגדול!"
                        : "The fun just began\nStay and earn more coins!";
                }
                else
                {
                    message = Util.IsGameHebrewLanguage()
                        ? "חכו רגע, שווה להישאר! אתם יכולים להוביל את הקבוצה ולהרוויח עוד מלא מטבעות!"
                        : "Before you leave, There's still more coins to earn!";
                }
            }

            UI_Manager.Instance.GetPrompt<Prompt_Game_Leave>((n =>
            {
                n.SetupPopup(message);

            }));
        }

        /// <summary>
        /// Leaves with the default arguments, updateProgress true and room "l".
        /// </summary>
        public void BackToLobbyFinishedGame()
        {
            ExitGame();
        }

        private void UpdateStatus(object jsonDataObject)
        {
            var ans = jsonDataObject as JsonData;

            if (ans == null)
            {
                Debug.LogError(
                    $"{DateTime.UtcNow} >> Game Logic Trivia >> Update Round Results >> Wrong parameter type!");
                return;
            }

            // The room's "km" variable is read first, falling back to 0 when it is missing or not
            // numeric; the no-fuel screen uses it. Once the game has ended, no status is handled.
            var gameState = (string) ans[STATUS];
            var totalKm = 0;
            var roomVariablesHash = (string) Comm.Get.CurrentRoom.GetVariable("km");

            if (roomVariablesHash != null)
                int.TryParse(roomVariablesHash, out totalKm);

            if (_gameEnded)
                return;

            // An "endGame" status picks the end screen from the "info" code, stops the theme and
            // ends the game. It is skipped if the player already left mid-game, and
            // MSG_ROADBLOCK_INCORRECT shows a failure only in London games.
            if (gameState.Equals("endGame"))
            {
                if (_endedMidGame)
                    return;
                
                var infoPacket = int.Parse(ans["info"].ToString());

                switch (infoPacket)
                {
                    case MSG_USER_IS_NOT_PARTICIPATING:
                        _board.LostIdle();
                        break;
                    case MSG_OWNER_EXIT:
                        StartCoroutine(ShowDriverLeftMessage());
                        break;
                    case MSG_ROADBLOCK_INCORRECT:
                        if ((int) _gameMode.GetGameType() == (int) Game_Type.London)
                        {
                            _board.RoadBlockFailed(false);
                        }

                        break;
                    case MSG_NO_FUEL:
                        _board.NoFuel(_coinsAccumilated, totalKm);
                        break;
                    case MSG_QUIZ_TIMEOUT:
                        _board.MillionFailedIdle();
                        break;
                    case MSG_GENERAL_ERROR:
                        Debug.LogError("Unexpected Error message - maybe there's not enough question in database?");
                        _board.LostError();
                        break;
                }

                Sound_Manager.Instance.StopTheme();

                GameEnded();
            }
            else if (gameState.Equals("answerRoadblockCorrect"))
            {
                _board.RoadblockPassed(false);
            }
            else if (gameState.Equals("answerRoadblockIncorrect"))
            {
                // The optional "info" string is passed to the board as a hint along with the
                // failure.
                var hintString = ans["info"] != null ? (string)ans["info"] : null;
                
                _board.RoadBlockFailed(false, hintString);
            }
            else if (gameState.Equals("answerRoadblockCorrectAll"))
            {
                _board.RoadblockPassed(true);
            }
            else if (gameState.Equals("answerRoadblockIncorrectAll"))
            {
                _board.RoadBlockFailed(false);
            }
            else if (gameState.Equals("quizTimeout"))
            {
                _board.RoadBlockFailed(false);
            }
            else if (gameState.Equals("noFuel"))
            {
                _board.RoadBlockFailed(false);
                GameEnded();
            }
            else if (gameState.Equals(NO_SUITABLE_ANSWER_FOUND.ToString()))
            {
                _answerSent = false;
                _board.NoSuitableAnswerFound();
            }
            else if (gameState.Equals(ANSWER_FOUND.ToString()))
            {
                var answer = Int32.Parse(ans["info"].ToString());
                var difficulty = Int32.Parse(ans["d"].ToString());

                _board.HighlightAnswer(answer, difficulty);
            }
            else if (gameState.Equals("15"))
            {
                var info = int.Parse(ans["info"].ToString());

                if (info == 1)
                {
                    _board.RoadblockRetry();
                }
                else if (info == 2)
                {
                    _board.MillionFailedIncorrect();
                }
            }
            else if (gameState.Equals("16"))
            {
                var result = ans["info"] != null ? (string)ans["info"] : null;

                if (result != null) 
                    _board.SetRelevantAnswer(result);
            }
        }

        /// <summary>
        /// Public entry for text answers. A recording time above zero is sent as "t", so the
        /// default of -1 leaves it out.
        /// </summary>
        public void SendAnswer(string answers, int recordingTime = -1)
        {
            SendAnswerExt(answers, recordingTime);
        }

        private void SendAnswerExt(string answers, int recordingTime = -1)
        {
            Hashtable hashData = new Hashtable {
                { "a", answers }
            };

            if (recordingTime > 0)
            {
                hashData.Add("t", recordingTime);
            }
            
            SendAnswer(hashData);
        }
        
        public void SendChatAnswer(int answerNumber)
        {
            // Chat answers from PRE1 to PRE4 are first broadcast to the chat, then rebased so PRE1
            // becomes 1 and each value above it keeps its distance, e.g. PRE1 + 2 becomes 3.
            // Numbers outside that range are sent unchanged as "num".
            if (answerNumber >= (int) Chat_Answers.PRE1 && answerNumber <= (int) Chat_Answers.PRE4)
            {
                _chatList.SendAnswerToPlayers(answerNumber.ToString());
                answerNumber -= (int) Chat_Answers.PRE1 - 1;
            }

            var hashData = new Hashtable
            {
                {"num", answerNumber}
            };
            
            SendAnswer(hashData);
        }

        /// <summary>
        /// Single send point for answers. The call is dropped if an answer is already out or the
        /// game has ended; otherwise the flag is set before sending, so a second call in the same
        /// round is ignored.
        /// </summary>
        private void SendAnswer(Hashtable vars)
        {
            if (_answerSent || _gameEnded)
                return;
            
            _answerSent = true;
            Comm.Get.SendExtension(ANSWER, vars, ExtensionName);
        }

        /// <summary>
        /// Only the upgrade owner may use power-ups; anyone else gets a short Hebrew notice. The
        /// request is also dropped if the board disallows upgrades, the game has ended, an answer
        /// is already sent, or fuel is requested while the tank is full.
        /// </summary>
        public void SendPowerup(string powerupCommand)
        {
            if (!_board.IsUpgradeOwner())
            {
                UI_Manager.Instance.GetPrompt<Speech_Error_Notification>(n =>
                {
                    n.SetupMessage("שדרוגים מופעלים רק ע\"י הנהג", 2);
                });
                return;
            }

            if(!_board.IsUpgradeAllowed())
                return;

            if (_gameEnded || _answerSent)
                return;

            if (powerupCommand.Equals("up_fuel") && _board.isFuelMaxedOut())
                return;

            var hashData = new Hashtable
            {
                {"upgrade", powerupCommand}
            };
            
            Comm.Get.SendExtension(SEND_UPGRADE, hashData, ExtensionName);
        }

        /// <summary>
        /// Hands the whole results packet to the board to close the round.
        /// </summary>
        private void UpdateRoundResults(object jsonDataObject)
        {
            var ans = jsonDataObject as JsonData;

            if (ans == null)
            {
                Debug.LogError(
                    $"{DateTime.UtcNow} >> Game Logic Trivia >> Update Round Results >> Wrong parameter type!");
                return;
            }

            _board.EndRound(ans);
        }

        private enum Ad_Type
        {
            Lost,
            Won,
            Million
        }

        /// <summary>
        /// Ignores updates for other rooms. Each changed entry's value is read as a bool flag: fuel
        /// and km need it to be true and are queued as meter updates, playersPos is queued
        /// regardless of the flag, and a power-up key with a true flag enables that power-up.
        /// </summary>
        private void OnRoomVariablesUpdate(Room room, Hashtable changedvars)
        {
            if (room == null || changedvars == null)
            {
                Debug.LogError("Parameter mismatch! User = " + room + " | Variables = " + changedvars);
                return;
            }

            if (room.GetId() != Comm.Get.CurrentRoom.GetId())
                return;

            foreach (DictionaryEntry de in changedvars)
            {
                var powerupArray = new[] {UP_5050, "up_fuel", "up_nextQ"};
                var variableKey = (string)de.Key;
                var variableChanged = (bool)de.Value;

                if (variableKey.Equals("fuel") && variableChanged)
                {
                    var fuel = (string)room.GetVariable("fuel");
                    Executor.QueueExecution(_board.UpdateBoardFuelMeter, float.Parse(fuel));
                    // Moves on to the next changed variable, so km, position and power-up changes
                    // in the same batch are still applied.
                    continue;
                }

                if (variableKey.Equals("km") && variableChanged)
                {
                    // The km value is stored as an int and also passed to the board as the raw
                    // string.
                    _kmAccumilated = Int32.Parse(room.GetVariable("km").ToString());
                    Executor.QueueExecution(_board.UpdateBoardKmMeter,
                        (string) room.GetVariable("km"));
                    continue;
                }

                if (variableKey.Equals("playersPos"))
                {
                    var playersPos = (string) room.GetVariable("playersPos");
                    Executor.QueueExecution(HideUser, playersPos);
                }

                foreach (var powerupKey in powerupArray)
                {
                    if (variableKey.Equals(powerupKey) && variableChanged)
                    {
                        Executor.QueueExecution(_board.EnablePowerup, powerupKey);
                    }
                }
            }
        }
        
        private void RoadblockTransmit(object jsonDataObject)
        {
            var ans = jsonDataObject as JsonData;

            if (ans == null)
            {
                Debug.LogError($"{DateTime.UtcNow} >> Game Logic Trivia >> RoadblockTransmit >> Wrong parameter type!");
                return;
            }

            string index = null;

            // A non-null "l" string is passed to the board as the roadblock answer change.
            if (ans["l"] != null)
            {
                index = (string) ans["l"];
                _board.ChangeRoadblockAnswer(index);
            }
        }

        /// <summary>
        /// Parses a "|"-separated list of "id,position" pairs, e.g. "3,1|5,0" gives {3:1, 5:0}. A
        /// pair that is short, not numeric or repeats an id is reported through Exceptions_Handler
        /// and skipped, and the rest still reach the board.
        /// </summary>
        private void HideUser(object playerPos)
        {
            var splitRoomArray = new[] {'|'};
            var splitPlayerData = new[] {','};

            var splitData = ((string) playerPos).Split(splitRoomArray);
            var newPlayers = new Dictionary<int, int>();

            foreach (var s in splitData)
            {
                var playersPos = s.Split(splitPlayerData);
                
                try
                {
                    newPlayers.Add(int.Parse(playersPos[0]),
                        int.Parse(playersPos[1]));
                }
                catch (Exception e)
                {
                    Exceptions_Handler.Instance.SendInitiatedReportForObservation("Game_Logic_Trivia", "HideUser", "HideUser: with params: playerDetails[0]= " + playersPos[0] + " playerDetails[1]" + (playersPos.Length > 1 ? playersPos[1] : string.Empty), this);
                }
                
            }

            _board.HideUser(newPlayers);
        }

        /// <summary>
        /// Clears _answerSent half a second after a round begins, so answers reach the server only
        /// after that delay.
        /// </summary>
        private IEnumerator WaitForTransitionEnd()
        {
            yield return new WaitForSeconds(.5f);
            _answerSent = false;
        }

        /// <summary>
        /// Starts the delay that reopens answering, ends the intro on the first round, then gives
        /// the round data to the board.
        /// </summary>
        private void BeginRound(object jsonDataObject)
        {
            var ans = jsonDataObject as JsonData;

            if (ans == null)
            {
                Debug.LogError($"{DateTime.UtcNow} >> Game Logic Trivia >> Begin Round >> Wrong parameter type!");
                return;
            }

            StartCoroutine(WaitForTransitionEnd());

            if (_isIntro)
            {
                EndIntro();
            }

            _board.UpdateBoard(ans);
        }

        private void EndIntro()
        {
            _board.EndIntro();
            _isIntro = false;
        }

        private void SetHalfAnswers(object jsonDataObject)
        {
            var ans = jsonDataObject as JsonData;

            if (ans == null)
            {
                Debug.LogError($"{DateTime.UtcNow} >> Trivia Game Logic >> Set Answer >> Wrong Parameter Type! " + jsonDataObject.GetType()
                    .ToString());
                return;
            }

            // Field "removeAnswers" is a comma-separated list of answer indices, e.g. "1,3"
            // becomes [1, 3], which the board removes.
            var answersToRemove = ((string) ans["removeAnswers"]).Split(',');
            var answers = new int[answersToRemove.Length];
            
            for (var i = 0; i < answersToRemove.Length; i++)
            {
                answers[i] = Int32.Parse(answersToRemove[i]);
            }

            _board.Halve(answers);
        }

        /// <summary>
        /// Restarts the app through Scene_Traversal.
        /// </summary>
        private void Relogin()
        {
            Object_Mapper.FindObjectOfType<Scene_Traversal>().RestartApp();
        }

        /// <summary>
        /// A win sets the coin tally to 1000000, shows the win and ends the game; the payload is
        /// not read.
        /// </summary>
        private void GameWon(object jsonDataObject)
        {
            _coinsAccumilated = 1000000;

            _board.WinGame();
            GameEnded();
        }

        /// <summary>
        /// Marks the game ended and removes the exit button but stays in the scene; leaving happens
        /// only through ExitGame.
        /// </summary>
        private void GameEnded()
        {
            _gameEnded = true;
            _board.RemoveExitButton();
        }

        /// <summary>
        /// Before the start command there is nothing to summarize, so the scene is left at once.
        /// Otherwise both end flags are set, the server is told through Globals.CurrentExtension,
        /// and CheckForSummary waits for the summary packet.
        /// </summary>
        public void ExitMidGame()
        {
            if (!_gameStarted)
            {
                ExitGame();
                return;
            }
            
            _endedMidGame = true;
            _gameEnded = true;
            
            Sound_Manager.Instance.StopAllSounds();

            Comm.Get.SendExtension("exitGame", null, Globals.CurrentExtension);
            
            StartCoroutine(CheckForSummary());
        }

        /// <summary>
        /// Shows the summary after two seconds unless GameSummary has already done so.
        /// </summary>
        private IEnumerator CheckForSummary()
        {
            yield return new WaitForSeconds(2f);

            if (_summaryShown)
                yield break;
            
            _board.EndGameSummary();
        }

        /// <summary>
        /// Stops sound, drops queued work, lifts the room suspension and moves to the target room,
        /// "l" by default.
        /// </summary>
        public override void ExitGame(bool updateProgress = true, string room = "l")
        {
            Sound_Manager.Instance.StopAllSounds();
            
            Executor.Clear();
            
            Object_Mapper.FindObjectOfType<Room_Manager>().SetSuspension(false);
            Object_Mapper.FindObjectOfType<Scene_Traversal>().GoTo(room, true, true, true);
        }

        /// <summary>
        /// Sets the extension name used by every outgoing request here and by SelectedTopic's
        /// London check.
        /// </summary>
        public void SetExtension(string extentionName)
        {
            ExtensionName = extentionName;
        }
    }
}
