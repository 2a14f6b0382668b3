/*
 * Declares a popup type that adds no members of its own and takes all its behaviour from
 * Base_Popup.
 */
using UnityEngine;
using UnityEngine.UI;
using static Assets.Code.Network.Comm;
using DG.Tweening;
using Assets.Code.Auxiliary;
using RTLTMPro;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;

namespace Code.solnonia.Code.Login
{
    public class Alert_Popup : Base_Popup
    {
    }

}
