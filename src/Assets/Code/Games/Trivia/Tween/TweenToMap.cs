/*
 * Fires the Animator's "fade" trigger from MovePoints; the Animator is fetched from this object in
 * Start.
 */
using UnityEngine;

namespace Assets.Code.Games.Trivia.Tween {
    public class TweenToMap : MonoBehaviour {
        private Animator _animator;

        private void Start() {
            _animator = GetComponent<Animator>();
        }

        public void MovePoints() {
            _animator.SetTrigger("fade");
        }
    }
}
