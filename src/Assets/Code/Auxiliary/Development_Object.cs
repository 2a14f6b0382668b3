/*
 * Disables its game object as soon as it wakes whenever the build is not a debug build.
 */
using UnityEngine;

namespace Assets.Code.Auxiliary
{
    public class Development_Object : MonoBehaviour
    {
        void Awake()
        {
            if (!Debug.isDebugBuild)
                gameObject.SetActive(false);
        }
    }
}
