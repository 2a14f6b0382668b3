/*
 * Moves focus from one TMP input field to another when Tab is released. Select and deselect
 * listeners track whether the first field has focus, and Update checks the key on each frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.UI
{
    public class Switch_InputField : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField _inputField;

        [SerializeField]
        private TMP_InputField _inputFieldSwitchTo;

        private bool _focused;

        private void Awake()
        {
            _inputField.onSelect.AddListener(Focused);
            _inputField.onDeselect.AddListener(LostFocus);
        }

        private void OnDestroy()
        {
            _inputField.onSelect.RemoveAllListeners();
        }

        private void LostFocus(string arg0)
        {
            _focused = false;
        }

        /// <summary>
        /// Also activates the field, so it accepts typing as soon as it is selected.
        /// </summary>
        private void Focused(string arg0)
        {
          _focused = true;
          _inputField.ActivateInputField();
        }

        private void Update()
        {
            // GetKeyUp fires once per release, so holding Tab moves focus only once.
            if(Input.GetKeyUp(KeyCode.Tab) && _focused)
            {
                SwitchToNextInputField();
            }
        }

        public void SwitchToNextInputField()
        {
            _inputFieldSwitchTo.Select();
            _inputFieldSwitchTo.ActivateInputField();
        }
    }
}
