/*
 * Pop-up for the end of a mikcash timer, with no behaviour beyond Base_Popup.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using Assets.Code.Network;
using UnityEngine;

namespace Assets.Code.UI.Prompts
{
    public class Mikcash_Timer_Ended_Prompt : global::Code.solnonia.Code.Login.Base_Popup
    {
    }
}
