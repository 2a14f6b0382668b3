/*
 * Purchase confirmation popup that shows the cash amount received and a sprite loaded for that
 * amount, plus an extra container for subscriptions.
 */
using Assets.Code.Managers;
using Code.solnonia.Code.Login;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Assets.Code.UI.Prompts
{
    public class Store_Purchase_Popup : Base_Popup
    {
        [SerializeField]
        private TextMeshProUGUI _cashAmountRecieved;
        [SerializeField]
        private Image _cashIcon;
        [SerializeField]
        private GameObject _subscriptionContainer;
        [SerializeField]
        private VerticalLayoutGroup _vl;

        public void SetupPurchasedProduct(bool sub, int amount)
        {
            if (sub)
            {
                _subscriptionContainer.SetActive(true);
            }
            // "N0" adds group separators and no decimals, so 12500 shows as "12,500" under an
            // English culture.
            _cashAmountRecieved.text = amount.ToString("N0");
            // The icon address is built from the amount, so 500 loads ".../Cash/500.png". Each
            // amount shown needs a sprite at its own address.
            Addressables.LoadAssetAsync<Sprite>($"Assets/Textures/NY/Addressables/Cash/{amount}.png").Completed += handle =>
            {
                // Show has already run by now, so the layout is rebuilt once the sprite arrives to
                // fit the new icon.
                _cashIcon.sprite = handle.Result;
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            };
            Show();
        }

        private IEnumerator RefreshCanvas()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            _vl.enabled = true;
            _vl.SetLayoutVertical();
            LayoutRebuilder.ForceRebuildLayoutImmediate(_vl.transform as RectTransform);
            _vl.enabled = false;
        }
    }
}
