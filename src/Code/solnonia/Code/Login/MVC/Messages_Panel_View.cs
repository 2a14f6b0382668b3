/*
 * Panel that shows one message in an RTLTextMeshPro label. ShowMessage sets the text and then
 * activates the container, and Hide deactivates only the container while this object stays active.
 */
using RTLTMPro;
using UnityEngine;

namespace Code.solnonia.Code.Login.MVC
{
    public class Messages_Panel_View : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] private GameObject _container;
        [SerializeField] private RTLTextMeshPro _message;

        public void ShowMessage(string message)
        {
            _message.text = message;
            Show();
        }

        public void Show()
        {
            _container.SetActive(true);
        }

        public void Hide()
        {
            _container.SetActive(false);
        }

        public void SetFontSize(int size)
        {
            _message.fontSize = size;
        }
    }
}
