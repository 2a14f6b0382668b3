using UnityEngine;
using UnityEngine.UI;
using Code.solnonia.Code.BackgroundSounds;
using static Assets.Code.Network.Comm;
using DG.Tweening;
using Assets.Code.Auxiliary;
using RTLTMPro;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Auxiliary.Managers;
using Assets.Code.Managers;
using Assets.Code.Auxiliary.Dialog.MVC;

namespace Code.solnonia.Code.Login
{
    /// <summary>
    /// Has no members of its own; all behaviour comes from Base_Popup.
    /// </summary>
    public class Alert_Popup : Base_Popup
    {
    }

}
