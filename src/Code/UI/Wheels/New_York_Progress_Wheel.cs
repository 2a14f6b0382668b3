/*
 * Shows the player's wheel spin progress out of 1000, once at Start: a value of 250 gives a fill
 * of 0.25 and the text "250 / 1000" with the number tagged green.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Assets.Code.Auxiliary;

namespace Code.UI.Wheels
{
    public class New_York_Progress_Wheel : MonoBehaviour
    {
        [SerializeField] private Image _progress;
        [SerializeField] private TextMeshProUGUI _textProgrees;
        public void Start()
        {
            _progress.fillAmount = Globals.Player._myself._wheelSpinProgress / 1000f;
            _textProgrees.text = "<color=green>" + Globals.Player._myself._wheelSpinProgress.ToString() + "</color> / 1000";
        }
    }
}
