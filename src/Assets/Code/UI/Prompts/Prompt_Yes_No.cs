/*
 * Two-button question dialog that destroys its GameObject rather than hiding it. Setup does not
 * show the dialog; the yes button runs yesAction and then destroys it, and the no button runs
 * noAction if one is given and otherwise destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Yes_No : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] private Text _messageBody;
        [SerializeField] private Button _yesButton;
        [SerializeField] private Button _noButton;

        //------------------------------------------------------------------ setup
        public void Setup(string message, UnityAction yesAction, UnityAction noAction = null)
        {
            _messageBody.text = message;
            _yesButton.onClick.AddListener(yesAction);
            _yesButton.onClick.AddListener(DestroyMessage);
            // When noAction is supplied, the no button does not destroy the dialog, so it stays
            // until something else closes it.
            _noButton.onClick.AddListener(noAction ?? DestroyMessage);
        }

        public void DestroyMessage()
        {
            Destroy(gameObject);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
