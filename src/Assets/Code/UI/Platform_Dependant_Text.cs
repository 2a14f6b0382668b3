/*
 * Forces the assigned TextMeshPro label to font size 15 on Awake, with no platform check.
 */
using Code.Auxiliary;
using TMPro;
using UnityEngine;

namespace Assets.Code.UI
{
    public class Platform_Dependant_Text : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;

        private void Awake()
        {
            _text.fontSize = 15;
        }


    }
}
