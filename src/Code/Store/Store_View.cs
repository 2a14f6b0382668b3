using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.UI;
using Code.Auxiliary;
using Code.IAP;
using Code.Prizes;
using JetBrains.Annotations;
using RTLTMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Code.Store
{
    public class Store_View : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] private GameObject[] _stars;
        [SerializeField] private RTLTextMeshPro _purchaseText, _titleText, _descText;
        [SerializeField] private Button _purchaseButton;
        [SerializeField] private Animator _highlightButton;
        [SerializeField] private GameObject _iosPremium, _pcAndroidPremium;

        private void Start()
        {
            StartCoroutine(AnimateStars());
            HighlightPurchaseButton();
            Object_Mapper.FindObjectOfType<IAP_Controller>().InitStore();
        }

        private void HighlightPurchaseButton()
        {
            _highlightButton.SetTrigger("highlight");
        }

        [UsedImplicitly]
        public void Failed(Product product)
        {
            Debug.LogError("product" + product);
        }

        [UsedImplicitly]
        public void Success(Product product, PurchaseFailureReason reason)
        {
            Debug.LogError("reason" + reason.ToString());
        }

        public void SetStoreType(Store_Type type)
        {
            _purchaseButton.onClick.RemoveAllListeners();
            if (type == Store_Type.Mobile)
            {
                _purchaseButton.onClick.AddListener(() => PurchaseMobileSubscription(false));
                _purchaseText.text = "19.9 ₪ לחודש";
            }
            else if(type == Store_Type.IOS)
            {
                _purchaseText.text = "אני רוצה מונית לשבוע ניסיון";
                _purchaseButton.onClick.AddListener(() => PurchaseMobileSubscription(true));
            }
            else if (type == Store_Type.PC)
            {
                _purchaseText.text = "₪ 99.9";
                _purchaseButton.onClick.AddListener(PurchaseOnSolmevik);
            }

            gameObject.SetActive(true);
            StartCoroutine(FitHighlightSize());
        }

        private void PurchaseMobileSubscription(bool isTrial)
        {
            if (Globals.Player.Myself._guest)
            {
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>()
                    .MemberRequired("כדי לרכוש מנוי עליך להתחבר לחשבון");
                return;
            }
            Debug.LogError("platform not supported");
        }

        private IEnumerator FitHighlightSize()
        {
            yield return new WaitForEndOfFrame();
            float width = ((RectTransform)_purchaseButton.transform).sizeDelta.x;
            _highlightButton.GetComponent<RectTransform>().sizeDelta = new Vector2(width + 22, _highlightButton.GetComponent<RectTransform>().sizeDelta.y);
        }

        public void TellMeMore()
        {
            Mono_Singleton<Auxiliary.Analytics_Manager>.Instance.SendCustomEvent("Tell me more button in store pressed");

            Util.Common.OpenURL("https://www.solmevik.example/product?id=629&src=pc_triviayork&userId=" + Globals.Player.Myself._databaseId);
        }

        public void PurchaseOnSolmevik()
        {
            Mono_Singleton<Auxiliary.Analytics_Manager>.Instance.SendCustomEvent("Purchase button pressed on PC");
            Util.Common.OpenURL("https://www.solmevik.example/product?id=629&src=pc_triviayork&userId=" + Globals.Player.Myself._databaseId);
            Hide();
        }

        private IEnumerator AnimateStars()
        {
            foreach (var star in _stars)
            {
                star.SetActive(true);
                yield return new WaitForSeconds(0.25f);
            }
        }

        public void NoMoreFreeGamesLeft(string game)
        {
            Mono_Singleton<Auxiliary.Analytics_Manager>.Instance.SendCustomEvent("Store Opened No more free games: " + game);
            _titleText.text = "נגמרו לכם הנסיעות";
            _descText.text = $"שחקו עם מונית משלכם מתי שתרצו, הרוויחו פרסים משודרגים\nשפרו את האנגלית שלכם תוך כדי משחק!";
            Show();
        }

        public void UpgradedMikboxNoSub()
        {
            Mono_Singleton<Auxiliary.Analytics_Manager>.Instance.SendCustomEvent("Store Opened upgraded mikbox");
            _titleText.text = "רוצים מיקבוקסים משודרגים?";
            _descText.text = $"שחקו עם מונית משלכם מתי שתרצו, הרוויחו פרסים משודרגים\nשפרו את האנגלית שלכם תוך כדי משחק!";
            Show();
        }

        public void UpgradedItemNoSub()
        {
            Mono_Singleton<Auxiliary.Analytics_Manager>.Instance.SendCustomEvent("Store Opened upgraded item");
            _titleText.text = "רוצים לוקים משודרגים?";
            _descText.text = $"שחקו עם מונית משלכם מתי שתרצו, הרוויחו פרסים משודרגים\nשפרו את האנגלית שלכם תוך כדי משחק!";
            Show();
        }

        public void PrivateGameNoSub()
        {
            Mono_Singleton<Auxiliary.Analytics_Manager>.Instance.SendCustomEvent("Store Opened private game");
            _titleText.text = "רוצים להזמין חברים למשחק פרטי?";
            _descText.text = $"שחקו עם מונית משלכם מתי שתרצו, הרוויחו פרסים משודרגים\nשפרו את האנגלית שלכם תוך כדי משחק!";
            Show();
        }

        public void Show()
        {
            if (Globals.Player._myself._guest)
            {
                return;
            }
#if PC_BUILD
            SetStoreType(Store_Type.PC);
#elif UNITY_ANDROID
            SetStoreType(Store_Type.Mobile);
#else
            SetStoreType(Store_Type.IOS);
#endif
        }
        public void Hide()
        {
            if(Object_Mapper.FindObjectOfType<Prize_Manager>() != null)
            {
                Object_Mapper.FindObjectOfType<Prize_Manager>().Maximize();
            }
            Destroy(gameObject);
        }
    }
}
