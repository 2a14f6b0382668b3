/*
 * One of a pair of high-score tab buttons, each holding a reference to the other. A click marks
 * this button selected: it becomes non-interactable and takes the selected sprite and pressed text
 * color. The click then resets the partner and asks High_Scores_Manager to load the board named by
 * _type.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers.Lobby_Managers;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class Highscore_Button : MonoBehaviour
    {
        [SerializeField] private Image _button;
        [SerializeField] private string _type;
        [SerializeField] private Sprite _selectedSprite;
        [SerializeField] private Sprite _unselectedSprite;
        [SerializeField] private Color _pressedColorText;
        [SerializeField] private Color _normalColorText;
        [SerializeField] private RTLTextMeshPro _typeText;
        [SerializeField] private Highscore_Button _otherButton;

        public Image Button => _button;
        public RTLTextMeshPro TypeText => _typeText;

        public void Clicked()
        {
            // Disabling the selected tab prevents reloading the same board; DiselectOther
            // re-enables the partner.
            _button.GetComponent<Button>().interactable = false;
            
            _button.sprite = _selectedSprite;
            _typeText.color = _pressedColorText;
            
            DiselectOther();
            
            Object_Mapper.FindObjectOfType<High_Scores_Manager>().LoadHighscore(_type);
        }

        public void DiselectOther()
        {
            _otherButton.Button.GetComponent<Button>().interactable = true;
            // The partner is reset with this button's own unselected sprite and normal color, so
            // both buttons of a pair should share these visuals.
            _otherButton.Button.sprite = _unselectedSprite;
            _otherButton.TypeText.color = _normalColorText;
        }
    }
}
