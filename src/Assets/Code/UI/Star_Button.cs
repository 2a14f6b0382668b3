/*
 * One star in a rating row. Select, pointer-enter and pointer-exit events are forwarded with this
 * star's _starAmount to the Prompt_Game_Feedback found in the scene. The public sprite methods set
 * this star's look for the selected, unselected and hover states.
 */
using Assets.Code.Auxiliary;
using Assets.Code.UI.Prompts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class Star_Button : MonoBehaviour, ISelectHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private Image _star;

        [SerializeField]
        private int _starAmount;

        [SerializeField]
        private Sprite _starSelected;
        [SerializeField]
        private Sprite _starSelectedHover;
        [SerializeField]
        private Sprite _starUnselectedHover;
        [SerializeField]
        private Sprite _starUnselected;

        private bool _selected;

        #region Mouse
        public void OnSelect(BaseEventData eventData)
        {
            // Prompt_Game_Feedback is looked up again on every event.
            Object_Mapper.FindObjectOfType<Prompt_Game_Feedback>().StarsSelected(_starAmount);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Object_Mapper.FindObjectOfType<Prompt_Game_Feedback>().StarsHighlight(_starAmount);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Object_Mapper.FindObjectOfType<Prompt_Game_Feedback>().StarsDeselected();
        }
        #endregion

        public void Selected()
        {
            _selected = true;
            _star.sprite = _starSelected;
        }

        public void Unselected()
        {
            _selected = false;
            _star.sprite = _starUnselected;
        }
        
        /// <summary>
        /// The hover sprite depends on _selected, which only Selected and Unselected change.
        /// </summary>
        public void Highlight()
        {
            if (_selected == false)
            {
                _star.sprite = _starUnselectedHover;
            }
            else
            {
                _star.sprite = _starSelectedHover;
            }
        }

        /// <summary>
        /// Shows the selected sprite without setting _selected, so a later Highlight still picks
        /// the unselected hover sprite.
        /// </summary>
        public void SetSelected()
        {
            _star.sprite = _starSelected;
        }
    }
}
