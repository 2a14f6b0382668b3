/*
 * Runs the pre-game cab screen of a trivia match. On Start it picks the London or New York topic
 * set from the room name, decides whether the local user is the driver or a passenger, seats
 * players from the "playersPos" room variable and checks the room "status" to jump into the game
 * or back out. Server traffic arrives through extension responses in ResponseHandlers, through
 * Comm room events and through room variable updates, and most handlers defer their work through
 * the shared Executor queue. The driver changes topics and starts the match by sending extension
 * commands, while passengers follow the "topic" and "CM" room variables. ProceedToGame hands the
 * extension name, the player dictionary and the topic to Game_Logic_Trivia, then destroys the
 * intro; _driverLeft keeps the driver-left prompt to one showing and returnToLobby stops further
 * status checks.
 */
using Code.Games.Trivia;
using SmartFoxClientAPI.Data;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.Network;
using Assets.Code.UI.Loading_Screen;
using Assets.Code.UI.Prompts;
using Assets.Code.Player;
using Assets.Code.Games.trivia;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Assets.Code.Games.Trivia.Game_Modes {

    public class Trivia_Intro_Logic : MonoBehaviour, IResponse_Handler {
        [SerializeField] TextMeshProUGUI _timer;
        [SerializeField] Image _startButton;
        [SerializeField] GameObject _passangerText;
        [SerializeField] CountdownBar bar;
        [SerializeField] Button[] _newYorkTopicsList;
        [SerializeField] Button[] _londonTopicsList;
        /// <summary>
        /// Points at either _newYorkTopicsList or _londonTopicsList once Start has chosen the city;
        /// it is indexed from 0 while topic ids start at 1.
        /// </summary>
        Button[] topics;
        [SerializeField] Player_Intro[] players;
        /// <summary>
        /// Seated players keyed by user id; created in Start, filled by AddUser, trimmed by
        /// RemovePlayer and handed to the trivia scene in ProceedToGame.
        /// </summary>
        [SerializeField] Dictionary<int, Code.Games.trivia.Player> playersList;
        [SerializeField] Game_Logic_Trivia _triviaScene;
        [SerializeField] GameObject _intro;
        [SerializeField] TextMeshProUGUI _title;
        [SerializeField] GameObject _londonEyeExplanation;
        [SerializeField] GameObject _bigBenExplanation;
        [SerializeField] GameObject _hydeParkExplanation;
        [SerializeField] Sprite _btnRegular;
        [SerializeField] Sprite _btnSelected;
        [SerializeField] GameObject _centrlParkExplanation;
        [SerializeField] GameObject _statueExplanation;
        [SerializeField] GameObject _timesSquareExplanation;
        [SerializeField] GameObject _broadwayExplanation;
        [SerializeField] AudioClip _centralParkFx;
        [SerializeField] AudioClip _wallStreetFx;
        [SerializeField] AudioClip _timesSquareFx;
        [SerializeField] AudioClip _broadwayFx;
        [SerializeField] AudioClip _londonEyeFx;
        [SerializeField] AudioClip _bigBenFx;
        [SerializeField] AudioClip _hydeParkFx;
        [SerializeField] AudioClip _destinationSelected;
        [SerializeField] GameObject _londonTopics;
        [SerializeField] GameObject _newyorkTopics;
        /// <summary>
        /// Set in Start to _patty for New York or _benny for London; plays the voice clip for each
        /// topic that is shown.
        /// </summary>
        Presentor _presentor;
        [SerializeField] Patty _patty;
        [SerializeField] Benny _benny;
        [SerializeField] Image _rank;
        [SerializeField] TextMeshProUGUI _rankText;
        /// <summary>
        /// The explanation panel currently shown; RefreshCanvas also uses it to find the layout
        /// group to rebuild.
        /// </summary>
        GameObject explanation;
        /// <summary>
        /// Server extension that receives setTopic, setLevel and start; Start switches it to the
        /// London extension for London rooms.
        /// </summary>
        string ExtentionName = "extTriviaYork";
        /// <summary>
        /// True when the local user is not the room's driver; passengers get dimmed,
        /// non-interactive topic buttons.
        /// </summary>
        bool isPassenger = false;
        /// <summary>
        /// Set after the first "CM" update so the countdown bar animation is started only once.
        /// </summary>
        bool firstTime = false;
        /// <summary>
        /// _driverLeft keeps the driver-left prompt to a single showing; _musicLoaded stops
        /// LoadTheme from loading the theme again.
        /// </summary>
        bool _driverLeft = false, _musicLoaded = false;
        /// <summary>
        /// Set once the game has ended or the connection is lost; it blocks GameStatus and the
        /// queued switch into the match.
        /// </summary>
        private bool returnToLobby;
        const string STATUS = "status";
        const string START_INTRO = "startIntro";
        const string PATH_ITEMS = "Assets/Prefabs/UI/Items/";
        const string GAME_ENDED = "ended";
        const string GAME_ENDED_LOBBY = "endedLobby";
        const string START = "start";
        const string FUEL = "fuel";
        /// <summary>
        /// Topic id (counted from 1) that the trivia scene receives on start; defaults to 1 in
        /// London and 2 in New York.
        /// </summary>
        int _currentTopicId;
        /// <summary>
        /// Offset between topic ids, which start at 1, and indices into topics, which start at 0.
        /// </summary>
        int _magicNumber = 1;
        #region Response_Handlers

        public bool _autoStart;
        /// <summary>
        /// Becomes true only when AddUser seats a driver; StartGameNow does nothing before that.
        /// </summary>
        private bool _canStartGame = false;
        /// <summary>
        /// Rank used for topic lock checks; SetRank sets it to 6 for admin users and otherwise to
        /// the driver's "r" variable.
        /// </summary>
        private int _driversRank = 1;
        /// <summary>
        /// Selects which explanation set ShowTopicDetails uses.
        /// </summary>
        private Boolean _isLondon;


        public Dictionary<string, Action<object>> ResponseHandlers { get; set; }

        /// <summary>
        /// Maps the "startIntro" response to ProceedToGame(object) and "status" to UpdateStatus; it
        /// must be built before SubscribeToResponses.
        /// </summary>
        public void InitializeHandlers() {
            ResponseHandlers = new Dictionary<string, Action<object>>() { {"startIntro", ProceedToGame},
                                                                            {"status", UpdateStatus}                                                                          
                                                                               
            };
        }

        public void SubscribeToResponses() {
            Extension_Responder.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses() {
            Extension_Responder.Instance.Unsubscribe(this);
        }

        #endregion

        /// <summary>
        /// Builds the handler table before subscribing so the dictionary exists when responses are
        /// routed here, then hooks the Comm events and resumes the Executor queue.
        /// </summary>
        private void OnEnable() {
            InitializeHandlers();

            Comm.Get.OnConnectionLostEvent += OnConnectionLost;
            Comm.Get.OnUserEnterRoomEvent += OnJoinedRoom;
            Comm.Get.OnRoomLeftEvent += OnRoomLeft;
            Comm.Get.OnUserLeaveRoomEvent += OnUserLeaveRoom;
            Comm.Get.OnRoomVariablesUpdateEvent += OnRoomVariablesUpdate;
            SubscribeToResponses();
            Executor.Resume();
        }

        private void OnDisable() {
            DisableAfterDriverLeft();
        }

        /// <summary>
        /// Stops the theme and detaches every Comm and response subscription. OnDisable and
        /// ShowDriverLeftMessage both call it, so the intro stops reacting to server traffic once
        /// the driver has gone, even while the object is still active.
        /// </summary>
        void DisableAfterDriverLeft() {
            Sound_Manager.Instance.StopTheme();

            Comm.Get.OnConnectionLostEvent -= OnConnectionLost;
            Comm.Get.OnUserEnterRoomEvent -= OnJoinedRoom;
            Comm.Get.OnRoomLeftEvent -= OnRoomLeft;
            Comm.Get.OnUserLeaveRoomEvent -= OnUserLeaveRoom;
            Comm.Get.OnRoomVariablesUpdateEvent -= OnRoomVariablesUpdate;

            UnsubscribeFromResponses();
        }

        /// <summary>
        /// On regaining focus, re-reads the room status in case the match started or ended in the
        /// background, unless the screen is already heading to the lobby.
        /// </summary>
        void OnApplicationFocus(bool focusStatus) {
            if (focusStatus && !returnToLobby)
                GameStatus();
        }

        /// <summary>
        /// Runs the same status check when the app resumes from pause.
        /// </summary>
        void OnApplicationPause(bool pauseStatus) {
            if (!pauseStatus && !returnToLobby)
                GameStatus();
        }

        /// <summary>
        /// Tutorial mode skips the server setup: the trivia scene opens with topic -1 and the intro
        /// is destroyed.
        /// </summary>
        void Start() {
            if (Globals.General.START_TUTORIAL) {
                _triviaScene.gameObject.SetActive(true);
                _triviaScene.SelectedTopic(-1);
                Destroy(_intro);
                return;
            }

            int _default;
            // A room name containing "apptl" selects the London topics, extension, explanations
            // and presenter. Every other room uses New York, with Central Park (topic 2, button
            // index 1) preselected.
            if (Comm.Get.CurrentRoom.GetName().Contains("apptl")) {
                _currentTopicId = 1;
                _default = 0;
                _isLondon = true;
                topics = _londonTopicsList;
                _centrlParkExplanation.SetActive(false);
                explanation = _londonEyeExplanation;
                _londonEyeExplanation.gameObject.SetActive(true);
                _londonTopicsList[0].Select();
                ExtentionName = "extTriviaLondon";
                _title.text = "London Eye";
                _londonTopics.SetActive(true);
                _newyorkTopics.SetActive(false);
                _presentor = _benny;
            } else {
                _currentTopicId = 2;
                _default = 1;
                explanation = _centrlParkExplanation;
                _newYorkTopicsList[1].Select();
                topics = _newYorkTopicsList;
                _presentor = _patty;
            }

            // Shows the chosen presenter by enabling the object two levels above it.
            _presentor.transform.parent.parent.gameObject.SetActive(true);
            Globals.CurrentExtension = ExtentionName;

            playersList = new Dictionary<int, Code.Games.trivia.Player>();
            Object_Mapper.FindObjectOfType<Scene_Traversal>().LastScene = "Trivia_intro";
            try {
                // The room's driver id can arrive as an int, which is compared with the local
                // database id (guests are always passengers), or as a string, which is matched by
                // IsThisMe.
                if (Util.GetRoomsPlayerId() is int r) {
                    if (Globals.Player.Myself._guest) {
                        isPassenger = true;
                    } else {
                        isPassenger = Globals.Player.Myself._databaseId != r;
                    }
                }
                else {
                    isPassenger = !Util.Text.IsThisMe((string) Util.GetRoomsPlayerId());
                }

                if (isPassenger) {
                    _startButton.gameObject.SetActive(false);
                    _passangerText.gameObject.SetActive(true);
                    foreach (Button item in topics) {
                        ToggleButton(item, false);
                        item.interactable = false;
                    }

                    // int.TryParse always writes its out value, so the initial 2 is overwritten. A
                    // missing or non-numeric "topic" gives 0 and the default button is highlighted
                    // instead; "3" calls TopicClicked(3) and makes topic 3 current.
                    int sceneId = 2;
                    int.TryParse((string) Comm.Get.CurrentRoom.GetVariable("topic"), out sceneId);
                    _currentTopicId = (sceneId != 0) ? sceneId : _currentTopicId;
                    if(sceneId != 0){
                        TopicClicked(sceneId);
                    }
                    else {
                        topics[_default].gameObject.GetComponent<Image>().sprite = _btnSelected;
                        topics[_default].gameObject.GetComponent<Image>().color = Util.Colors.HexToColor("00CCFF");
                        ToggleButton(topics[_default], true);
                        topics[_default].gameObject.GetComponent<Image>().SetNativeSize();
                    }
                }
                else {
                    _startButton.gameObject.SetActive(true);
                    // With _magicNumber 1 and three buttons, i runs 1..3 and indexes 0..2, so
                    // every button becomes clickable for the driver.
                    for (int i = _magicNumber; i < topics.Length+_magicNumber; i++) {
                        topics[i - _magicNumber].interactable = true;
                    }
                    topics[_default].gameObject.GetComponent<Image>().sprite = _btnSelected;
                    topics[_default].gameObject.GetComponent<Image>().SetNativeSize();
                }
                // Seats players and, because init is true, queues the driver's hat; status is then
                // checked now and again one second later through CheckIfGameStarted.
                GetPlayersLocations(true);
                // GameStatus returns false on every path, so execution always goes on to the
                // delayed check.
                if (GameStatus())
                    return;
                StartCoroutine(CheckIfGameStarted());
                
            } catch (Exception) {
            }
            // Runs even when the setup above threw, so the explanation layout is rebuilt either
            // way.
            StartCoroutine(RefreshCanvas());
        }
        /// <summary>
        /// Shows the topic's explanation, then restyles the buttons. The matching index gets the
        /// selected sprite and cyan tint, plus full opacity for passengers; the others get the
        /// regular look, at full opacity only for the driver. An unselected button whose
        /// Locked_Topic is unavailable at _driversRank returns from the whole method, so the
        /// buttons after it keep their previous look.
        /// </summary>
        void TopicClicked(int id) {
            ShowTopicDetails(id);
            id = id - _magicNumber;
            for (int i = 0; i < topics.Length; i++) {
                if (i == id) {
                    topics[i].gameObject.GetComponent<Image>().sprite = _btnSelected;
                    topics[i].gameObject.GetComponent<Image>().color = Util.Colors.HexToColor("00CCFF");
                    if (isPassenger)
                        ToggleButton(topics[i], true);
                }
                else {
                    var btn = topics[i].transform.parent.GetComponentInChildren<Locked_Topic>();
                    if (btn != null && !btn.IsAvailable(_driversRank)) {
                        return;
                    }
                    topics[i].gameObject.GetComponent<Image>().sprite = _btnRegular;
                    topics[i].gameObject.GetComponent<Image>().color = Color.white;
                    ToggleButton(topics[i], !isPassenger);
                }
            }
        }

        /// <summary>
        /// London topic change by the driver. It ignores the current topic, ends any running lock
        /// sequence and shows the required rank for a locked choice. Otherwise it swaps explanation
        /// and title, plays the selection sound and sends setLevel with the id as "num". Ids 1, 2
        /// and 3 map to London Eye, Hyde Park and Big Ben.
        /// </summary>
        public void ChangeLevel(int topic) {
            if (topic == _currentTopicId) {
                return;
            }
            foreach (Locked_Topic e in FindObjectsOfType<Locked_Topic>()) {
                e.EndSequenceIfActive();
            }
            // topic - 1 turns the topic id into a button index; the button's parent holds its
            // Locked_Topic, if it has one.
            var btn = topics[topic-1].transform.parent.GetComponentInChildren<Locked_Topic>();
            if (btn != null && !btn.IsAvailable(_driversRank)) {
                btn.ShowRequiredRank();
                return;
            }
            HideLondonExplanations();
            if (topic == 1) {
                explanation = _londonEyeExplanation;
                _title.text = "London Eye";
            }
            else if (topic == 2) {
                explanation = _hydeParkExplanation;
                _title.text = "Hyde Park";
            }
            else if (topic == 3) {
                explanation = _bigBenExplanation;
                _title.text = "Big Ben";
            }
            explanation.SetActive(true);
            Sound_Manager.Instance.PlaySound(_destinationSelected);
            _currentTopicId = topic;
            StartCoroutine(RefreshCanvas());

            Hashtable table = new Hashtable();
            table["num"] = topic.ToString();
            Comm.Get.SendExtension("setLevel", table, ExtentionName, "json");
        }
        /// <summary>
        /// New York counterpart of ChangeLevel. It checks the lock before ending lock sequences and
        /// sends setTopic with "topic". It leaves the explanation untouched; TopicClicked restyles
        /// the screen when a "topic" room variable update arrives.
        /// </summary>
        public void ChangeTopic(int id) {
            if (id == _currentTopicId) {
                return;
            }
            var btn = topics[id-1].transform.parent.GetComponentInChildren<Locked_Topic>();
            if (btn != null && !btn.IsAvailable(_driversRank)) {
                btn.ShowRequiredRank();
                return;
            }
            foreach (Locked_Topic e in FindObjectsOfType<Locked_Topic>()) {
                e.EndSequenceIfActive();
            }

            Sound_Manager.Instance.PlaySound(_destinationSelected);
            _currentTopicId = id;
            Hashtable table = new Hashtable();
            table["topic"] = id.ToString();
            Comm.Get.SendExtension("setTopic", table, ExtentionName, "json");
        }
        /// <summary>
        /// Executor entry point for "topic" room variable updates: unboxes the id and records it as
        /// current before restyling.
        /// </summary>
        void TopicClicked(object topic) {
            int i = (int)topic;
            _currentTopicId = i;
            TopicClicked(i);
        }

        /// <summary>
        /// Second status check one second after Start, catching a status set while the intro was
        /// loading.
        /// </summary>
        IEnumerator CheckIfGameStarted() {
            yield return new WaitForSeconds(1);
            GameStatus();
        }

        /// <summary>
        /// Delays the switch to the game by half a second after a start status is seen.
        /// </summary>
        IEnumerator WaitAndProceedToGame() {
            yield return new WaitForSeconds(0.5f);
            ProceedToGame();
        }
        
        /// <summary>
        /// Dims a topic by setting its parent CanvasGroup to half opacity; the button's
        /// interactable flag is not changed.
        /// </summary>
        void ToggleButton(Button button, bool enable) {
            button.gameObject.transform.parent.GetComponent<CanvasGroup>().alpha = enable ? 1 : 0.5f;
        }

        #region Drivers_Hat
        /// <summary>
        /// Loads the hat prefab asynchronously, strips both hat placeholders from the avatar in the
        /// driver's seat (seat 0), equips the hat and then refreshes rank and locks through
        /// SetRank.
        /// </summary>
        public void SetDriversHat() {
            Addressables.LoadAssetAsync<GameObject>(PATH_ITEMS + "Driver_Hat.prefab").Completed += delegate (AsyncOperationHandle<GameObject> handle) {
                var avaterEquipp = players[0].Avatar;
                avaterEquipp.RemoveSpecificItems(new List<PlaceHolder>(){PlaceHolder.Hat_Back, PlaceHolder.Hat_Front});
                players[0].Avatar.SetItemAndColor(handle.Result.GetComponent<Avatar_Item>(), false);
                SetRank();
                Addressables.ReleaseInstance(handle.Result);
            };
        }
        /// <summary>
        /// SetLockVisibility reports whether the topic is locked at the current rank. Only the
        /// driver's screen dims locked topics here, since passengers' buttons are already dimmed.
        /// </summary>
        void SetLocks() {
            foreach (Locked_Topic e in FindObjectsOfType<Locked_Topic>()) {
                var setLocked = e.SetLockVisibility(_driversRank);
                if (!isPassenger) {
                    e.transform.parent.GetComponent<CanvasGroup>().alpha = setLocked ? 0.5f : 1f;
                }
            }
        }

        /// <summary>
        /// Reads the driver's rank from user variable "r", which may arrive as a double or a
        /// string, and uses 1 when it is absent. Admin users get 6 for lock checks, but the text
        /// and badge still show the variable's value: an admin with "r" = 2 is checked at 6 and
        /// displays 2.
        /// </summary>
        void SetRank() {
            // Does nothing until a player sits in the driver's seat.
            if (players[0].Player == null)
                return;
            User player = players[0].Player.User;
            int driversRank = 1;
            if (player.GetVariable("r") != null)
            {
                var rankvar = player.GetVariable("r");
                if (rankvar is double)
                {
                    driversRank = (int) (double) player.GetVariable("r");
                } else if (rankvar is string)
                {
                    driversRank = int.Parse((string)player.GetVariable("r"));
                }
            }

            if (Util.Common.IsAdminUser(player.GetName()))
            {
                _driversRank = 6;
            }
            else
            {
                _driversRank = driversRank;
            }
            SetLocks();
            _rankText.text = driversRank.ToString();
            _rank.SetSpriteToImage(driversRank, (player.GetVariable("o") != null));
        }  

        #endregion
        #region Collectors_Response_Handlers

        /// <summary>
        /// Handler for the "startIntro" response. It detaches Game_Manager from responses and
        /// clears its intro flag, then queues the real switch unless the screen is already
        /// returning to the lobby.
        /// </summary>
        void ProceedToGame(object jsonDataObject) {
            Object_Mapper.FindObjectOfType<Game_Manager>().UnsubscribeFromResponses();
            Object_Mapper.FindObjectOfType<Game_Manager>().IntroStarted = false;
            if(!returnToLobby)
                Executor.QueueExecution(ProceedToGame);
            
        }

        /// <summary>
        /// Handler for the "status" response. Input that is not JsonData is logged and ignored.
        /// Only the lobby-ending status triggers the driver-left prompt, and only while it has not
        /// yet been shown.
        /// </summary>
        void UpdateStatus(object jsonDataObject) { // driver left by choice or disconnect
            var jsonData = jsonDataObject as JsonData;
            if (jsonData == null) {
                Util.Text.DebugMessage("error", DateTime.UtcNow + " >> Game Logic Trivia >> Update Round Results >> Wrong parameter type!");
                return;
            }
            if (((string) jsonData[STATUS]).Equals(GAME_ENDED_LOBBY) && !_driverLeft) {
                Executor.ExecutionQueueEmpty.Enqueue(() => {
                 StartCoroutine(ShowDriverLeftMessage());
                });
                
            }
        }
        #endregion
        // id , i+1
        void GetPlayersLocations(object init) { //1 driver , 2 left seat & so on
            // Parses "playersPos", a '|'-separated list of "userId,position" pairs in which
            // position 1 is the driver. For example "17,1|42,2" queues AddUser for user 17 in
            // position 1 and user 42 in position 2. A malformed pair throws and ends the pass
            // silently, and pairs before it stay queued.
            try {
                string locations = Comm.Get.CurrentRoom.GetVariable("playersPos") != null ? (string)Comm.Get.CurrentRoom.GetVariable("playersPos") : null;
                var unassignedDriversPos = false;
                if (locations != null) {
                    // Inside this method, this local array of strings named players hides the seat
                    // field of the same name.
                    string[] players = locations.Split('|');
                    foreach (var item in players) {
                        string[] arr = item.Split(',');
                        int pos = int.Parse(arr[1]);
                        int id = int.Parse(arr[0]);

                        if (pos == 1) {
                            unassignedDriversPos = true;
                        }
                        Executor.QueueExecution(AddUser, new object[] { pos, id });
                    }

                    // A list with no position-1 entry means no driver is seated, which is handled
                    // as the driver having left.
                    if (!unassignedDriversPos) {
                        Executor.ExecutionQueueEmpty.Enqueue(() => {
                            StartCoroutine(ShowDriverLeftMessage());
                        });
                    }
                }
                // init is true only when called from Start; joins pass false, and AddUser adds the
                // hat itself when it seats a driver.
                if ((bool) init) {
                    Executor.QueueExecution(SetDriversHat);
                }
            } catch (Exception) {
            }
        }

        void OnRoomLeft(int roomId) { //left room

        }

        /// <summary>
        /// Plays the intro theme at volume 0.7; _musicLoaded is set only after the load finishes.
        /// </summary>
        IEnumerator LoadTheme() {
            if (_musicLoaded) {
                yield break;
            }
            AsyncOperationHandle<AudioClip> handle = Addressables.LoadAssetAsync<AudioClip>("Assets/Sounds/Trivia/cab_intro.ogg");
            yield return handle;
            Sound_Manager.Instance.PlayTheme(handle.Result, 0.7f);
            _musicLoaded = true;
        }

        /// <summary>
        /// Reads the room "status" variable. An ended status shows the driver-left prompt and sets
        /// returnToLobby, a start status moves to the game after half a second, and any other
        /// status, or none, starts the theme. Every path returns false.
        /// </summary>
        bool GameStatus() { //after died & reconnect - get game status from server
            if (returnToLobby)
                return false;
            string gameStatus = (string) Comm.Get.CurrentRoom.GetVariable(STATUS);
            if (gameStatus != null) {
                // && binds tighter than ||, so "ended" triggers whatever _driverLeft holds, while
                // "endedLobby" needs _driverLeft to be false. ShowDriverLeftMessage still exits if
                // its prompt already ran.
                if (gameStatus.Equals(GAME_ENDED) || gameStatus.Equals(GAME_ENDED_LOBBY) && !_driverLeft) {
                    Executor.ExecutionQueueEmpty.Enqueue(() => {
                        StartCoroutine(ShowDriverLeftMessage());
                    });
                    returnToLobby = true;
                    return false;
                }
                if (gameStatus.Equals(START)) {
                    Executor.ExecutionQueueEmpty.Enqueue(() => {
                        StartCoroutine(WaitAndProceedToGame());
                    });
                    return false;
                }
                
            }
            StartCoroutine(LoadTheme());
            return false;
        }

        /// <summary>
        /// Clears the loading screen's progress bar when one is present after a scene load.
        /// </summary>
        void OnLevelWasLoaded(int levelId) {
            if (Object_Mapper.FindObjectOfType<Loading_Screen_Progress_Bar>() != null) {
                Object_Mapper.FindObjectOfType<Loading_Screen_Progress_Bar>().Clear();
            }
        }

        /// <summary>
        /// Another user joined: re-reads the seat list without reloading the hat; AddUser skips
        /// users already seated.
        /// </summary>
        void OnJoinedRoom(int id, User user) { //any other player joined
            Executor.QueueExecution(GetPlayersLocations, false);
        }

        void OnUserLeaveRoom(int roomid, int userid, string username) { //any other player left
            // Leaves from the lobby room are ignored; leaves from this room free the user's seat.
            if (roomid != Comm.Get.LobbyRoom.GetId()) {
                Executor.QueueExecution(RemovePlayer, userid);
            }
        }

        /// <summary>
        /// Clears every seat showing the user, then removes them from playersList; losing the
        /// driver (Owner) brings up the driver-left prompt. A null list or a missing key is
        /// reported to Exceptions_Handler instead of being thrown.
        /// </summary>
        void RemovePlayer(object userIdObj) {
            int userId = (int)userIdObj;
            for (int i = 0; i < players.Length; i++) {
                if (players[i].Player != null && players[i].Player.User.GetId() == userId) {
                    players[i].ClearUser();
                }
            }
            if (playersList == null)
                Mono_Singleton<Exceptions_Handler>.Instance.SendInitiatedReportForObservation("Trivia_Intro_Logic", "RemovePlayer", "RemovePlayer: playersList == null", null);
            
            var player = playersList != null && playersList.ContainsKey(userId) ? playersList[userId] : null;
            if(player != null){
                if (player.Owner && !_driverLeft) { // driver left
                    Executor.ExecutionQueueEmpty.Enqueue(() => {
                        StartCoroutine(ShowDriverLeftMessage());
                    });
                }
                try {
                    if(playersList.ContainsKey(userId)) // observe
                        playersList.Remove(userId);
                    else
                        Mono_Singleton<Exceptions_Handler>.Instance.SendInitiatedReportForObservation("Trivia_Intro_Logic", "RemovePlayer", "dictionary doesnt contain key: = " + userId + " and dictionary count is: " + playersList.Count, this);
                } catch (Exception e) {
                    Mono_Singleton<Exceptions_Handler>.Instance.SendInitiatedReportForObservation("Trivia_Intro_Logic", "RemovePlayer", "exception= " + e.Message, this);
                }
            }            
        }

        /// <summary>
        /// Each connection-lost event schedules its own prompt through the Executor.
        /// </summary>
        void OnConnectionLost() {
            Executor.ExecutionQueueEmpty.Enqueue(() => {
                StartCoroutine(ShowLostConnectionMessage());
            });
        }

        /// <summary>
        /// After half a second shows a prompt whose two actions both restart the app. It then stops
        /// the countdown bar, blocks further status checks and sets the intro canvas to sorting
        /// order 12, which draws it above canvases with a lower order.
        /// </summary>
        IEnumerator ShowLostConnectionMessage() {
            yield return new WaitForSeconds(0.5f);
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => {
                n.Setup(
                    "ישנה בעיה בשרת, נסו שנית מאוחר יותר",
                    RestartUser,
                    RestartUser,
                    "אני כאן"
                );
            });
            bar.StartAnimation = false;
            returnToLobby = true;
            _intro.GetComponent<Canvas>().sortingOrder = 12;
        }

        /// <summary>
        /// Unsubscribes and sets _driverLeft before the half-second wait, so triggers that arrive
        /// during the wait exit at the guard. Both prompt actions return to the lobby, and all
        /// sounds and the countdown bar stop.
        /// </summary>
        IEnumerator ShowDriverLeftMessage() {
            if (_driverLeft)
                yield break;
            DisableAfterDriverLeft();
            _driverLeft = true;
            yield return new WaitForSeconds(0.5f);
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n => {
                n.Setup(
                    "המשחק נגמר מכיוון שהנהג \n עזב את המשחק",
                    BackToLobby,
                    BackToLobby,
                    null,
                    false,
                    true
                );
            });
            Sound_Manager.Instance.StopAllSounds();
            bar.StartAnimation = false;
            _intro.GetComponent<Canvas>().sortingOrder = 12;
        }

        /// <summary>
        /// Hides all four New York panels so that ShowTopicDetails can show just one of them again.
        /// </summary>
        public void HideYorkExplanations() {
            _centrlParkExplanation.gameObject.SetActive(false);
            _statueExplanation.gameObject.SetActive(false);
            _timesSquareExplanation.gameObject.SetActive(false);
            _broadwayExplanation.gameObject.SetActive(false);
        }
        public void HideLondonExplanations() {
            _londonEyeExplanation.gameObject.SetActive(false);
            _hydeParkExplanation.gameObject.SetActive(false);
            _bigBenExplanation.gameObject.SetActive(false);
        }

        /// <summary>
        /// Finds the VerticalLayoutGroup two levels above the current explanation. After the frame
        /// ends it enables the group just long enough for a forced rebuild, so the size of a newly
        /// shown panel is taken into account, then disables it again. The group is captured before
        /// the yield, so a later change of explanation does not redirect this rebuild.
        /// </summary>
        IEnumerator RefreshCanvas() {
            var vl = explanation.transform.parent.parent.GetComponent<VerticalLayoutGroup>();
            yield return new WaitForEndOfFrame();
            vl.enabled = true;
            vl.SetLayoutVertical();
            LayoutRebuilder.ForceRebuildLayoutImmediate(vl.transform as RectTransform);
            vl.enabled = false;
        }

        /// <summary>
        /// Maps a topic id to its panel, presenter voice clip and title for the current city, then
        /// shows the panel and rebuilds the layout. New York uses 1 Wall Street, 2 Central Park, 3
        /// Times Square and 4 Broadway; London uses 1 London Eye, 2 Hyde Park and 3 Big Ben. An
        /// unknown id shows the previous explanation again after it was hidden.
        /// </summary>
        void ShowTopicDetails(int topic) {
            if (!_isLondon) {
                HideYorkExplanations();
                if (topic == 3) {
                    explanation = _timesSquareExplanation;
                    _presentor.PlayVoiceTwo(_timesSquareFx);
                    _title.text = "Times Square";
                }
                else if (topic == 1) {
                    explanation = _statueExplanation;
                    _presentor.PlayVoiceTwo(_wallStreetFx);
                    _title.text = "Wall Street";
                }
                else if (topic == 4) {
                    explanation = _broadwayExplanation;
                    _presentor.PlayVoiceTwo(_broadwayFx);
                    _title.text = "Broadway ";
                }
                else if (topic == 2) {
                    explanation = _centrlParkExplanation;
                    _presentor.PlayVoiceTwo(_centralParkFx);
                    _title.text = "Central Park";
                }
            } else {
                HideLondonExplanations();
                if (topic == 1) {
                    explanation = _londonEyeExplanation;
                    _presentor.PlayVoiceTwo(_londonEyeFx);
                    _title.text = "London Eye";
                }
                else if (topic == 2) {
                    explanation = _hydeParkExplanation;
                    _presentor.PlayVoiceTwo(_hydeParkFx);
                    _title.text = "Hyde Park";
                }
                else if (topic == 3) {
                    explanation = _bigBenExplanation;
                    _presentor.PlayVoiceTwo(_bigBenFx);
                    _title.text = "Big Ben";
                }
            }
            explanation.SetActive(true);
            StartCoroutine(RefreshCanvas());
        }
        /// <summary>
        /// Opens the trivia scene without passing the extension, players or topic that
        /// ProceedToGame supplies.
        /// </summary>
        public void SwitchToGame() {
            _triviaScene.gameObject.SetActive(true);
            Destroy(_intro);
        }

        /// <summary>
        /// Sets the extension and seated players on the trivia scene before activating it, then
        /// passes the chosen topic. It stops listening to room variable updates so "CM" and "topic"
        /// changes no longer reach the intro, records Trivia as the last scene and destroys the
        /// intro object.
        /// </summary>
        void ProceedToGame() {
            _triviaScene.SetExtension(ExtentionName);
            _triviaScene.PlayersList = playersList;
            Comm.Get.OnRoomVariablesUpdateEvent -= OnRoomVariablesUpdate;
            _triviaScene.gameObject.SetActive(true);
     
            _triviaScene.SelectedTopic(_currentTopicId);
            Object_Mapper.FindObjectOfType<Scene_Traversal>().LastScene = "Trivia";
            Destroy(_intro);
        }

        /// <summary>
        /// Stops room variable updates and navigates through Scene_Traversal to "l", the same
        /// target BackToLobby uses.
        /// </summary>
        public void DriverLeftGame(object jsonDataObject) { //driver left
            Comm.Get.OnRoomVariablesUpdateEvent -= OnRoomVariablesUpdate;
            Object_Mapper.FindObjectOfType<Scene_Traversal>().GoTo("l");
        }

        /// <summary>
        /// Calls OnDisable directly to drop every subscription and clears queued Executor work so
        /// nothing runs against the departing screen. It then stops all sounds and navigates to
        /// "l".
        /// </summary>
        public void BackToLobby() {
            OnDisable();
            Executor.Clear();
            Comm.Get.OnRoomVariablesUpdateEvent -= OnRoomVariablesUpdate;
            Sound_Manager.Instance.StopAllSounds();
            Object_Mapper.FindObjectOfType<Scene_Traversal>().GoTo("l");
        }

        /// <summary>
        /// Same teardown as BackToLobby, but it restarts the app instead; both actions of the
        /// lost-connection prompt use it.
        /// </summary>
        public void RestartUser()
        {
            OnDisable();
            Executor.Clear();
            Comm.Get.OnRoomVariablesUpdateEvent -= OnRoomVariablesUpdate;
            Object_Mapper.FindObjectOfType<Scene_Traversal>().RestartApp();
        }
        #region Buttons

        /// <summary>
        /// Driver's start button. It is ignored until a driver is seated; then it sends start with
        /// type "york" and queues the switch to the game without waiting for a server reply.
        /// </summary>
        public void StartGameNow() {
            if (!_canStartGame) {
                return;
            }
            Hashtable gameInit = new Hashtable();
            gameInit["type"] = "york";
            Comm.Get.SendExtension(START, gameInit, ExtentionName, "json");
            Executor.QueueExecution(ProceedToGame);
        }

        #endregion
        #region Autoupdate_Variables

        /// <summary>
        /// Shows the raw "CM" string in the timer label when one is assigned.
        /// </summary>
        void ChangeTimer(object time) {
            var timer = (string) time;
            if (_timer != null) {
                _timer.text = timer;
            }
        }

        /// <summary>
        /// Expects {position, userId} with the position counted from 1. Position 1 becomes seat 0,
        /// the driver, who is marked Owner, enables the start button and gets the hat after a
        /// delay. Users not in the room or already listed are skipped, so repeated seat lists do
        /// not add a player twice.
        /// </summary>
        void AddUser(object parameters) {
            var param = parameters as object[];
            if (param == null || param.Length != 2) {
                Util.Text.DebugMessage("error", DateTime.UtcNow + " > Enter User to room variables errors > Wrong parameter type!");
                return;
            }
            int userKey = (int)param[1];
            var user = Comm.Get.CurrentRoom.GetUser(param[1]);
            if (user == null)
                return;
            if (!playersList.ContainsKey(userKey)) {
                Code.Games.trivia.Player player = new Code.Games.trivia.Player(user, (int) param[0] - 1, userKey);
                players[player.Position].SetupUser(player);
                if (player.Position == 0) { // driver
                    player.Owner = true;
                    _canStartGame = true;
                    StartCoroutine(AddHat());
                }
                playersList.Add(userKey, player);
            }
        }

        IEnumerator AddHat() { // otherwise hat might not fit the avatar
            yield return new WaitForSeconds(0.4f);
            SetDriversHat();
        }

        /// <summary>
        /// Casts each changed entry's value to bool and reads the current value from the room. "CM"
        /// updates the timer and, while the bar is not animating, its wait time; the animation
        /// itself starts only on the first "CM". "topic" passes the new id to TopicClicked through
        /// the Executor.
        /// </summary>
        void OnRoomVariablesUpdate(Room room, Hashtable changedvars) {
            if (room == null || changedvars == null) {
                Util.Text.DebugMessage("error", "Parameter mismatch! User = " + room + " | Variables = " + changedvars);
                return;
            }

            foreach (DictionaryEntry entry in changedvars) {
                var variableName = (string) entry.Key;
                var variableValue = (bool) entry.Value;
                if (variableName.Equals("CM")) {
                    Executor.QueueExecution(ChangeTimer, (string)room.GetVariable("CM"));
                    if (!bar.StartAnimation) {
                        bar.WaitTime = Single.Parse((string)room.GetVariable("CM"));
                        if (!firstTime)
                            bar.StartAnimation = true;
                        firstTime = true;
                    }
                } else if (variableName.Equals("topic")) {
                    Executor.QueueExecution(TopicClicked, int.Parse((string)room.GetVariable("topic")));
                }
            }
        }
        #endregion
    }
}
