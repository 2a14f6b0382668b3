/*
 * Wraps a TextMeshPro input field for the public chat. It tracks focus, sets the RTL text
 * direction from the first typed character, adjusts the caret after layout, and sends the text to
 * the Chats_List_Panel on Enter or through SendMessage. The field's select and deselect callbacks
 * set and clear _focused, as does LetterWritten, and Deactivate and application refocus clear it.
 * After a send, _changeText blocks further sends until ValueChanged is called again. The panel's
 * MessageSentEvent then empties the field, and an optional Focus_Chat_Game is told when focus is
 * lost.
 */
using System.Collections;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using Assets.Code.UI;
using Code.Games.Trivia;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.Events;


namespace Code.UI.Chats
{
    public class Chat_InputField : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _inputField;
        /// <summary>
        /// Zero leaves the input field's own caret width untouched; see Awake.
        /// </summary>
        [SerializeField] private int _caretWidth;
        /// <summary>
        /// May be null; LostFocus checks it before notifying.
        /// </summary>
        [SerializeField] private Focus_Chat_Game _focusChatGame;

        /// <summary>
        /// ShowCaret looks this up again at the end of each frame instead of caching it once.
        /// </summary>
        private TMP_SelectionCaret _caret;

        /// <summary>
        /// Set after a send and cleared by ValueChanged; while it is true, SendMessage returns
        /// without sending, so one text is sent at most once.
        /// </summary>
        private bool _changeText;
        public bool IsFocused => _focused;

        private bool _focused;
        /// <summary>
        /// Starts true, so the first real change is a call to ChangeTextDirection(false).
        /// </summary>
        private bool _isHebrew = true;

        // Use this for initialization
        private void Awake()
        {
            _inputField.onSelect.AddListener(Focused);
            _inputField.onDeselect.AddListener(LostFocus);

            if (_caretWidth != 0)
            {
                _inputField.caretWidth = _caretWidth;
            }
        }

        public void ChangeTextDirection(bool isHebrew)
        {
            // Returns early when the requested direction equals the current one, so the text
            // component is only touched on an actual change.
            if (isHebrew && _isHebrew || !isHebrew && !_isHebrew)
                return;
            _isHebrew = isHebrew;
            ((RTLTextMeshPro) _inputField.textComponent).ChangeForceFix(_isHebrew);
        }

        private void OnDestroy()
        {
            _inputField.onSelect.RemoveAllListeners();
        }

        private void OnEnable()
        {
            // Subscribes so that a sent message empties the field; OnDisable removes the same
            // handler.
            Object_Mapper.FindObjectOfType<Chats_List_Panel>().MessageSentEvent += ClearInputText;
        }

        private void OnDisable()
        {
            Object_Mapper.FindObjectOfType<Chats_List_Panel>().MessageSentEvent -= ClearInputText;
        }

        private void LostFocus(string arg0)
        {
            _focused = false;

            if (_focusChatGame != null)
            {
                _focusChatGame.NotFocusedOnInputField();
            }
        }

        public void ValueChanged()
        {
            #region Hebrew

            // Direction is decided only when the text is exactly one character long: typing 'a'
            // into an empty field switches to non-Hebrew, and later characters leave it unchanged.
            if (_inputField.text.Length == 1)
            {
                    bool isHeb = !_inputField.text[0].ToString().ContainsEnglishLetters();
                ChangeTextDirection( isHeb);
            }

            #endregion

            // Any edit re-arms SendMessage.
            _changeText = false;

            if (_focused)
            {
                StartCoroutine(ShowCaret());
            }
        }

        private void Focused(string arg0)
        {
            _focused = true;
            
            // Hides the placeholder as soon as the field is selected.
            _inputField.placeholder.gameObject.SetActive(false);
            _inputField.ActivateInputField();
            
           
            StartCoroutine(ShowCaret());
        }

        public void OnEndEdit()
        {
        }

        private void OnApplicationFocus(bool focusStatus)
        {
            // Regaining application focus deactivates the field and marks it unfocused, so the
            // user must select it again.
            if (focusStatus)
            {
                Deactivate();
            }
        }

        public void Deactivate()
        {
            _inputField.DeactivateInputField();
            _focused = false;
        }


        private IEnumerator ShowCaret()
        {
            // Waits until the end of the frame so the caret child can be found and adjusted after
            // this frame's layout.
            yield return new WaitForEndOfFrame();
            _caret = GetComponentInChildren<TMP_SelectionCaret>();
            if (_caret != null)
            {
                RectTransform caretRect = _caret.rectTransform;
                var offsetMax = caretRect.offsetMax;
                // Pins the caret's right-edge offset at -6 and keeps its vertical offset.
                offsetMax = new Vector2(-6f, offsetMax.y);
                caretRect.offsetMax = offsetMax;
            }
        }

        private void ClearInputText()
        {
            _inputField.text = string.Empty;
        }

        public void ValidateChars()
        {
            _inputField.text = _inputField.text.RemoveSpecialCharactersSolmevik();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                // Either Enter key sends only while the field has focus and non-empty text; the
                // click sound plays before sending.
                if (!string.IsNullOrEmpty(_inputField.text) && _focused)
                {
                    Mono_Singleton<Sound_Manager>.Instance.PlayClickSound();
                    SendMessage();
                }
            }
        }

        public void SendMessage()
        {
            
            if(_changeText)
                return;

            // The text is sent as typed; clearing comes later through the panel's
            // MessageSentEvent.
            Object_Mapper.FindObjectOfType<Chats_List_Panel>().SendPublicMessage(_inputField.text, Chat_Type.Keyboard);
            
            _changeText = true;
        }

        public void Focus()
        {
            _inputField.ActivateInputField();
            _inputField.Select();
            // Moves the caret to the end of the existing text.
            _inputField.MoveToEndOfLine(false, true);
            StartCoroutine(ShowCaret());
        }

        /// <summary>
        /// Selects and activates the field and marks it focused; it always returns true, so the
        /// caller's check always passes.
        /// </summary>
        public bool LetterWritten(string toString)
        {
            _inputField.Select();
            _inputField.ActivateInputField();

            _focused = true;
            return true;
        }

        public void Disable()
        {
            _inputField.interactable = false;
            _inputField.placeholder.gameObject.SetActive(false);
        }
    }
}
