/*
 * Locks the attached Button for one second after each click, so rapid repeat taps are ignored. The
 * coroutine disables the button, waits, then re-enables it. Deactivating the object stops the
 * coroutine, so OnDisable restores interactability whenever a lock is still pending.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Code.UI
{
	[RequireComponent(typeof(Button))]
	public class Ignore_Double_Tap : MonoBehaviour, IPointerClickHandler
	{
		// ---------------------------------------------------[MonoBehaviour]--------------------------------------------------- //
		#region Private Monobehaviour Methods

		private Button _button;
		/// <summary>
		/// True from the start of a lock until the button is re-enabled, by the coroutine or by
		/// OnDisable.
		/// </summary>
		private bool _isLocked;

		private void Awake()
		{
			_button = GetComponent<Button>();
		}

		private void OnDisable()
		{
			if (_isLocked)
			{
				_button.interactable = true;
				_isLocked = false;
			}
		}

		#endregion



		// -------------------------------------------------[Public Methods]---------------------------------------------------- //
		#region Public Methods

		public void OnPointerClick(PointerEventData eventData)
		{
			// The button stays disabled until the coroutine ends, or until the object is disabled
			// mid-wait.
			StartCoroutine(DelayButtonInteractibility());
		}

		#endregion

		private IEnumerator DelayButtonInteractibility()
		{
			_isLocked = true;
			_button.interactable = false;
			yield return new WaitForSeconds(1f);
			_button.interactable = true;
			_isLocked = false;
		}
	}
}
