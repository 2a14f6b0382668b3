/*
 * Sends one animator trigger to every glow at once. Each trigger name must exist in the glow
 * controllers, and the roadblock and regular calls both send "regular".
 */
using UnityEngine;

namespace Assets.Code.Games.Trivia
{
    public class Glow_Manager : MonoBehaviour
    {
        [SerializeField] private Animator[] _glows;

        private void ChangeGlowColor(string trigger)
        {
            foreach (var glow in _glows)
                glow.SetTrigger(trigger);
        }

        public void PlayCheckpointGlows()
        {
            ChangeGlowColor("checkpoint");
        }

        public void PlayLostGlows()
        {
            ChangeGlowColor("lost");
        }

        public void PlayRoadblockGlows()
        {
            ChangeGlowColor("regular");
        }

        public void PlayRegular()
        {
            ChangeGlowColor("regular");
        }
    }
}
