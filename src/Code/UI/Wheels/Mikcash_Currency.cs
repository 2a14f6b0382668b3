/*
 * Reads and writes the player's _mikcash field directly, so every change applies to the global
 * player object.
 */
using Assets.Code.Auxiliary;
using Code.UI.Wheels;
using UnityEngine;
using UnityEngine.UI;

namespace Code.UI.Wheels
{
    public class Mikcash_Currency : ICurrencyManipulator
    {
        public int Currency { get => Globals.Player._myself._mikcash; set => Globals.Player._myself._mikcash = value; }
    }
}
