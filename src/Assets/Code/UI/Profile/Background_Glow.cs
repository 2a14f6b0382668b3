/*
 * Makes a glow image pulse without end. A random delay of 0 to 2 seconds staggers glows that start
 * together. A DOTween sequence then fades the alpha to 0.2, 0.3, 0.1 and 0.3, one second each, and
 * repeats this 4-second cycle.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI.Profile
{
    public class Background_Glow : MonoBehaviour
    {
        [SerializeField]
        private Image _glow;

        void Start()
        {
            StartCoroutine(StartGlowing());
        }

        private IEnumerator StartGlowing()
        {
            yield return new WaitForSeconds(Random.Range(0f, 2f));
            DOTween.Sequence().Append(_glow.DOFade(0.2f,1))
                .Append(_glow.DOFade(0.3f,1))
                .Append(_glow.DOFade(0.1f, 1))
                .Append(_glow.DOFade(0.3f,1))
                .SetLoops(-1);
        }

    }
}
