/*
 * Shows an animated error banner, with the microphone icon visible only for Chat_Type.Microphone,
 * and hides it again with the animator's "hide" trigger.
 */
using Code.UI.Chats;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI.Chats
{
    public class Mic_Error_Notification : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private RTLTextMeshPro _error;
        [SerializeField]
        private Image _microphone;
        public void ShowError(string error, Chat_Type type)
        {
            // An exception raised while filling the banner is caught and discarded, so the steps
            // after it, such as the "show" trigger, are skipped without notice.
            try
            {
                _microphone.gameObject.SetActive(type == Chat_Type.Microphone);
                _error.text = error;
                _animator.SetTrigger("show");
            }
            catch (System.Exception)
            {
            }
        }

        public void Hide()
        {
            _animator.SetTrigger("hide");
        }
    }
}
