using UnityEngine;
using UnityEngine.UI;

namespace Code.Games.Trivia
{
    /// <summary>
    /// One checkpoint mark on the progress bar; it takes the passed sprite when the cab reaches
    /// it.
    /// </summary>
    public class Checkpoint_Entry : MonoBehaviour
    {
        [SerializeField] private Image _icon;

        public void PassedCheckpoint(Sprite passedSprite)
        {
            _icon.sprite = passedSprite;
        }
    }
}
