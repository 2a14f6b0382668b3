/*
 * Runs a hold-to-talk microphone button: speech recognition starts only after a press is held
 * longer than 0.2 seconds, and the recognized answer goes to the callback given in Setup.
 * OnClickDown checks the press and enables the component so Update can time the hold. Update
 * starts recording at the threshold and disables itself. OnClickUp then treats the press as a tap,
 * or stops recording through DelayStop, which subscribes QuestionAnswered to the recognizer's
 * success event. While a result is pending, every button in the scene is set to processing, and
 * QuestionAnswered or FailedRecognition clears that again. The helpers at the end search the scene
 * and act on every Recording_Button of a chosen RecordingType, this one included.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using RTLTMPro;

using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using static Assets.Code.Auxiliary.Util;
using SmartFoxClientAPI;
using Code.Auxiliary;
using Assets.Code.UI;

namespace Assets.Code.Games.Trivia
{
    public class Recording_Button : MonoBehaviour
    {
        [SerializeField]
        private Sprite _pressedSprite, _regularSprite, _disableSprite, _highlightedSprite, _errorSprite, _micDisable, _micEnable;

        [SerializeField]
        private Image _mic, _recordIcon;

        [SerializeField]
        private Animator _bgAnimator;

        [SerializeField]
        private Image _bg, _bottom;

        [SerializeField]
        private AudioClip _start, _end;

        /// <summary>
        /// Passed to the recognizer's start handler when Update begins a recording.
        /// </summary>
        [SerializeField]
        private bool _includePhrases;

        [SerializeField]
        private GameObject _process;

        [SerializeField]
        private Speech_Volume[] _volumeBars;

        [SerializeField]
        private Speech_Volume_Scale _circle;

        [SerializeField]
        private RTLTextMeshPro _lang;
        
        [SerializeField]
        private GameObject _input;

        /// <summary>
        /// Used only to scale the language label font: the Game type gets 1.5 times the base size.
        /// </summary>
        [SerializeField]
        private ChatType _type;

        /// <summary>
        /// Decides what a short tap does, and which group helpers reach this button.
        /// </summary>
        [SerializeField]
        private global::Code.Auxiliary.RecordingType _recordingType;

        private enum Language_Type { English, Hebrew };

        private Language_Type _language;
        private System.Action<Speech_Answer> _questionAnswered;

        private System.Action _holdLonger;

        /// <summary>
        /// _processing blocks new presses while a result is pending. _turnEnded blocks them from
        /// TurnEnded until TurnStarted or DelayEnable. _minHeldTime is set when Update passed the
        /// hold threshold and recording started.
        /// </summary>
        private bool _processing, _ignoreFirstProcess, _turnEnded, _minHeldTime;

        private System.DateTime _onClickDownTime;

        private long _id;

        private System.Collections.Generic.List<float> _recordingLength;

        public bool Holding
        {
            get { return _holding; }
        }

        public global::Code.Auxiliary.RecordingType RecordingType
        {
            get { return _recordingType; }
        }

        public long Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// The failure handler stays subscribed until OnDestroy or Unregister removes it.
        /// </summary>
        private void Awake()
        {
            Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().OnVoiceRecognitionFailed += FailedRecognition;
        }

        /// <summary>
        /// Without this call, answers and short taps in game mode invoke nothing, because both
        /// callbacks are invoked with a null check.
        /// </summary>
        public void Setup(System.Action<Speech_Answer> questionAnswered, System.Action holdLonger)
        {
            _questionAnswered = questionAnswered;
            _holdLonger = holdLonger;
        }

        /// <summary>
        /// Sets the recognizer to English without changing _language, which starts as English
        /// because that is the enum's first member.
        /// </summary>
        public void ForceEnglish()
        {
            var recManager = Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>();
            recManager.SetLanguage(true);
        }

        /// <summary>
        /// Toggles the label and the recognizer together. For example, switching to Hebrew on a
        /// Game-type button sets the font to 24 × 1.5 = 36, and switching back to English sets it
        /// to 20 × 1.5 = 30; other types keep 24 and 20.
        /// </summary>
        public void ChangeLanguage()
        {
            var recManager = Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>();

            if (_language == Language_Type.English)
            {
                _language = Language_Type.Hebrew;
                _lang.text = "עב";
                _lang.fontSize = 24 * (_type == ChatType.Game ? 1.5f : 1f);
                recManager.SetLanguage(false);

                return;
            }

            if (_language == Language_Type.Hebrew)
            {
                _language = Language_Type.English;
                _lang.text = "EN";
                _lang.fontSize = 20 * (_type == ChatType.Game ? 1.5f : 1f);
                recManager.SetLanguage(true);
            }
        }


        /// <summary>
        /// Every button subscribes in Awake, so one failure resets each of them. Removing a success
        /// handler that is not subscribed has no effect.
        /// </summary>
        private void FailedRecognition()
        {
            Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().OnVoiceRecognitionSuccess -= QuestionAnswered;
            ShowProcess(false);
            _processing = false;

            if (_turnEnded == false)
                EnableButton();
        }

        public void OnClickDown()
        {
            _holding = true;

            // The key is written only when the panel reports that it showed the explanation, so it
            // is tried again on later presses until then.
            if (PlayerPrefs.HasKey("record") == false)
            {
                if (Object_Mapper.FindObjectOfType<Chats_List_Panel>().ShowRecordingExplanation() == true)
                {
                    PlayerPrefs.SetString("record", "true");
                }
            }

            if (Object_Mapper.FindObjectOfType<Speech_Error_Notification>() != null)
            {
                Object_Mapper.FindObjectOfType<Speech_Error_Notification>().DestroyMe();
            }

            // A rejected press leaves _ready false and Update disabled, so no recording starts and
            // the matching OnClickUp returns early.
            if (Object_Mapper.FindObjectOfType<Microphone_Manager>().MicrophoneConnected() == false ||
                _processing == true || _turnEnded == true)
            {
                _ready = false;
                return;
            }

            if (_volumeBars != null)
            {
                foreach (var item in _volumeBars)
                {
                    item.DisplayVolume(true);
                }
            }

            if (_circle != null)
            {
                _circle.DisplayVolume(true);
            }

            _time = DateTime.Now;

            _ready = true;

            _ignoreFirstProcess = _processing;

            // A button with no language label always records in English.
            if (_lang == null)
            {
                ForceEnglish();
            }

            // Turns on Update, which times the hold.
            enabled = true;
        }

        public void OnClickUp()
        {
            _holding = false;

            // Turning the component off here means a release before 0.2 seconds never starts a
            // recording.
            enabled = false;

            _deltaTime = 0;
            
            // A rejected press does nothing else.
            if (_ready == false)
            {
                return;
            }

			Sound_Manager.Instance.PlaySound(_end);

			// Released before the threshold, the press counts as a tap: a chat button toggles
			// language, a game button asks for a longer hold, and nothing is recorded or sent.
			if (_minHeldTime == false)
			{
				if (_recordingType == global::Code.Auxiliary.RecordingType.Chat)
				{
					ChangeLanguage();
				}

				else
				{
					_holdLonger?.Invoke();
				}

				if (_regularSprite != null)
				{
					_recordIcon.sprite = _regularSprite;
				}

				return;
			}
			// Recording did start, so it is stopped after a short delay and the result is awaited.
			StartCoroutine(DelayStop());

			if (_volumeBars != null)
			{
				foreach (var item in _volumeBars)
				{
					item.DisplayVolume(false);
				}
			}

			if (_circle != null)
			{
				_circle.DisplayVolume(false);
			}

			IncreaseThemeVolume();

			// Sets every button in the scene, this one included, to processing, so no other
			// recording can begin while this result is pending.
			var recordingButtons = FindObjectsOfType<Recording_Button>();

			foreach (var recordButton in recordingButtons)
			{
				recordButton.DisableRecorders();
			}

			// Update turns these bars back on when the next recording starts.
			if (_recordingType == global::Code.Auxiliary.RecordingType.Chat)
			{
				foreach (var item in _volumeBars)
				{
					item.gameObject.SetActive(false);
				}
			}

			if (_input != null)
			{
				_input.SetActive(true);
			}

			// Cleared so that the next press has to pass the threshold again.
			_minHeldTime = false;
            _processing = true;

            DisableButton();
            ShowProcess(true);
        }

        /// <summary>
        /// A press still being held is released first, so its recording stops and its result is
        /// still awaited, but the spinner is hidden. Setting _turnEnded keeps FailedRecognition and
        /// EnableGameRecorder from re-enabling the button.
        /// </summary>
        public void TurnEnded()
        {
            if (_holding == true)
            {
                OnClickUp();
                _process.SetActive(false);
            }

            _turnEnded = true;
            DisableRecorders();
        }

        public void TimesUp()
        {
            TurnEnded();
        }

        private bool _holding;
        private DateTime _time;
        private float _deltaTime;
        /// <summary>
        /// Runs only while enabled, which OnClickDown turns on and OnClickUp or this method turns
        /// off. Frame times add up, so at 60 fps about 13 frames pass before _deltaTime exceeds
        /// 0.2. The block then runs once and disables the component.
        /// </summary>
        private void Update()
        {
            _deltaTime += Time.deltaTime;
            _onClickDownTime = DateTime.Now;

            if (_deltaTime > 0.2f)
            {
                Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().StartRecordButtonOnClickHandler(_includePhrases);

                if (_volumeBars != null)
                {
                    foreach (var item in _volumeBars)
                    {
                        item.gameObject.SetActive(true);
                    }
                }

                // The theme is turned down for the recording and restored through
                // IncreaseThemeVolume in OnClickUp.
                LowerThemeVolume();

                if(_circle != null)
                {
                    _circle.gameObject.SetActive(true);
                }

                if(_input != null)
                {
                    _input.SetActive(false);
                }

                _minHeldTime = true;
                _deltaTime = 0;
                enabled = false;

                Sound_Manager.Instance.PlaySound(_start);
               
                if (_pressedSprite != null)
                {
                    _recordIcon.sprite = _pressedSprite;
                }
            }
        }

        private bool _ready;

        /// <summary>
        /// Also sets _processing, so OnClickDown rejects presses and highlight changes are ignored
        /// until EnableRecorders.
        /// </summary>
        public void DisableRecorders()
        {
            DisableButton();
            _processing = true;
        }

        public void EnableRecorders()
        {
            EnableButton();
            _processing = false;
        }

        /// <summary>
        /// Releases the press only while the hold is still being timed, because enabled is true
        /// only from OnClickDown until the threshold or the release.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus == false && enabled == true)
            {
                OnClickUp();
            }
        }

        /// <summary>
        /// Runs on the recognizer's success event after DelayStop subscribed it. A forwarded answer
        /// unsubscribes the handler; when _ignoreFirstProcess is set, the result is dropped and the
        /// flag cleared instead. Chat buttons come back at once and game buttons 0.75 seconds
        /// later. Any exception is swallowed.
        /// </summary>
        private void QuestionAnswered(Speech_Answer answer)
        {
            try
            {
                ShowProcess(false);

                if (_ignoreFirstProcess == false)
                {
                _questionAnswered?.Invoke(answer);
                    Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().OnVoiceRecognitionSuccess -= QuestionAnswered;
                }

                else
                {
                    _ignoreFirstProcess = false;
                }

                EnableChatRecorders();

                StartCoroutine(EnableGameRecorder());
            }

            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Skipped if the turn ended during the wait.
        /// </summary>
        private System.Collections.IEnumerator EnableGameRecorder()
        {
            yield return new WaitForSeconds(0.75f);

            if (_turnEnded == false)
            {
                EnableGameRecorders();
            }
        }

        /// <summary>
        /// Subscribes before the stop call so the handler is in place when a result arrives.
        /// Recording keeps running for 0.15 seconds after release, and the current language is
        /// applied just before the stop.
        /// </summary>
        private System.Collections.IEnumerator DelayStop()
        {
            Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().OnVoiceRecognitionSuccess += QuestionAnswered;

            yield return new WaitForSeconds(0.15f);

            Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().SetLanguage(_language == Language_Type.English);

            Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().StopRecordButtonOnClickHandler(this);
        }

        /// <summary>
        /// Clears the turn-ended block and re-enables both the look and the processing state.
        /// </summary>
        public void TurnStarted()
        {
            _turnEnded = false;
            EnableRecorders();
            RegularColor();
        }

        /// <summary>
        /// All changes depend on _disableSprite being set. Alpha 0.28 dims the language label
        /// without changing its color.
        /// </summary>
        public void DisableButton()
        {
            if (_disableSprite != null)
            {
                _recordIcon.sprite = _disableSprite;

                if (_micDisable != null)
                {
                    _mic.sprite = _micDisable;
                }

                if (_bg != null)
                {
                    _bg.color = new Color(1, 1, 1, 0.051f);
                }

                if (_bottom != null)
                {
                    _bottom.color = Colors.HexToColor("191E2D");
                }

                if (_lang != null)
                {
                    _lang.color = new Color(_lang.color.r, _lang.color.g, _lang.color.b, 0.28f);
                }
            }
        }

        public void HighlightButton()
        {
            // Ignored while processing, so the disabled look stays in place.
            if (_highlightedSprite != null && _processing == false)
            {
            	_recordIcon.sprite = _highlightedSprite;
            }
        }

        public void UnhighlightButton()
        {
            if (_regularSprite != null && _processing == false)
            {
                _recordIcon.sprite = _regularSprite;
            }
        }

        /// <summary>
        /// Shows the error sprite, then after 2 seconds DelayEnable clears _turnEnded and restores
        /// the regular look. _processing is left unchanged.
        /// </summary>
        public void ErrorButton()
        {
            try
            {
                if (_errorSprite != null)
                {
                    _recordIcon.sprite = _errorSprite;
                }

                StartCoroutine(DelayEnable());
            }
            catch (MissingReferenceException e)
            {
                Console.WriteLine(e);
               
            }
        }

        private System.Collections.IEnumerator DelayEnable()
        {
            yield return new WaitForSeconds(2f);
            _turnEnded = false;
            EnableButton();
        }

        /// <summary>
        /// Changes only the look; _processing is left to EnableRecorders.
        /// </summary>
        public void EnableButton()
        {
            try
            {
                if (_regularSprite != null)
                {
                    // Keeps the pressed icon during an active recording, when another button's
                    // result re-enables every chat button.
                    if (_ready == true && _recordIcon.sprite == _pressedSprite)
                    {
                        return;
                    }

                    _recordIcon.sprite = _regularSprite;

                    if (_micEnable != null)
                    {
                        _mic.sprite = _micEnable;
                    }

                    if (_bg != null)
                    {
                        _bg.color = Colors.HexToColor("008AFF", 29);
                    }

                    if (_bottom != null)
                    {
                        _bottom.color = Colors.HexToColor("0733B9");
                    }

                    if (_lang != null)
                    {
                        _lang.color = new Color(_lang.color.r, _lang.color.g, _lang.color.b, 1);
                    }
                }
            }
            catch (MissingReferenceException e)
            {
                Console.WriteLine(e);
                
            }
        }

        public void LowerThemeVolume()
        {
            Sound_Manager.Instance.LowerThemeVolume(0.05f);
        }

        public void IncreaseThemeVolume()
        {
            Sound_Manager.Instance.ReturnThemeVolume();
        }

        /// <summary>
        /// Both result colors simply show the disabled look.
        /// </summary>
        public void SuccessColor()
        {
          DisableButton();
        }

        public void FailColor()
        {
            DisableButton();
        }

        public void RegularColor()
        {
        }

        private void ShowProcess(bool enable)
        {
            if (_process != null)
            {
                _process.gameObject.SetActive(enable);
            }
        }

        private void OnDestroy()
        {
            Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().OnVoiceRecognitionSuccess -= QuestionAnswered;

            Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().OnVoiceRecognitionFailed -= FailedRecognition;
        }

        /// <summary>
        /// Removes only the failure handler; a pending success subscription stays until
        /// QuestionAnswered or OnDestroy removes it.
        /// </summary>
        public void Unregister()
        {
            Object_Mapper.FindObjectOfType<Speech_Recognition_Manager>().OnVoiceRecognitionFailed -= FailedRecognition;
        }

        /// <summary>
        /// Each helper searches the scene and calls EnableRecorders or DisableRecorders on every
        /// button whose own _recordingType matches, setting both the look and _processing.
        /// </summary>
        public void EnableAllRecorders()
        {
            var buttons = FindObjectsOfType<Recording_Button>();

            foreach (var button in buttons)
            {
                button.EnableRecorders();
            }
        }

        public void EnableChatRecorders()
        {
            var buttons = FindObjectsOfType<Recording_Button>();

            foreach (var button in buttons)
            {
                if (button._recordingType == global::Code.Auxiliary.RecordingType.Chat)
                {
                    button.EnableRecorders();
                }
            }
        }

        public void EnableGameRecorders()
        {
            var buttons = FindObjectsOfType<Recording_Button>();

            foreach (var button in buttons)
            {
                if (button._recordingType == global::Code.Auxiliary.RecordingType.Game)
                {
                    button.EnableRecorders();
                }
            }
        }

        public void DisableAllRecorders()
        {
            var buttons = FindObjectsOfType<Recording_Button>();

            foreach (var button in buttons)
            {
                button.DisableRecorders();
            }
        }
        public void DisableChatRecorders()
        {
            var buttons = FindObjectsOfType<Recording_Button>();

            foreach (var button in buttons)
            {
                if (button._recordingType == global::Code.Auxiliary.RecordingType.Chat)
                {
                    button.DisableRecorders();
                }
            }
        }

        public void DisableGameRecorders()
        {
            var buttons = FindObjectsOfType<Recording_Button>();

            foreach (var button in buttons)
            {
                if (button._recordingType == global::Code.Auxiliary.RecordingType.Game)
                {
                    button.DisableRecorders();
                }
            }
        }
    }
}
