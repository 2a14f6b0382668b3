/*
 * Shows one chat line in a right-to-left capable text component and keeps its username and message
 * for reading through UserName and Chat. SetInfo sets the color, turns &apos; entities into
 * apostrophes and applies the font size only when it is positive. For example, username "bob" and
 * message "hi" display as "bob : hi". With no username, the line is centered and shows only the
 * message; a null message shows as empty text.
 */
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class Chat_Entry_Panel : MonoBehaviour, UI_Behaviour
    {
        private string _chat;
        private string _userName;

        public string Chat
        {
            get => _chat;
            set => _chat = value;
        }

        public string UserName
        {
            get => _userName;
            set => _userName = value;
        }
        
        [SerializeField] private RTLTextMeshPro _chatToSend;
        [SerializeField] private VerticalLayoutGroup _layout;
        public RTLTextMeshPro ChatToSend => _chatToSend;

        public void SetInfo(string username, string chat, Color color, float fontSize = 0)
        {
            _chatToSend.GetComponent<RTLTextMeshPro>().color = color;
            if (!string.IsNullOrEmpty(chat))
            {
                chat = chat.Replace("&apos;", "'");
            }

            if (fontSize > 0)
            {
                _chatToSend.fontSize = fontSize;
            }

            var hasUserName = !string.IsNullOrEmpty(username);

            if (!hasUserName)
            {
                // SetInfo never restores the previous alignment, so a reused panel stays centered
                // after a later call that has a username.
                _layout.childAlignment = TextAnchor.MiddleCenter;
                _chatToSend.alignment = TextAlignmentOptions.Center;
            }

            _chatToSend.text =
                $"{(hasUserName ? username : string.Empty)}{(hasUserName ? " : " : string.Empty)}{(string.IsNullOrEmpty(chat) ? string.Empty : chat)}";
            _chat = chat;
            _userName = username;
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
