/*
 * Holds app-wide game state and drives the competition countdown display. While enabled, it
 * subscribes to Extension_Responder, so the "startIntro" and "turn" server commands set
 * IntroStarted and RoundObject on the main thread through Executor. SetCompetitionTime starts a
 * coroutine, once per instance, that counts seconds down and renders them as days, hours, minutes
 * and seconds. The output goes into Text objects found by name in the scene, and FindGameObjects
 * looks them up again after a lobby join. Version values stored here are read and written by the
 * XML settings parser to decide whether an update is forced.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Network;
using Assets.Code.Managers.Lobby_Managers;
using Assets.Code.UI.Prize;

namespace Assets.Code.Managers
{
    [DisallowMultipleComponent]
    public class Game_Manager : MonoBehaviour, IResponse_Handler
    {
        private bool _endOfTimer = false;
        /// <summary>
        /// Remaining countdown seconds. StartCountdown lowers it by one each second and renders it
        /// through CalculateTime.
        /// </summary>
        public int _secondsRemaining = 0;
        public bool RefreshLeaderboard = false;
        public bool CompetitionStarted = false;
        public bool CompetitionEnded = false;
        public bool CompetitionSoon = false;
        public bool RankUp = false;
        public bool ChartUp = false;
        public bool DebugMode = false;
        public string CompetitionStartDate;
        public string CompetitionEndDate;
        /// <summary>
        /// Set by the first SetCompetitionTime call and never cleared here, so every later call
        /// returns at once.
        /// </summary>
        private bool _timerStarted = false;
        private System.Collections.IEnumerator _timeoutCountdown;
        private float _timeoutCounter;
        private bool _minimized;
        public bool ShownUpdateOption { get { return _shownUpdateOption; } set { _shownUpdateOption = value; } }
        private bool _shownUpdateOption;
        private int _competitionSeconds = 59;
        private float _timeBetweenUnload = 15f;
        private float _deltaTime = 15f;
        [SerializeField]
        private int _waitingSeconds = 10;
        [SerializeField]
        private List<Score> _scoresEntries = new List<Score>();
        [SerializeField]
        private Text _daysDisplay;
        [SerializeField]
        private Text _hoursDisplay;
        [SerializeField]
        private Text _minutesDisplay;
        [SerializeField]
        private Text _secondsDisplay;
        [SerializeField]
        private Text _title;
        [SerializeField]
        private Text _countdownCompetition;
        [SerializeField]
        private Prize_View _prizeView;
        /// <summary>
        /// Parsed from Application.version in OnEnable. It stays 0 when that string is not a single
        /// number: "1.2" gives 1.2, but "1.2.3" fails and gives 0.
        /// </summary>
        private float _appVersion;
        public float AppVersion { get { return _appVersion; } }
        private bool _rewardVideo;
        public List<Score> ScoresEntries { get { return _scoresEntries; } set { _scoresEntries = value; } }
        private const string START_INTRO = "startIntro";
        private const string TURN = "turn";
        private bool _introStarted;
        private object _roundObject;
        private High_Scores_Manager _highScoreManager;
        private bool _showKidoz;
        private bool _forceUpdate;
        private float _versionXML, _forceVersionXML;
        public object RoundObject { get { return _roundObject; } set { _roundObject = value; } }
        public bool IntroStarted { get { return _introStarted; } set { _introStarted = value; } }
        public float ForceVersionXml { get { return _forceVersionXML; } set { _forceVersionXML = value; } }
        public bool ShowKidoz { get { return _showKidoz; } set { _showKidoz = value; } }
        public bool ForceUpdate { get { return _forceUpdate; } set { _forceUpdate = value; } }
        public float VersionXml { get { return _versionXML; } set { _versionXML = value; } }
        /// <summary>
        /// A map from command name to action, read by Extension_Responder on every response.
        /// InitializeHandlers rebuilds it on each OnEnable.
        /// </summary>
        public Dictionary<string, Action<object>> ResponseHandlers { get { return _responseHandlers; } set { _responseHandlers = value; } }
        private Dictionary<string, Action<object>> _responseHandlers;

        public void InitializeHandlers()
        {
            // Keys must equal the server's "_cmd" value exactly, since the default string comparer
            // is case-sensitive.
            ResponseHandlers = new Dictionary<string, Action<object>>
            {
                { START_INTRO, StartIntro },
                { TURN , BeginRound}
            };
        }

        public void SubscribeToResponses()
        {
            Extension_Responder.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Extension_Responder.Instance.Unsubscribe(this);
        }

        public void OnEnable()
        {
            // InvariantCulture keeps the dot as the decimal separator whatever the device locale.
            _ = float.TryParse(Application.version, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _appVersion);

            if (!General.IS_LIVE_MODE)
            {
                General.MUTE = true;
            }
            // The map is built before subscribing, because Extension_Responder reads
            // ResponseHandlers as soon as a response arrives.
            InitializeHandlers();
            SubscribeToResponses();
        }

        public void OnJoinRoom()
        {
            // Queued so the text lookup runs on the main thread in a later Update rather than
            // inside the join callback.
            Executor.QueueExecution(ShowCompetitionTimer);
        }
        private void ShowCompetitionTimer()
        {
            FindGameObjects();
        }
        private void Start()
        {
            // The controller is built with a fresh model and the serialized view; no reference to
            // it is kept here.
            _ = new Prize_Controller(new Prize_Model(), _prizeView);
        }
        public void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        public void OnApplicationQuit()
        {
            Comm.Get.Disconnect();
            Comm.Get.Dispose();
        }

        private void StartIntro(object jsonDataObject)
        {
            _introStarted = true;
        }

        private void BeginRound(object jsonDataObject)
        {
            RoundObject = jsonDataObject;
        }

        /// <summary>
        /// The argument is taken as minutes, so 2 gives 120 seconds. FindGameObjects runs first so
        /// CalculateTime has texts to write into before the countdown coroutine starts.
        /// </summary>
        public void SetCompetitionTime(int sec)
        {
            if (_timerStarted)
            {
                return;
            }
            _timerStarted = true;
            FindGameObjects();
            _secondsRemaining = sec * 60;
            CalculateTime(_secondsRemaining);
            StartCoroutine(StartCountdown());
        }

        /// <summary>
        /// Splits a second count by repeated subtraction. For example, 90061 yields 1 day (3661
        /// left), then 1 hour (61 left), then 1 minute, leaving 1 second. The texts are written
        /// only when the days text exists, and the other three are then used without checks. Each
        /// render also repeats the High_Scores_Manager lookup.
        /// </summary>
        public void CalculateTime(int sec)
        {
            var hours = 0;
            var days = 0;
            var minutes = 0;

            while (sec >= 86400)
            {
                days++;
                sec = sec - 86400;
            }
            while (sec >= 3600)
            {
                hours++;
                sec = sec - 3600;
            }
            while (sec >= 60)
            {
                minutes++;
                sec = sec - 60;
            }

            if (_daysDisplay != null)
            {
                _daysDisplay.text = days.ToString();
                _hoursDisplay.text = hours.ToString();
                _minutesDisplay.text = minutes.ToString();
                _secondsDisplay.text = sec.ToString();
                _highScoreManager = Object_Mapper.FindObjectOfType<High_Scores_Manager>();
            }
        }

        public void FindGameObjects()
        {
            // All five texts are replaced only when an object named "Days" exists; the other names
            // are looked up on the assumption that they sit alongside it.
            if (GameObject.Find("Days") != null)
            {
                _daysDisplay = GameObject.Find("Days").GetComponent<Text>();
                _hoursDisplay = GameObject.Find("Hours").GetComponent<Text>();
                _minutesDisplay = GameObject.Find("Mins").GetComponent<Text>();
                _secondsDisplay = GameObject.Find("Seconds").GetComponent<Text>();
                _title = GameObject.Find("countdown_title").GetComponent<Text>();
            }
        }
        /// <summary>
        /// True in any of the three competition phases, so the competition UI shows before, during
        /// and after the competition.
        /// </summary>
        public bool ShowCompetition()
        {
            return CompetitionSoon || CompetitionStarted || CompetitionEnded;
        }
        public bool IsCompetitionOngoing()
        {
            return CompetitionStarted;
        }
        public bool IsCompetitionComingSoon()
        {
            return CompetitionSoon;
        }
        /// <summary>
        /// Waits one second per step. When the count reaches exactly 0, it stops, sets the seconds
        /// text to "0" and sets the title to one of two messages chosen by CompetitionStarted.
        /// Otherwise it renders the new remaining time.
        /// </summary>
        private System.Collections.IEnumerator StartCountdown()
        {
            var timer = true;
            while (timer)
            {
                yield return new WaitForSeconds(1);
                _secondsRemaining--;
                if (_secondsRemaining == 0)
                {
                    timer = false;
                    if (_secondsDisplay != null)
                    {
                        _secondsDisplay.text = "0";
                        var str = CompetitionStarted == true ? "התחרות הסתיימה!" : "התחרות החלה!";
                        _title.text = str;
                    }
                }
                else
                {
                    CalculateTime(_secondsRemaining);
                }
            }
        }
    }
}
