/*
 * Shows the trivia leaderboards for two competitions, New York and London, as a scrolling list of
 * ranked rows and three animated podium avatars for the top ranks. LoadHighscore picks a
 * competition, swaps the flag sprites, and either rebuilds the list from a cache or asks the
 * server through GetCompetitionData. The getTop_res reply reaches BuildHighscore, which fills that
 * competition's cache and passes it to BuildUIScores. The chart_york and chart_london pushes clear
 * a cache so the next selection fetches again. Show hooks the Spine handlers and Hide removes
 * them, while each podium sequence restarts itself from its Complete handler.
 */
namespace Assets.Code.Managers.Lobby_Managers
{
    using DG.Tweening;
    using LitJson;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using UI;
    using Auxiliary;
    using static Auxiliary.Globals;
    using static Auxiliary.Util;
    using Games.Trivia;
    using Network;
    using Player;
    using RTLTMPro;
    using Spine;
    using Spine.Unity;
    using UnityEngine;
    using UnityEngine.AddressableAssets;
    using UnityEngine.ResourceManagement.AsyncOperations;
    using UnityEngine.ResourceManagement.ResourceProviders;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using static Auxiliary.Globals.Player;

    public class High_Scores_Manager : MonoBehaviour, IResponse_Handler, UI_Behaviour
    {
        [SerializeField]
        private GameObject       _highscorePanel;
        [SerializeField]
        private Transform        _highscoreContent;
        [SerializeField]
        private Score_Entry_Panel _scoreEntryPrefab;
        [SerializeField]
        private GameObject       _xArea;
        [SerializeField]
        private Image[] _bgFlag;
        [SerializeField]
        private Image[] _smallFlag;
        [SerializeField]
        private Image _glow;
        
        /// <summary>
        /// Extra copy of the player's own row, parented to _myScoreFloater; it is destroyed and
        /// recreated on every list rebuild.
        /// </summary>
        private Score_Entry_Panel _myScoreEntry;

        [SerializeField]
        private RTLTextMeshPro _firstPlaceName;
        [SerializeField]
        private RTLTextMeshPro _secondPlaceName;
        [SerializeField]
        private RTLTextMeshPro _thirdPlaceName;
        
        [SerializeField]
        private Sprite _usFlagBG;
        [SerializeField]
        private Sprite _ukFlagBG;
        [SerializeField]
        private Sprite _ukFlagSmall;
        [SerializeField]
        private Sprite _usFlagSmall;

        [SerializeField]
        private AudioClip _applause;

        private IEnumerator _responseTimeout;
        /// <summary>
        /// Height of one list row, used by ScrollToMyScore to turn a rank into a scroll offset.
        /// </summary>
        private const    float     SCORE_BLOCK_HEIGHT = 95f;

        /// <summary>
        /// True once a server reply fills that competition's cache. LoadHighscore uses the cache
        /// only while its flag is true, and the chart_* pushes reset it.
        /// </summary>
        private bool _londonLoaded;
        private bool _newYorkLoaded;

        private enum Highscore_Type
        {
            London,
            NewYork
        }

        /// <summary>
        /// Holds the competition last selected or last answered. BuildHighscore overwrites it from
        /// the reply's game field and uses it to choose a cache.
        /// </summary>
        private Highscore_Type _type         = Highscore_Type.NewYork;
        /// <summary>
        /// Only the first Show requests data. Later Shows keep whatever list is already built.
        /// </summary>
        private bool           _firstTime    = true;
        /// <summary>
        /// Gates ScrollToMyScore, together with the row count and the player's chart position.
        /// </summary>
        private bool           inTopHunnid   = false;
        private bool           fetchedTopHunnid = false;
        private bool           _topPlayersSetup;

        [SerializeField]
        private Avatar_Equipp _firstPlace;
        
        [SerializeField]
        private Avatar_Equipp _secondPlace;
        
        [SerializeField]
        private Avatar_Equipp _thirdPlace;

        [SerializeField]
        private GameObject _myScoreFloater;

