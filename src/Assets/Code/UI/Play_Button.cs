/*
 * Fires the animator's highlight trigger on Start only while the global flag is set, then clears
 * the flag so later instances stay still.
 */
using Assets.Code.Auxiliary;
using UnityEngine;

namespace Assets.Code.UI
{
    public class Play_Button : MonoBehaviour
    {
        [SerializeField] private Animator _animator;

        private void Start()
        {
            if(Globals.General.HIGHLIGHT_PLAY)
            {
                _animator.SetTrigger("highlight");
                Globals.General.HIGHLIGHT_PLAY = false;
            }
        }
    }

}
