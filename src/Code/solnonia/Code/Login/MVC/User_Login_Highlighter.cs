/*
 * Switches on every object in _highlighters when the pointer enters this UI element and switches
 * them off when it leaves, through the EventSystem pointer callbacks.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Code.solnonia.Code.Login.MVC
{
    public class User_Login_Highlighter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {

        [SerializeField] private GameObject[] _highlighters;

        public void OnPointerEnter(PointerEventData eventData)
        {
            foreach (GameObject highlighter in _highlighters)
            {
                highlighter.SetActive(true);
            }
        }

        public  void OnPointerExit(PointerEventData eventData)
        {
            foreach (GameObject highlighter in _highlighters)
            {
                highlighter.SetActive(false);
            }
        }
    }
}