        /// <summary>
        /// Per-competition caches filled by BuildHighscore and reused by LoadHighscore while the
        /// matching loaded flag is set.
        /// </summary>
        private List<Score_Entry_Panel> _scoresEntries;
        private List<Highscore> _londonHighscores = new List<Highscore>();
        private List<Highscore> _newYorkHighcores = new List<Highscore>();

        /// <summary>
        /// Last random pick for the win_loop_2 voice line.
        /// </summary>
        private int _randomSound;
        
        #region Interface Implementation

        public System.Collections.Generic.Dictionary<string, System.Action<object>> ResponseHandlers { get; set; }

        /// <summary>
        /// Maps server response names to handlers. OnEnable builds this dictionary before
        /// subscribing, so the responder sees a filled map.
        /// </summary>
        public void InitializeHandlers()
        {
            ResponseHandlers = new System.Collections.Generic.Dictionary<string, Action<object>>
            {
                { "getTop_res", BuildHighscore },
                { "chart_york", NewYorkUpdate },
                { "chart_london", LondonUpdate }
            };
        }

        private void Start()
        {
            // Pulses the glow alpha through 0.3, 0.4 and 0.5 using one-second linear fades. The
            // result is a seven-second sequence that SetLoops(-1) repeats forever.
            DOTween.Sequence()
                .Append(_glow.DOFade(0.3f, 1f))
                .Append(_glow.DOFade(0.4f, 1f))
                .Append(_glow.DOFade(0.3f, 1f))
                .Append(_glow.DOFade(0.4f, 1f))
                .Append(_glow.DOFade(0.5f, 1f))
                .Append(_glow.DOFade(0.4f, 1f))
                .Append(_glow.DOFade(0.5f, 1f))
                .SetEase(Ease.Linear)
                .SetLoops(-1);
        }

        public void Show()
        {
            _highscorePanel.SetActive(true);
            // Hooks the Spine handlers and queues the podium sequences on every Show. Hide removes
            // the handlers, so Show and Hide must alternate; otherwise each handler is added again
            // and runs more than once per event.
            SetupTopPlayers();
            if (_firstTime)
            {
                LoadHighscore("chart_york");
                _firstTime = false;
            }
        }

        public void Hide()
        {
            // Removes the animation handlers before the panel is deactivated, then lets Unity free
            // assets that are no longer referenced.
            UnsubscribeTopPlayers();
            _highscorePanel.SetActive(false);
            Resources.UnloadUnusedAssets();
        }

        public void SubscribeToResponses() { Mono_Singleton<Extension_Responder>.Instance.Subscribe(this); }
        public void UnsubscribeFromResponses() { Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this); }

        /// <summary>
        /// The Event handlers play voice lines during the podium animations, and the Complete
        /// handlers restart each sequence at its loop point. Each avatar gets a colour from
        /// SetupAvatarColor with full alpha.
        /// </summary>
        private void SetupTopPlayers()
        {
            _firstPlace.Avatar.AnimationState.Event    += HandleEvent;
            _secondPlace.Avatar.AnimationState.Event   += HandleEvent;
            _thirdPlace.Avatar.AnimationState.Event    += HandleEvent;
            _firstPlace.Avatar.AnimationState.Complete  += OnAnimationCompleteFirst;
            _secondPlace.Avatar.AnimationState.Complete += OnAnimationCompleteSecond;
            _thirdPlace.Avatar.AnimationState.Complete  += OnAnimationCompleteThird;
            FirstPlayerAnimation();
            SecondPlayerAnimation();
            ThirdPlayerAnimation();
            _firstPlace.SetupAvatarColor(Colors.HexToColor("F7BB96", 255));
            _secondPlace.SetupAvatarColor(Colors.HexToColor("4BB107", 255));
            _thirdPlace.SetupAvatarColor(Colors.HexToColor("E2254F", 255));
        }

