/*
 * A confirmation popup with a title, a message and yes/no callbacks. Either button runs its
 * callback, if set, and then closes through Base_Popup.Hide, which destroys the popup.
 */
using RTLTMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Code.solnonia.Code.Login
{
    public class Delete_Popup : Base_Popup
    {
        private UnityAction _yesAction;
        private UnityAction _noAction;
        [SerializeField]
        private RTLTextMeshPro _title;

        /// <summary>
        /// noAction may be omitted; NoAction then only closes the popup.
        /// </summary>
        public void SetupPopup(string title, string content, UnityAction yesAction, UnityAction noAction = null)
        {
            _yesAction = yesAction;
            _noAction = noAction;

            _message.text = content;
            _title.text = title;

            Show();
        }

        public void YesAction()
        {
            _yesAction?.Invoke();
            Hide();
        }

        public void NoAction()
        {
            _noAction?.Invoke();
            Hide();
        }
    }
}
