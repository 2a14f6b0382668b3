/*
 * Option screen whose Show and Hide switch its own object. Each time it is enabled it hides the
 * grandparent of the back icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Code.solnonia.Code.Login.MVC
{
    public class Select_Option_View : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] private Button _backIcon;

        private void OnEnable()
        {
            _backIcon.transform.parent.parent.gameObject.SetActive(false);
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
