/*
 * Shows a skin explanation with milestone entries and scales its panel in and out. Start loads the
 * first three milestones with both flags false, so _milestones needs at least three entries. Show
 * sets the first child to 0.7 scale before activating, then tweens it to full size over 0.2
 * seconds with an overshoot. Hide tweens it back to 0.7 and deactivates the object only once that
 * tween completes.
 */
using Code.Managers.Lobby_Managers;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI.Profile
{
    public class Skin_Explanation_View : MonoBehaviour, UI_Behaviour
    {
        [SerializeField]
        private Timeline_Entry[] _milestones;

        void Start()
        {
            for (int i = 0; i < 3; i++)
            {
                _milestones[i].LoadPresent(false, false);
            }
        }

        public void Show()
        {
           transform.GetChild(0).localScale = (Vector2)new Vector2(0.7f, 0.7f);
           gameObject.SetActive(true);
           transform.GetChild(0).DOScale((Vector2)(new Vector2(1f, 1f)), 0.2f).SetEase(Ease.OutBack);
        }

        public void Hide()
        {
            transform.GetChild(0).DOScale((Vector2)(new Vector2(0.7f, 0.7f)), 0.2f).SetEase(Ease.InBack)
                .OnComplete(()=>
                {
                    gameObject.SetActive(false);
                });
        }
    }
}
