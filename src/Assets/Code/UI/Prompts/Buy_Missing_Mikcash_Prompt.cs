/*
 * Shows the pop-up that tells the player they lack mikcash, either for a wheel spin or for joining
 * a taxi. SetupMissingMikcash darkens the given toolbar, shows the shortfall and starts the in-app
 * store. SetupWantToPlay only shows a fixed message. BuyMissingMikcash sends the player to an
 * external store page and closes. OnDisable lifts the toolbar shadow when the prompt goes
 * inactive.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using Assets.Code.Network;
using Code.IAP;
using Code.solnonia.Code.Login;
using Code.UI.Wheels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI.Prompts
{
    public class Buy_Missing_Mikcash_Prompt : Base_Popup
    {
        [SerializeField]
        private TextMeshProUGUI _price;
        [SerializeField]
        private TextMeshProUGUI _cash;
        [SerializeField]
        private Image _bg;

        /// <summary>
        /// Stays null until SetupMissingMikcash runs, so OnDisable clears the shadow only after
        /// that call.
        /// </summary>
        private Wheel_Toolbar _toolbar;

        public void SetupMissingMikcash(Wheel_Toolbar toolbar)
        {
            _toolbar = toolbar;
            _toolbar.ShowShadow();

            // The shortfall is 1000 minus the current balance, e.g. a balance of 350 shows 650.
            _message.text = "אופס! חסרים לך <color=#F5C928>" + (1000 - Globals.Player._myself._mikcash) + " מיקאש</color> כדי לקנות סיבוב בגלגל";


            Show();

            Object_Mapper.FindObjectOfType<IAP_Controller>().InitStore();
        }

        public void SetupWantToPlay()
        {
            _bg.enabled = true;
            _message.text = "אופס! אין לך מספיק מיקאש כדי להצטרף למונית";
            Show();
        }

        private bool IsStoreMobileReady()
        {
            // On a mobile device with the store flag unset, it swaps this prompt for an accept
            // prompt and reports false; elsewhere it returns true.
            if (Application.isMobilePlatform && !Globals.General.STORE_READY_MOBILE)
            {
                Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>((n) =>
                {
                    n.Setup("החנות תיפתח בקרוב");
                });

                Hide();
                return false;
            }

            return true;
        }

        public void BuyMissingMikcash()
        {
            // The player's database id is appended as the userId query value of the store link.
            Common.OpenURL("https://www.store.example/product?id=668&src=pc_newyork_mikcash&userId=" + Globals.Player.Myself._databaseId);
            Hide();


        }

        private void OnDisable()
        {
            if (_toolbar != null)
            {
                _toolbar.HideShadow();
            }
        }
    }
}
