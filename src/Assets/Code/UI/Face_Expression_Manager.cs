/*
 * MonoBehaviour holding an array of face Animators assigned in the inspector; its Start has an
 * empty body.
 */
using UnityEngine;

namespace Assets.Code.UI
{
    public class Face_Expression_Manager : MonoBehaviour
    {
        #region Private Fields
        [SerializeField]
        private Animator[] _faces;
        #endregion

        #region Unity Methods
        void Start()
        {

        }
        #endregion
    }
}
