using RTLTMPro;
using UnityEngine;

namespace Assets.Code.School
{
    /// <summary>
    /// A form's error line: shows the latest error given to it.
    /// </summary>
    public class Error_Message : MonoBehaviour
    {
        [SerializeField] private RTLTextMeshPro _message;

        public void SetupError(string message)
        {
            _message.text = message;
            gameObject.SetActive(true);
        }
    }
}