        private void UnsubscribeTopPlayers()
        {
            // Any exception while removing handlers is caught and ignored, so Hide still goes on
            // to deactivate the panel.
            try
            {
                _firstPlace.Avatar.AnimationState.Event    -= HandleEvent;
                _secondPlace.Avatar.AnimationState.Event   -= HandleEvent;
                _thirdPlace.Avatar.AnimationState.Event    -= HandleEvent;
                _firstPlace.Avatar.AnimationState.Complete  -= OnAnimationCompleteFirst;
                _secondPlace.Avatar.AnimationState.Complete -= OnAnimationCompleteSecond;
                _thirdPlace.Avatar.AnimationState.Complete  -= OnAnimationCompleteThird;
            }
            catch (Exception e){}
        }
        
        private void OnEnable()
        {
            InitializeHandlers();
            SubscribeToResponses();
        }

        private void OnDisable() { UnsubscribeFromResponses(); }

        #endregion

        #region Event Handlers
        
        /// <summary>
        /// Rebuilds the list from scratch. Old rows and the floating copy of the player's row are
        /// destroyed, then one row is created per entry, in enumeration order and numbered from 1.
        /// For example, the third entry gets rank 3 and also fills the third podium slot. An empty
        /// collection leaves an empty list and a hidden floater, while the podium keeps its
        /// previous names and avatars. With fewer than three entries, only the matching podium
        /// slots change.
        /// </summary>
        private void BuildUIScores(ICollection<Highscore> highscores)
        {
            _highscoreContent.DestroyChildren();
            _scoresEntries?.Clear();
            _scoresEntries = null;
            _scoresEntries = new List<Score_Entry_Panel>();

            // The floater stays hidden until a row reports itself as the player's own.
            _myScoreFloater.SetActive(false);

            if (_myScoreEntry != null) Destroy(_myScoreEntry.gameObject);
            int index = 0;
            foreach (Highscore score in highscores)
            {
                Score_Entry_Panel scorePanel = Instantiate(_scoreEntryPrefab, _highscoreContent);
                // index is incremented before the call, so the first row is rank 1. SetInfo's bool
                // result marks the player's own row.
                bool isMyScore = scorePanel.SetInfo(score.Name, score.Score, ++index);

                if(isMyScore)
                {
                    _myScoreFloater.SetActive(true);
                    // A second panel with the same name, score and rank goes into the floater and
                    // gets the highlight colour.
                    _myScoreEntry = Instantiate(_scoreEntryPrefab, _myScoreFloater.transform);
                    _myScoreEntry.SetInfo(score.Name, score.Score, index);
                    _myScoreEntry.SetMyColor();
                }

                _scoresEntries.Add(scorePanel);
                if (index >= 1 && index <= 3)
                {
                    SetTopUsers(index, score.Name, score.Equipped);
                }
            }
        }

        /// <summary>
        /// Ranks outside 1 to 3 change nothing.
        /// </summary>
        private void SetTopUsers(int rank, string username, string equipped)
        {
            if (rank == 1)
            {
                _firstPlaceName.text   = username;
                _firstPlace.SetAvatar(equipped);
            }
            else if (rank == 2)
            {
                _secondPlaceName.text  = username;
                _secondPlace.SetAvatar(equipped);
            }
            else if (rank == 3)
            {
                _thirdPlaceName.text   = username;
                _thirdPlace.SetAvatar(equipped);
            }
        }

