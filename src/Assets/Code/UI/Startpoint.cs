/*
 * On Awake, asks Scene_Traversal to switch to the splash.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using UnityEngine;

namespace Assets.Code.UI
{

    public class Startpoint : MonoBehaviour
    {
        private void Awake()
        {
            Object_Mapper.FindObjectOfType<Scene_Traversal>().SwitchToSplash();
        }
    }
}
