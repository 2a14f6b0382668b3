/*
 * On start, sets the font size of both the text and its placeholder RTL components to the
 * serialized PC size, so the two always match.
 */
using RTLTMPro;
using UnityEngine;
using UnityEngine.Serialization;


namespace Code.UI.Chats
{
    public class Text_Placeholder_Size_Changer : MonoBehaviour
    {
        [SerializeField] private int _pcSize;
        [SerializeField] private int _mobileSize;

        [SerializeField] private RTLTextMeshPro _text;
        [SerializeField] private RTLTextMeshPro _placeholder;
        // Use this for initialization
        void Start()
        {
            _text.fontSize = _pcSize;
            _placeholder.fontSize = _pcSize;
        }
    }
}
