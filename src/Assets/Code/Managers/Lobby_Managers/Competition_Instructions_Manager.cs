/*
 * Gives a competition-instructions panel that Show and Hide toggle by activating its GameObject,
 * and opens the terms page in the system browser on request.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Managers.Lobby_Managers {
    public class Competition_Instructions_Manager : MonoBehaviour, UI_Behaviour {
        [SerializeField] Text _datetime;

        void Awake() {
            
        }

        public void Show() {
            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }

        public void TermsAndConditions() {
            Application.OpenURL("http://www.solmevik.co.il/jsp/terms_summer.jsp");
        }
    }
}
