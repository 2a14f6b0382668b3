/*
 * Holds a currency amount only in this object's own field and touches no player data.
 */
using Code.UI.Wheels;
using UnityEngine;
using UnityEngine.UI;

namespace Code.UI.Wheels
{
    public class Fake_Currency : ICurrencyManipulator
    {
        private int _currency;
        public int Currency { get => _currency; set => _currency = value; }
    }
}