        /// <summary>
        /// Handles getTop_res. The reply's g field decides which competition the list belongs to,
        /// and it overrides _type even if the user selected the other chart meanwhile. A g value
        /// matching neither competition leaves _type as it was, so the list goes into the cache of
        /// the last selected one.
        /// </summary>
        private void BuildHighscore(object jsonDataObject)
        {
            Resources.UnloadUnusedAssets();
            
            // Stops the mediator's request timeout as soon as any reply arrives, before its
            // payload is checked.
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
            if(jsonDataObject is JsonData jsonData)
            {
                string listObject     = "list";
                string userNameObject = "name";
                string useridObject   = "userid";
                string scoreObject    = "score";
                string equipObject    = "e";
                string gameObject     = "g";

                string game = (string)jsonData[gameObject];

                if (game.Equals("app_triviayork"))
                {
                    _type = Highscore_Type.NewYork;
                    _newYorkLoaded = true;
                }
                else if (game.Equals("app_trivialondon"))
                {
                    _type = Highscore_Type.London;
                    _londonLoaded = true;
                }

                // The list value is re-serialized with ToJson, then unescaped and stripped of
                // backslashes and of its first character. The result is parsed again into the
                // array iterated below.
                JsonData    scores = JsonMapper.ToObject(new JsonReader(Regex.Unescape(jsonData[listObject].ToJson()).Replace("\\","").Remove(0, 1)));
                List<Highscore> highscoreList = new List<Highscore>();

                // Points at the cached list itself, so new entries are appended to the cache. The
                // cache is emptied first, so a second reply for the same competition replaces it.
                if (_type == Highscore_Type.London)
                {
                    highscoreList = _londonHighscores;
                }
                else if (_type == Highscore_Type.NewYork)
                {
                    highscoreList = _newYorkHighcores;
                }
                highscoreList.Clear();

                foreach (JsonData entry in scores)
                {
                    string equipped = null;
                    // Entries whose e value is null get a null equipped string, which SetTopUsers
                    // passes unchanged to SetAvatar.
                    if(entry[equipObject] != null)
                    {
                        equipped = (string)entry[equipObject];
                    }

                    Highscore user = new Highscore((string)entry[userNameObject], (int)entry[useridObject], (int)entry[scoreObject], equipped);
                    highscoreList.Add(user);
                }

                // Rebuilds from the cache itself, so the list shown and the cached list are the
                // same object.
                BuildUIScores(highscoreList);
            }
        }

        /// <summary>
        /// Scrolls only when the flag is set, there are more than seven rows and the player ranks
        /// below seventh. The y offset is (position - 8) * 95, so position 12 gives 4 * 95 = 380.
        /// Positions 1 to 7 leave the current offset untouched.
        /// </summary>
        private void ScrollToMyScore()
        {
            if (inTopHunnid && _scoresEntries.Count > 7 && Myself._chartPosition > 7)
            {
                GetComponent<RectTransform>().anchoredPosition = new Vector3(GetComponent<RectTransform>().anchoredPosition.x, (Myself._chartPosition - 8) * SCORE_BLOCK_HEIGHT);
            }    
        }

        #endregion

        #region Getters and Setters

        /// <summary>
        /// Called by the mediator's retry helper with the chart name as args[0]. chart_york maps to
        /// the New York game id, and any other value maps to London. The reply comes back as
        /// getTop_res and is handled by BuildHighscore.
        /// </summary>
        private void GetCompetitionData(params object[] args)
        {
            Hashtable hash = new Hashtable();

            if (args[0].Equals("chart_york"))
            {
                hash["game"] = "app_triviayork";
            }
            else
            {
                hash["game"] = "app_trivialondon";
            }
            
            // Clears the Game_Manager refresh flag before the request is sent.
            Object_Mapper.FindObjectOfType<Game_Manager>().RefreshLeaderboard = false;
            Comm.Get.SendExtension("scr_getTop", hash, "ExtManager", "json");
        }

        #endregion

        public void ShareHighscore()
        {
            // Positions 1 to 100 get the message with X replaced by the position; for example,
            // position 42 puts 42 in its place. Other positions, including 0, get the generic
            // text. In both messages the word link is replaced by GOOGLE_PLAY_URL.
            if (Myself._chartPosition >= 1 && Myself._chartPosition <= 100)
            {
                string message = "הגעתי למקום X באפליקציית המונית למיליון! הורידו את האפליקציה ונראה אם תצליחו לעקוף אותי...  link".Replace("X",Myself._chartPosition.ToString()).Replace("link",General.GOOGLE_PLAY_URL);
            }
            else
            {
                string message = "חושבים שתצליחו להיות אלופי המונית למיליון? הורידו את האפליקציה והתחילו לשחק!  link".Replace("link",General.GOOGLE_PLAY_URL);
            }
        }
        
