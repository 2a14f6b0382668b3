/*
 * Shows the spin count when the toolbar is enabled, and switches between a shadowed look and the
 * normal look.
 */
using Assets.Code.Auxiliary;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.UI.Wheels
{
    public class Wheel_Toolbar : MonoBehaviour {

        [SerializeField] 
        private TextMeshProUGUI _spins;
        [SerializeField]
        private GameObject _shadow;
        [SerializeField]
        private Image[] _toolbarBGs;


        private void OnEnable() {
            // Read once on enable; later spin changes do not update this text from here.
            _spins.text = Globals.Player.Myself._spins.ToString();
        }

        public void ShowShadow() {
            _shadow.SetActive(true);
            foreach (var bg in _toolbarBGs) {
                bg.color = new Color(1,1,1,0.06f);
            }
        }

        public void HideShadow() {
            _shadow.SetActive(false);
            foreach (var bg in _toolbarBGs) {
                // The normal background colour is the same translucent black that
                // Toolbar_Currency_Manipulator fades its background to.
                bg.color = new Color(0, 0, 0, 0.2f);
            }
        }
        
    }
}
