/*
 * Activates the _stars objects one after another on Start, waiting 0.25 seconds after each, so
 * four stars finish appearing 0.75 seconds after the first.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Code.UI
{
    /// <summary>
    /// Simple star animation.
    /// </summary>
    public class Stars_Manager : MonoBehaviour
    {
        [SerializeField] private GameObject[] _stars;

        private void Start()
        {
            StartCoroutine(AnimateStars());
        }

        private IEnumerator AnimateStars()
        {
            foreach (var star in _stars)
            {
                star.SetActive(true);
                yield return new WaitForSeconds(.25f);
            }
        }
    }
}
