/*
 * Plays the game's screen transitions by activating objects and setting triggers on serialized
 * Animators. ChangeGlowColor sends one trigger ("regular", "lost" or "bonus") to every glow
 * Animator, tying the glow color to the phase. Roadblock and loss transitions branch on the
 * player's coins: with coins above zero, EndGame hides the roadblock and lost screens after four
 * seconds; with zero or fewer they stay shown.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Code.UI {
    public class Transition_Manager : MonoBehaviour {

        #region Serilized Fields
        [SerializeField]
        private Animator _roadblockAnimator;

        [SerializeField]
        private Animator _checkpointAnimator;

        [SerializeField]
        private Animator _gameLostAnimator;

        [SerializeField]
        private Animator _gameIntroAnimator;

        [SerializeField]
        private Animator _questionsAnimator;

        [SerializeField]
        private Animator[] _glows;
        #endregion

        public enum TransitionType {
            Round,
            Roadblock,
            WonCoins,
            Million,
            Lost
        }

        #region Public Methods


        /// <summary>
        /// Transition to a new tile.
        /// </summary>
        public void BeginTransition() {
            // After Destroy, _gameIntroAnimator compares equal to null under Unity's object
            // equality, which is why EndIntro checks it.
            ChangeGlowColor("regular");

            if(_gameIntroAnimator != null)
                Destroy(_gameIntroAnimator.gameObject);
        }

        public void BeginIntro() {
            _gameIntroAnimator.gameObject.SetActive(true);
            _gameIntroAnimator.SetTrigger("show");
        }

        public void EndIntro() {
            if(_gameIntroAnimator != null)
                _gameIntroAnimator.SetTrigger("hide");
        }

        /// <summary>
        /// Transition to roadblock question.
        /// </summary>
        public void RoadblockPassedTransition() {
            _roadblockAnimator.gameObject.SetActive(true);
            _roadblockAnimator.SetTrigger("roadblock_passed");
        }

        /// <summary>
        /// Transition to bonus question.
        /// </summary>
        public void RoadblockFailedTransition(int coins) {
            _roadblockAnimator.gameObject.SetActive(true);
            // Coins above zero pick the checkpoint variant; e.g. coins 0 plays roadblock_failed
            // and returns without scheduling EndGame.
            _roadblockAnimator.SetTrigger((coins > 0)? "roadblock_failed_checkpoint" : "roadblock_failed");

            if(coins <= 0)
                return;

            StartCoroutine(EndGame());
        }

        IEnumerator EndGame() {
            // Waits 4 s, then hides both the roadblock and lost screens, whichever transition
            // started it.
            yield return new WaitForSeconds(4.0f);
            _roadblockAnimator.gameObject.SetActive(false);
            _gameLostAnimator.gameObject.SetActive(false);
        }

        public void RoadblockPassedEndTransition() {
            _roadblockAnimator.SetTrigger("roadblock_passed_zoomout");
        }

        
        public void GameWinTransition() {
             
        }

        /// <summary>
        /// End bonus question and transition back to checkpoint tile.
        /// </summary>
        public void CheckpointZoomOutTransition() {
            _checkpointAnimator.SetTrigger("checkpoint_zoom_out");
        }

        /// <summary>
        /// When a player fails to answer correctly, this function is called.
        /// </summary>
        /// <param name="coins">The coins the player holds.</param>
        public void GameLostTransition(int coins) {
            ChangeGlowColor("lost");

            // Glows switch to lost first, then the questions are hidden before the lost screen is
            // shown.
            _questionsAnimator.SetTrigger("hide");
            _gameLostAnimator.gameObject.SetActive(true);
            _gameLostAnimator.SetTrigger("show");

            // Same coin rule as RoadblockFailedTransition: only a positive balance schedules
            // EndGame.
            if(coins <= 0)
                return;

            StartCoroutine(EndGame());
        }

        /// <summary>
        /// Every Animator in _glows gets the same trigger, so an empty array changes nothing.
        /// </summary>
        private void ChangeGlowColor(string trigger) {
            foreach(Animator glow in _glows) {
                glow.SetTrigger(trigger);
            }
        }
        #endregion

        /// <summary>
        /// Stay on the player's checkpoint tile until he/she passes the roadblock question.
        /// </summary>
        public void EndRoadblockTransition() {
            _roadblockAnimator.SetTrigger("end_roadblock");
        }

        public void BeginRoadblockTransition() {
            // Entering a roadblock turns the glows to the bonus color before showing the roadblock
            // screen.
            ChangeGlowColor("bonus");
            _roadblockAnimator.gameObject.SetActive(true);
            _roadblockAnimator.SetTrigger("show");
        }
    }
}