        /// <summary>
        /// Handles the chart_london push. It clears the loaded flag and replaces the cache with a
        /// new empty list, so the next LoadHighscore("chart_london") asks the server again instead
        /// of showing the old rows. The list on screen is not rebuilt here.
        /// </summary>
        private void LondonUpdate(object jsonDataObject)
        {
            if(jsonDataObject is JsonData jsonData)
            {
                _londonLoaded = false;
                _londonHighscores = new List<Highscore>();
                
                string update = (string)jsonData["pos"];
                string[] parts = update.Split(',');
                int position = Int32.Parse(parts[0]);
                bool success = Int32.TryParse(parts[0], out position);
            }
        }

        /// <summary>
        /// Marks New York as not loaded while emptying its cache. Switching to New York then
        /// requests a new list.
        /// </summary>
        private void NewYorkUpdate(object obj)
        {
            _newYorkLoaded = false;
            _newYorkHighcores = new List<Highscore>();
        }
        
        /// <summary>
        /// Sets _type and swaps every big and small flag image before choosing between cache and
        /// server, so the flags change even while a request is pending. A type other than
        /// chart_york or chart_london skips both branches. It leaves _type and the flags as they
        /// were but still sends a request, which GetCompetitionData turns into a London request.
        /// </summary>
        public void LoadHighscore(string type)
        {
            if (type.Equals("chart_york"))
            {
                _type = Highscore_Type.NewYork;
                foreach (var img in _bgFlag)
                {
                    img.sprite = _usFlagBG;
                }

                foreach (var img in _smallFlag)
                {
                    img.sprite = _usFlagSmall;
                }
                
                // A cached reply is shown at once, and no request is sent.
                if (_newYorkLoaded)
                {
                    BuildUIScores(_newYorkHighcores);
                    return;
                }
            }
            else if (type.Equals("chart_london"))
            {
                _type = Highscore_Type.London;
                foreach (var img in _bgFlag)
                {
                    img.sprite = _ukFlagBG;
                }

                foreach (var img in _smallFlag)
                {
                    img.sprite = _ukFlagSmall;
                }
                
                if (_londonLoaded)
                {
                    BuildUIScores(_londonHighscores);
                    return;
                }
            }

            // Runs GetCompetitionData through the mediator's retry helper, passing the chart name.
            // BuildHighscore stops the mediator's timeout when the reply arrives.
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(GetCompetitionData, true,type);
        }

        /// <summary>
        /// SetAnimation on track 0 replaces whatever is playing and drops its queue, so each call
        /// restarts the first-place sequence from idle_trophy. Every later step is queued with
        /// AddAnimation at zero delay and plays after the one before it. The sequence ends in
        /// idle_trophy_buffer, whose completion calls this method again.
        /// </summary>
        public void FirstPlayerAnimation()
        {
            _firstPlace.Avatar.AnimationState.SetAnimation(0,"idle_trophy",false);
            _firstPlace.Avatar.AnimationState.AddAnimation(0,"win_trophy_1",false, 0f);
            _firstPlace.Avatar.AnimationState.AddAnimation(0, "idle_trophy", false, 0f);
            _firstPlace.Avatar.AnimationState.AddAnimation(0, "looking_trophy", false, 0f);
            PlayIdleWinner(_firstPlace.Avatar,3);
            
            _firstPlace.Avatar.AnimationState.AddAnimation(0,"win_trophy_2",false, 0f);
            PlayIdleWinner(_firstPlace.Avatar,4);
            _firstPlace.Avatar.AnimationState.AddAnimation(0, "looking_trophy", false, 0f);
            PlayIdleWinner(_firstPlace.Avatar,3);

            _firstPlace.Avatar.AnimationState.AddAnimation(0,"win_loop_trophy",false, 0f);
            _firstPlace.Avatar.AnimationState.AddAnimation(0,"win_loop_trophy",false, 0f);
            _firstPlace.Avatar.AnimationState.AddAnimation(0,"animation_to_idle_trophy",false, 0f);
            PlayIdleWinner(_firstPlace.Avatar,4);
            
            _firstPlace.Avatar.AnimationState.AddAnimation(0, "looking_trophy", false, 0f);
            PlayIdleWinner(_firstPlace.Avatar,3);
            _firstPlace.Avatar.AnimationState.AddAnimation(0,"idle_trophy_buffer",false, 0f);
        }
        
