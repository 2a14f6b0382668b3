/*
 * Starts the Animator's current state at a random point, so copies of the object animate out of
 * step.
 */
using UnityEngine;

namespace Assets.Code.Auxiliary
{
    public class FrameRandomizer : MonoBehaviour
    {

        private void Start()
        {
            var anim = GetComponent<Animator>();
            anim.Play(anim.GetCurrentAnimatorStateInfo(0).fullPathHash, -1, Random.Range(0f, 1f));
        }

    }
}
