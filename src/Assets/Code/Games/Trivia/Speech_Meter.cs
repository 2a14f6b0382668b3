/*
 * Animates a star rating. SetStarCount shows the meter, resets every star with a hide trigger and
 * then reveals the first count stars one at a time, each with its shockwave and its own sound
 * effect.
 */
using System.Collections;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Games.Trivia
{
    public class Speech_Meter : MonoBehaviour , UI_Behaviour
    {
        [SerializeField] private Image[] _stars;
        [SerializeField] private Image[] _shockwave;

        [SerializeField] private Sprite _emptyStar;
        [SerializeField] private Sprite _fullStar;

        [SerializeField] private AudioClip[] _effects;
        
        public void SetStarCount(int count)
        {
            // A count of zero leaves the meter untouched, and still hidden if it was hidden, so a
            // no-star result shows nothing.
            if (count == 0) return;
            Show();
            StartCoroutine(Animate(count));
        }

        private IEnumerator Animate(int count)
        {
            foreach (var star in _stars)
            {
                star.GetComponent<Animator>().SetTrigger("hide");
            }
            
            yield return new WaitForSeconds(0.1f);

            // count must not exceed the lengths of _stars, _shockwave and _effects, which share
            // the index; for count 2, the stars appear 0.1 and 0.3 seconds after the call.
            for (int i = 0; i < count; i++)
            {
                _stars[i].GetComponent<Animator>().SetTrigger("show");
                _shockwave[i].GetComponent<Animator>().SetTrigger("show");
                Sound_Manager.Instance.PlaySound(_effects[i]);
                yield return new WaitForSeconds(0.2f);
            }
        }
        
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
