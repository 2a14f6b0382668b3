/*
 * Reveals the SkeletonGraphic elements one at a time on Start, enabling them in array order 0.2
 * seconds apart; with five elements the last one appears 0.8 seconds after the first.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;

namespace Assets.Code.UI
{
    public class Spine_Animation_Randomizer : MonoBehaviour
    {
        [SerializeField]
        private SkeletonGraphic[] _elements;

        WaitForSeconds _wait = new WaitForSeconds(0.2f);

        public void Start()
        {
            StartCoroutine(ShowElements());
        }

        IEnumerator ShowElements()
        {
            for (int i = 0; i < _elements.Length; i++)
            {
                _elements[i].enabled = true;
                yield return _wait;
            }
        }
    }
}
