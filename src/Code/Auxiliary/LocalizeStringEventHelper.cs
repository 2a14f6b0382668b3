/*
 * Extends the localized string event so each localized value is written into whichever text
 * component sits on the object. The value goes to the RTL variant if present, otherwise to a plain
 * TextMeshPro text. Awake finds the component and subscribes SetString to OnUpdateString. Each
 * UpdateString then lets the base class raise that event before setting right-to-left rendering
 * and optional alignment, based on whether the value contains Hebrew letters.
 */
using static Assets.Code.Auxiliary.Util;
using RTLTMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using TextAlignmentOptions = TMPro.TextAlignmentOptions;

namespace Code.Auxiliary
{
    public class LocalizeStringEventHelper : LocalizeStringEvent
    {
        [SerializeField] private bool _multiLine;
        [SerializeField] private bool _fixAlignment;

        private RTLTextMeshPro _rtlTextMesh;
        private TMPro.TextMeshProUGUI _textMesh;
        
        #region Unity Methods
        private void Awake()
        {
            // The RTL component wins if both exist, so at most one field is set; with neither,
            // SetString and the direction fixes do nothing.
            if (GetComponent<RTLTextMeshPro>() != null)
            {
                _rtlTextMesh = GetComponent<RTLTextMeshPro>();
            }
            else if (GetComponent<TMPro.TextMeshProUGUI>() != null)
            {
                _textMesh = GetComponent<TMPro.TextMeshProUGUI>();
            }
            
            // Subscribed in Awake so the text is written every time the localized string updates.
            OnUpdateString.AddListener(SetString);
        }
        
        #endregion

        public void SetString(string text)
        {
            if (_rtlTextMesh != null)
            {
                _rtlTextMesh.text = text;
            }
            else if (_textMesh != null)
            {
                _textMesh.text = text;
            }
        }

        private void OnDestroy()
        {
            // Clears every listener on the event, including any assigned in the inspector, not
            // only SetString.
            OnUpdateString.RemoveAllListeners();
        }

        protected override void UpdateString(string value)
        {
            // Runs first so the text is written before its direction and alignment are adjusted.
            base.UpdateString(value);
            
            //word wrap fix
            if (_textMesh != null)
            {
                // Hebrew content switches on right-to-left rendering; with _fixAlignment the text
                // is right-aligned for Hebrew and left-aligned otherwise.
                bool containHebrew = Text.ContainsHebrewLetters(value);
                GetComponent<TMPro.TextMeshProUGUI>().isRightToLeftText = containHebrew;
                if (_fixAlignment)
                {
                    _textMesh.alignment = containHebrew ? TextAlignmentOptions.MidlineRight : TextAlignmentOptions.MidlineLeft;
                }
            }
            
            // RTL components are adjusted only when _multiLine is set; otherwise they keep their
            // existing ForceFix and alignment.
            if (_multiLine && _rtlTextMesh != null)
            {
                bool containHebrew = Text.ContainsHebrewLetters(value);
                _rtlTextMesh.ForceFix = containHebrew;
                
                if (_fixAlignment)
                {
                    _rtlTextMesh.alignment =
                        containHebrew ? TextAlignmentOptions.MidlineRight : TextAlignmentOptions.MidlineLeft;
                }
            }
        }
    }
}
