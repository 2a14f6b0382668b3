using Assets.Code.Auxiliary;
using DG.Tweening;
using Globals = Assets.Code.Auxiliary.Globals;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RTLTMPro;
using static Assets.Code.Auxiliary.Util;
using TMPro;
using Code.Store;
using Code.IAP;
using Code.UI.Wheels;
using Code.Auxiliary;
#if UNITY_ANDROID
using TrialSubscription;
#endif


namespace Assets.Code.UI
{
    public class MikCash_Store : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] private GameObject _container;
        [SerializeField] private RTLTextMeshPro _purchaseText;
        [SerializeField] private Button _purchaseButton;
        [SerializeField] private Toolbar_Currency_Manipulator _toolbarMikcashManipulator;
        [SerializeField] private RTLTextMeshPro _premuimText;
        [SerializeField] private GameObject _iosPremium;
        [SerializeField] private GameObject _pcAndroidPremium;
        [SerializeField] private GameObject _ownsTaxi;

        private Store_Type _type; 
        
        private void OnEnable()
        {
            Object_Mapper.FindObjectOfType<IAP_Controller>().OnMikcashBoughtEvent += IncrementBoughtMikcash;
            
            Object_Mapper.FindObjectOfType<IAP_Controller>().InitStore();

            Show();
        }

        private void SetSubscriptionButton()
        {
            //מנוי מנהלים משלמים מקבלים את כפתור מנוי שלהם מסומן שהם שילמו
            if(Globals.Player.Myself._cabStatus == Player.Me.CabType.Normal)
            {
                _purchaseButton.gameObject.SetActive(false);
                _ownsTaxi.gameObject.SetActive(true);
            }
        }

        private void OnDisable()
        {
            Object_Mapper.FindObjectOfType<IAP_Controller>().OnMikcashBoughtEvent -= IncrementBoughtMikcash;
        }

        public void SetStoreType(Store_Type type)
        {
            _type = type;

            _purchaseButton.onClick.RemoveAllListeners();

            if(type == Store_Type.Mobile)
            {
               
                _purchaseButton.onClick.AddListener(() =>
                {
                    PurchaseMobileSubscription(false);
                });

                _premuimText.text = "המנוי ניתן לביטול בכל עת I 2500 מיקאש מתנת הצטרפות חד פעמית";
                _purchaseText.text = "19.9 ₪ לחודש";

            }
            else if (type == Store_Type.Trial)
            {
                _purchaseText.text = "שבוע ניסיון";

                _premuimText.text = "המנוי ניתן לביטול בכל עת 2500 I מיקאש מתנת הצטרפות חד פעמית";

                _purchaseButton.onClick.AddListener(() =>
                {
                    PurchaseMobileSubscription(true);
                });
            }
            else if (type == Store_Type.PC)
            {
                _purchaseText.text = "₪ 99.9";
                _premuimText.text = "2500 מיקאש מתנת הצטרפות חד פעמית";

                _purchaseButton.onClick.AddListener(PurchaseOnSolmevik);
            }

            gameObject.SetActive(true);
        }

        private void PurchaseMobileSubscription(bool isTrial)
        {
            if (Globals.Player.Myself._guest)
            {
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().MemberRequired("כדי לרכוש מנוי עליך להתחבר למיקמק");
                return;
            }

            Debug.LogError("platform not supported");
        }


        public void IncrementBoughtMikcash(int amount)
        {
            _toolbarMikcashManipulator.IncreaseAnimation(new Mikcash_Currency(), Color.green, amount);
            StartCoroutine(IncrementCurrency());
        }

        private IEnumerator IncrementCurrency()
        {
            yield return new WaitForSeconds(1.5f);

            var coinsUpdaters = FindObjectsOfType<Coins_Updater>();

            if (coinsUpdaters == null)
                yield break;

            foreach (var c in coinsUpdaters)
                    c.SetMikcash();
        }

        //Buy Solmevik on pc
        public void PurchaseOnSolmevik()
        {
            if (Globals.Player.Myself._guest)
            {
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().MemberRequired("כדי לרכוש מנוי עליך להתחבר למיקמק");
                return;
            }

            Analytics_Manager.Instance.SendCustomEvent("Purchase button pressed on PC");
            Common.OpenURL("https://www.shop.example/product?id=" + 629 + "&src=pc_newyork_mikcash&userId=" + Globals.Player.Myself._databaseId);

            Hide();
        }

        public void BuyCashPackage(int productId)
        {
            if (_type == Store_Type.Mobile || _type == Store_Type.Trial)
            {
                if (!Debug.isDebugBuild && Globals.Player.Myself._guest) //for teesting purposes
                {
                    Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().MemberRequired("כדי לרכוש מיקאש עליך להתחבר למיקמק");
                    return;
                }


                Debug.LogError("PurchaseGooglePlay");
                Object_Mapper.FindObjectOfType<IAP_Controller>().Purchase(GetMobileProductId(productId));
  
            }
            else if (_type == Store_Type.PC)
            {
                if (Globals.Player.Myself._guest)
                {
                    Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().MemberRequired("כדי לרכוש מיקאש עליך להתחבר למיקמק");
                    return;
                }

                OpenProductURL(productId);
            }
        }

        private string GetMobileProductId(int productId)
        {
            switch (productId) 
            {
                case 668:

#if UNITY_ANDROID
                    return "apptrivia668";
#else
                    Debug.LogError("platform not supported");
                    return "null";
#endif
                case 669:

#if UNITY_ANDROID
                    return "apptrivia669";
#else
                    Debug.LogError("platform not supported");
                    return "null";
#endif
                case 670:

#if UNITY_ANDROID
                    return "apptrivia670";
#else
                    Debug.LogError("platform not supported");
                    return "null";
#endif
                case 671:
#if UNITY_ANDROID
                    return "apptrivia671";
#else
                    Debug.LogError("platform not supported");
                    return "null";
#endif
                default:
                    return null;
            }
        }

        private void OpenProductURL(int productId)
        {
            Analytics_Manager.Instance.SendCustomEvent("Product ID" + productId + "clicked");
            Common.OpenURL("https://www.shop.example/product?id=" + productId + "&src=pc_newyork_mikcash&userId=" + Globals.Player.Myself._databaseId);
        }

        public void Show()
        {
            SetStoreType(Store_Type.PC);
            SetSubscriptionButton();
            _container.SetActive(true);
        }

        public void Hide()
        {
            Destroy(gameObject);
        }
    }
}