        /// <summary>
        /// Only appends to the queue on track 0, so a call made while entries are still queued
        /// extends the sequence rather than replacing it. One pass queues 18 idle entries around
        /// look_right, win_1, win_2 and two blinks. It ends in idle_buffer, whose completion queues
        /// the next pass.
        /// </summary>
        public void SecondPlayerAnimation()
        {
            PlayIdleRegular(_secondPlace.Avatar,4);
            _secondPlace.Avatar.AnimationState.AddAnimation(0, "look_right", false, 0f);
            PlayIdleRegular(_secondPlace.Avatar,3);

            _secondPlace.Avatar.AnimationState.AddAnimation(0,"win_1",false, 0f);
            PlayIdleRegular(_secondPlace.Avatar,2);
            _secondPlace.Avatar.AnimationState.AddAnimation(0, "idle_blink", false, 0f);
            
            PlayIdleRegular(_secondPlace.Avatar,3);
            
            _secondPlace.Avatar.AnimationState.AddAnimation(0,"win_2",false, 0f);
            PlayIdleRegular(_secondPlace.Avatar,2);
            _secondPlace.Avatar.AnimationState.AddAnimation(0, "idle_blink", false, 0f);
            
            PlayIdleRegular(_secondPlace.Avatar,4);
            _secondPlace.Avatar.AnimationState.AddAnimation(0,"idle_buffer",false, 0f);
        }
        
        /// <summary>
        /// Queues the same way as second place: 18 idle entries (7+3+3+5) around look_left, one
        /// win_1 and two blinks, ending in idle_buffer. Looping depends on OnAnimationCompleteThird
        /// seeing that buffer complete.
        /// </summary>
        public void ThirdPlayerAnimation()
        {
            PlayIdleRegular(_thirdPlace.Avatar,7);
            _thirdPlace.Avatar.AnimationState.AddAnimation(0, "look_left", false, 0f);
            PlayIdleRegular(_thirdPlace.Avatar,3);
            
            _thirdPlace.Avatar.AnimationState.AddAnimation(0,"win_1",false, 0f);
            _thirdPlace.Avatar.AnimationState.AddAnimation(0, "idle_blink", false, 0f);
            PlayIdleRegular(_thirdPlace.Avatar,3);
            _thirdPlace.Avatar.AnimationState.AddAnimation(0, "idle_blink", false, 0f);
            
            PlayIdleRegular(_thirdPlace.Avatar,5);
            _thirdPlace.Avatar.AnimationState.AddAnimation(0,"idle_buffer",false, 0f);
        }

        /// <summary>
        /// Spine raises Complete for every entry on the track. Only the loop points chosen by
        /// LoopAnimationSequence restart the sequence.
        /// </summary>
        private void OnAnimationCompleteFirst (TrackEntry trackEntry)
        {
            if (LoopAnimationSequence(trackEntry))
            {
                FirstPlayerAnimation();
            }
        }
        
        private void OnAnimationCompleteSecond (TrackEntry trackEntry)
        {
            if (LoopAnimationSequence(trackEntry))
            {
                SecondPlayerAnimation();
            }
        }
        
        private void OnAnimationCompleteThird (TrackEntry trackEntry)
        {
            if (LoopAnimationSequence(trackEntry))
            {
                ThirdPlayerAnimation();
            }
        }

