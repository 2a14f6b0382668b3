using UnityEngine;

namespace Assets.Code.Games.Trivia
{
    /// <summary>
    /// The question's speaker button; the spoken modes show it when a round begins and hide it
    /// when the round ends.
    /// </summary>
    public class Speaker_Question : MonoBehaviour, UI_Behaviour
    {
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
