/*
 * Runs a configurable UnityEvent when Return or keypad Enter is pressed while a TMP input field is
 * selected. The field's select and deselect listeners keep _focused in step with it, and Update
 * polls the two keys every frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.UI
{
	public class Inputfield_Enter: MonoBehaviour
	{
		#region Variables
		[SerializeField] private TMP_InputField _inputField;
		[SerializeField] private UnityEvent _action;

		private bool _focused;
		#endregion

		#region // ----------- [Built-In MonoBehaviour Methods] ----------- //
		private void Awake()
		{
			_inputField.onSelect.AddListener(Focused);
			_inputField.onDeselect.AddListener(LostFocus);
		}

		private void OnDestroy()
		{
			_inputField.onSelect.RemoveAllListeners();
		}
		#endregion

		#region // ----------- [Private Methods] ----------- //

		private void LostFocus(string arg0)
		{
			_focused = false;
		}

		private void Focused(string arg0)
		{
			_focused = true;
			// Puts the field straight into editing mode when it is selected, so typing and Enter
			// work at once.
			_inputField.ActivateInputField();
		}

		#endregion

		#region // ----------- [Input Handling] ----------- //

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
				if (_focused) {
					_action?.Invoke();
				}
			}
		}
		#endregion
	}
}
