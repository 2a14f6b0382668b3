/*
 * Builds a chat message from on-screen key presses and sends it to the chat list panel that is
 * currently active. New letters are added at the front, so the newest letter is at index 0 and
 * DeleteLastLetter removes that first character. With "ab" shown, typing "c" gives "cab", and a
 * delete returns "ab". The text stops growing at MAX_CHARS characters.
 */
using UnityEngine;
using UnityEngine.UI;
using Code.UI.Chats;
using RTLTMPro;

namespace Assets.Code.UI.Chats
{
    public class Keyboard_Manager : MonoBehaviour
    {
        [SerializeField]
        private Text _message;

        private const int MAX_CHARS = 34;

        [SerializeField]
        private Chats_List_Panel[] _chatsListPanel;

        /// <summary>
        /// Only the first active panel gets the message. The text is then cleared and the
        /// keyboard's parent is hidden. If no panel is active, nothing happens.
        /// </summary>
        public void SendPublicMessage()
        {
            foreach (Chats_List_Panel chat in _chatsListPanel)
            {
                if (chat.gameObject.activeSelf)
                {
                    chat.SendPublicMessage(_message.text, Chat_Type.Keyboard);
                    _message.text = string.Empty;
                    gameObject.transform.parent.gameObject.SetActive(false);
                    return;
                }
            }        
        }

        public void KeyTyped(string letter)
        {
            if (_message.text.Length < MAX_CHARS)
            {
                _message.text = letter + _message.text;
            }
        }

        public void DeleteLastLetter()
        {
            if(_message.text.Length > 0)
            {
                _message.text = _message.text.Substring(1, _message.text.Length - 1);
            }
        }
    }
}
