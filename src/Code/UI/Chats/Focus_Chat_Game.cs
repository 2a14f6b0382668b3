/*
 * Routes keyboard input to the chat. While the chat is not latched as focused, any key press other
 * than mouse buttons and Space focuses the scene's Chat_InputField. While the field has focus,
 * holding Space past the threshold deactivates the field, calls Mic_Side_Helper.SpaceDownFromChat
 * and clears the latch, but only when a Mic_Side_Helper exists. Chat_InputField calls
 * NotFocusedOnInputField when it loses focus, so the next key refocuses it.
 */
using Assets.Code.Auxiliary;
using Code.Games.Trivia;
using UnityEngine;


namespace Code.UI.Chats
{
    public class Focus_Chat_Game : MonoBehaviour
    {
        private float _spaceTimeHeld;
        private bool _focusedOnInputfield;

        private bool _spaceHeld;

        /// <summary>
        /// Seconds Space must stay down; at 60 fps that is roughly 12 or 13 frames.
        /// </summary>
        private const float HOLD_THRESHHOLD = 0.2f;

        private void OnEnable()
        {
            // Resets the hold timer on each enable, so a hold cut short by disabling does not
            // carry over.
            _spaceTimeHeld = 0;
        }

// Update is called once per frame

        private void Update()
        {
            if (!_focusedOnInputfield)
            {
                // Scans every KeyCode value each frame; names containing "Mouse" are skipped so
                // clicks do not grab focus, and Space is left to the hold check below.
                foreach (KeyCode tempKey in System.Enum.GetValues(typeof(KeyCode)))
                {
                    if (Input.GetKeyDown(tempKey) && !tempKey.ToString().Contains("Mouse") &&
                        tempKey != KeyCode.Space &&
                        Object_Mapper.FindObjectOfType<Chat_InputField>() != null)
                    {
                        Object_Mapper.FindObjectOfType<Chat_InputField>().Focus();
                        if (Object_Mapper.FindObjectOfType<Chat_InputField>().LetterWritten(tempKey.ToString()))
                        {
                            _focusedOnInputfield = true;
                        }
                    }
                }
            }

            // Also runs when the field gained focus by a click, because IsFocused is read
            // directly; when no field exists, the null-conditional counts it as unfocused.
            if (_focusedOnInputfield||Object_Mapper.FindObjectOfType<Chat_InputField>()?.IsFocused == true)
            {
                if (Input.GetKey(KeyCode.Space))
                {
                    _spaceTimeHeld += Time.deltaTime;
                    Debug.LogError(_spaceTimeHeld);
                    if (_spaceTimeHeld > HOLD_THRESHHOLD)
                    {
                        // The timer resets once the threshold is crossed even without a
                        // Mic_Side_Helper, so nothing carries into the next hold.
                        _spaceTimeHeld = 0;
                        if (Object_Mapper.FindObjectOfType<Mic_Side_Helper>() != null)
                        {
                            if (Object_Mapper.FindObjectOfType<Chat_InputField>() != null)
                            {
                                Object_Mapper.FindObjectOfType<Chat_InputField>().Deactivate();
                            }

                            Object_Mapper.FindObjectOfType<Mic_Side_Helper>().SpaceDownFromChat();
                            _focusedOnInputfield = false;
                        }
                    }
                }

                if (Input.GetKeyUp(KeyCode.Space))
                {
                    // Releasing Space early discards the partial hold.
                    _spaceTimeHeld = 0;
                }
            }
        }

        public void NotFocusedOnInputField()
        {
            _focusedOnInputfield = false;
        }
    }
}
