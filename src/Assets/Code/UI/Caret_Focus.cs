/*
 * Hides a TextMeshPro input field's placeholder while the field is selected, activates the field,
 * and shows the placeholder again on deselect. At the end of the frame after selection, it finds
 * the child selection caret and sets the caret's right offset to 6 units in from its parent's
 * edge. A caret width of zero in the inspector keeps the field's own width.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace Assets.Code.UI
{
    public class Caret_Focus : MonoBehaviour
    {
        private TMP_SelectionCaret _caret;
        [SerializeField] private int _caretWidth;
        [SerializeField]private float _distanceFromEdge;

        [SerializeField] private TMP_InputField _inputField;

        private void Awake()
        {
            _inputField.onSelect.AddListener(Focused);
            _inputField.onDeselect.AddListener(LostFocus);
            if (_caretWidth != 0) _inputField.caretWidth = _caretWidth;
        }

        private void OnDestroy()
        {
            // Only the select listener is removed here; the deselect listener added in Awake stays
            // registered.
            _inputField.onSelect.RemoveAllListeners();
        }

        private void LostFocus(string arg0)
        {
            _inputField.placeholder.gameObject.SetActive(true);
        }

        private void Focused(string arg0)
        {
            _inputField.placeholder.gameObject.SetActive(false);
            _inputField.ActivateInputField();
            StartCoroutine(ShowCaret());
        }

        private IEnumerator ShowCaret()
        {
            yield return new WaitForEndOfFrame();
            _caret = GetComponentInChildren<TMP_SelectionCaret>();

            if (_caret != null)
            {
                var rect = _caret.rectTransform;
                rect.offsetMax = new Vector2(-6, rect.offsetMax.y);
            }
        }
    }
}