        /// <summary>
        /// Decides which completed animations are loop points. Both buffer animations are, and so
        /// is win_trophy_2, which also plays the applause clip. Because FirstPlayerAnimation begins
        /// with SetAnimation, restarting at win_trophy_2 replaces the steps still queued after it.
        /// Any other name returns false.
        /// </summary>
        private bool LoopAnimationSequence (TrackEntry trackEntry){
		    switch (trackEntry.Animation.Name) {
                case "idle_buffer":
                    return true;
                case "idle_trophy_buffer":
                    return true;
                case "win_trophy_2":
                    Mono_Singleton<Sound_Manager>.Instance.PlaySound(_applause,1f,0f,1f,true);
                    return true;
            }

            return false;
	    }
        
        /// <summary>
        /// Reacts only to Spine events named voice and picks a voice line by the name of the
        /// animation that raised the event. Names without a case play nothing.
        /// </summary>
        private void HandleEvent (TrackEntry trackEntry, Spine.Event e) {
            if (e.Data.Name == "voice")
            {
                switch (trackEntry.Animation.Name)
                {
                    case "win_1":
                        Mono_Singleton<Solmevik_Sound_Player>.Instance.Wee();
                        break;
                    case "win_trophy_1":
                        Mono_Singleton<Solmevik_Sound_Player>.Instance.Wee();
                        break;
                    case "win_trophy_2":
                        Mono_Singleton<Solmevik_Sound_Player>.Instance.Wee();
                        break;
                    case "win_loop_trophy":
			            Mono_Singleton<Solmevik_Sound_Player>.Instance.Yay();
                        break;
                    case "animation_to_idle_trophy":
                        Mono_Singleton<Solmevik_Sound_Player>.Instance.Hep();
                        break;
                    case "win_2":
                        Mono_Singleton<Solmevik_Sound_Player>.Instance.Wee();
                        break;
                    case "win_3":
			            Mono_Singleton<Solmevik_Sound_Player>.Instance.Woohoo();
                        break;
                    case "win_loop_1":
			            Mono_Singleton<Solmevik_Sound_Player>.Instance.Yay();
                        break;
                    case "win_loop_2":
                        // Range with int bounds excludes the upper bound, so this yields 0 or 1,
                        // and each line is picked about half the time.
                        _randomSound = UnityEngine.Random.Range(0,2);
                        if (_randomSound == 0)
                        {
                            Mono_Singleton<Solmevik_Sound_Player>.Instance.Wow();
                        }
                        else
                        {
                            Mono_Singleton<Solmevik_Sound_Player>.Instance.WoahYeah();
                        }
                        break;
                    case "win_loop_blink":
			            Mono_Singleton<Solmevik_Sound_Player>.Instance.Yupi();
                        break;
                    case "animation_to_idle":
			            Mono_Singleton<Solmevik_Sound_Player>.Instance.Hep();
                        break;
                }
            }
        }

        /// <summary>
        /// Appends that many copies of the one-shot idle_trophy to track 0, each starting when the
        /// previous one ends. A zero or negative count adds nothing.
        /// </summary>
        private void PlayIdleWinner(SkeletonGraphic avatar, int times)
        {
            for (int i = 0; i < times; i++)
            {
                avatar.AnimationState.AddAnimation(0,"idle_trophy",false, 0f);
            }
        }
        
        /// <summary>
        /// Same as PlayIdleWinner, but with the plain idle animation used by the second and third
        /// places.
        /// </summary>
        private void PlayIdleRegular(SkeletonGraphic avatar, int times)
        {
            for (int i = 0; i < times; i++)
            {
                avatar.AnimationState.AddAnimation(0,"idle",false, 0f);
            }
        }
    }

    /// <summary>
    /// Immutable holder of a username, score and rank, all set once in the constructor. The score
    /// is exposed as Score1.
    /// </summary>
    public class Score
    {
        private readonly string _username;
        private readonly int _score;
        private readonly int _rank;

        public Score(string username, int score, int rank)
        {
            _username = username;
            _score = score;
            _rank = rank;
        }

        public string Username
        {
            get { return _username; }
        }

        public int Score1
        {
            get { return _score; }
        }

        public int Rank
        {
            get { return _rank; }
        }
    }
}
