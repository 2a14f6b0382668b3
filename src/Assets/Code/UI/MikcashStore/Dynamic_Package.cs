/*
 * When enabled, writes a store package's price and amount labels from the Android values. For
 * example, a _priceAndroid of "9.90" shows as "₪ 9.90".
 */
using Assets.Code.Managers;
using TMPro;
using UnityEngine;

namespace Assets.Code.UI.MikcashStore
{
    public class Dynamic_Package : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _price;
        [SerializeField]
        private TextMeshProUGUI _mikcashAmount;
        [SerializeField]
        private string _priceIOS;
        [SerializeField]
        private string _priceAndroid;
        [SerializeField]
        private string _amountIOS;
        [SerializeField]
        private string _amountAndroid;

        private void OnEnable()
        {
            _price.text = $"₪ {_priceAndroid}";
            _mikcashAmount.text = _amountAndroid;
        }
    }
}
