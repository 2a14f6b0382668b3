/*
 * Toggles a language flag and switches the label text between a Hebrew label and EN.
 */
using RTLTMPro;
using UnityEngine;

namespace Assets.Code.UI
{
    public class Chat_Explanation_Popup : MonoBehaviour
    {
        private bool _hebrew;
        [SerializeField] private RTLTextMeshPro _lang;
        
        private void ChangeLanguage()
        {
            _hebrew = !_hebrew;
            _lang.text = _hebrew ? "עב'" : "EN";
        }
    }
}
