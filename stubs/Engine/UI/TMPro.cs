// Stand-in for TextMesh Pro (TMPro): text components that hold their text and style, and
// TMP_InputField with its text, focus and events. Nothing is drawn.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { Center = 514, MidlineLeft = 4097, MidlineRight = 4100 }

    public class TMP_FontAsset : ScriptableObject { }

    public class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public TMP_FontAsset font { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public bool isRightToLeftText { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>The caret object that a focused input field shows.</summary>
    public class TMP_SelectionCaret : MaskableGraphic { }

    public class TMP_Dropdown : Selectable
    {
        public int value { get; set; }
    }

    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }

        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public class SelectionEvent : UnityEvent<string> { }

        private TMP_Text m_TextComponent;
        private Graphic m_Placeholder;
        private string _text = "";
        private ContentType _contentType;
        private bool _focused;

        /// <summary>Set by the scene list (TMP_InputField.textComponent=@Path), else made on Awake.</summary>
        public TMP_Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public Graphic placeholder { get => m_Placeholder; set => m_Placeholder = value; }

        /// <summary>
        /// A field that the scene gave no text or placeholder gets them as children, as the editor
        /// makes them; the game's fields show their text through RTLTextMeshPro.
        /// </summary>
        private void Awake()
        {
            if (m_TextComponent == null) m_TextComponent = Child<RTLTMPro.RTLTextMeshPro>("Text");
            if (m_Placeholder == null) m_Placeholder = Child<TextMeshProUGUI>("Placeholder");
            ForceLabelUpdate();
        }

        private T Child<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>Setting a different text fires onValueChanged and shows it in textComponent.</summary>
        public string text
        {
            get => _text;
            set
            {
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                ForceLabelUpdate();
                onValueChanged.Invoke(_text);
            }
        }

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();

        public int characterLimit { get; set; }
        public int caretWidth { get; set; } = 1;
        public InputType inputType { get; set; }

        /// <summary>As in the engine, a content type other than Custom sets the input type.</summary>
        public ContentType contentType
        {
            get => _contentType;
            set
            {
                _contentType = value;
                if (value == ContentType.Custom) return;
                inputType = value == ContentType.Password || value == ContentType.Pin ? InputType.Password
                    : value == ContentType.Autocorrected ? InputType.AutoCorrect : InputType.Standard;
                ForceLabelUpdate();
            }
        }

        /// <summary>Takes keyboard input: an active, interactable field gets focus.</summary>
        public void ActivateInputField()
        {
            if (isActiveAndEnabled && interactable) _focused = true;
        }

        /// <summary>Loses focus; a field that had it fires onEndEdit.</summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!_focused) return;
            _focused = false;
            onEndEdit.Invoke(_text);
        }

        public void MoveToEndOfLine(bool shift, bool ctrl) { }

        /// <summary>Shows the text in textComponent, masked for a password.</summary>
        public void ForceLabelUpdate()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = inputType == InputType.Password ? new string('*', _text.Length) : _text;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            onSelect.Invoke(_text);
            ActivateInputField();
        }

        internal override void OnDeselected()
        {
            DeactivateInputField();
            onDeselect.Invoke(_text);
        }
    }
}
