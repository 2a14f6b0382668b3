/*
 * Shows the assigned button on Awake only when the serialized platform is PC, and hides it
 * otherwise.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Auxiliary
{
    public class Platform_Dependant_Button : MonoBehaviour
    {
        [SerializeField] private GameObject _button;
        [SerializeField] private Platform _platform;

        void Awake()
        {
            _button.SetActive(_platform == Platform.PC);
        }
    }
}
