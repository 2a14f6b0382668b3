/*
 * Shows a floating score change: each method writes a signed amount to the label and fires an
 * animator trigger. PointsUp(3) shows "+3" with the "up" animation, PointsDown() shows "-1" with
 * "down", and FuelDown shows a minus amount but plays the "up" animation.
 */
using UnityEngine;
using TMPro;

namespace Assets.Code.Games.Trivia
{
    [RequireComponent(typeof(Animator))]
    public class Points_Manager : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private TextMeshProUGUI _points;

        public void PointsUp(int points)
        {
            _points.text = "+" + points;
            _animator.SetTrigger("up");
        }

        public void FuelDown(int points = 1)
        {
            _points.text = "-" + points;
            _animator.SetTrigger("up");
        }

        public void PointsDown(int points = 1)
        {
            _points.text = "-" + points;
            _animator.SetTrigger("down");
        }
    }
}
