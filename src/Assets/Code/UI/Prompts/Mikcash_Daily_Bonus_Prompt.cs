/*
 * Pop-up for the daily mikcash bonus; it adds only a serialized shine transform to Base_Popup.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using Assets.Code.Network;
using UnityEngine;

namespace Assets.Code.UI.Prompts
{
    public class Mikcash_Daily_Bonus_Prompt : global::Code.solnonia.Code.Login.Base_Popup
    {
        [SerializeField]
        private RectTransform _shine;
    }
}
