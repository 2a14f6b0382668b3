/*
 * Shows the _bg image's GameObject while the pointer is over this UI element and hides it again
 * when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Code.UI.Wheels
{
    public class Button_Hover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Image _bg;
        public void OnPointerEnter(PointerEventData eventData)
        {
            _bg.gameObject.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _bg.gameObject.SetActive(false);
        }
    }
}
