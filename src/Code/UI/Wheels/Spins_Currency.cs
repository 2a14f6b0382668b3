/*
 * Adapts the player's _spins field to ICurrencyManipulator, so a toolbar manipulator can read and
 * change it.
 */
using Assets.Code.Auxiliary;

namespace Code.UI.Wheels
{
    public class Spins_Currency : ICurrencyManipulator {
        public int Currency {
            get => Globals.Player._myself._spins;
            set => Globals.Player._myself._spins = value;
        }
    }
}
