/*
 * Plays a non-looping roof animation on a Spine UI skeleton and tints green each slot whose
 * current attachment name contains a lowercase "r"; Start runs it once with "roof_1".
 */
using UnityEngine;
using Spine;
using Spine.Unity;

namespace Assets.Code.Games.Trivia
{
    public class Roof_Tint_Changer : MonoBehaviour
    {
        [SerializeField] private SkeletonGraphic _roof;

        private void Start()
        {
            StartAnimation("roof_1");
        }

        public void StartAnimation(string animationName)
        {
            _roof.AnimationState.SetAnimation(0, animationName, false);
            var slots = _roof.Skeleton.Slots;
        
            foreach (var slot in slots)
            {
                // Slots with no attachment are skipped, and Contains is case-sensitive, so a name
                // with only an uppercase R stays untinted.
                if (slot.Attachment != null && slot.Attachment.Name.Contains("r"))
                {
                    slot.SetColor(Color.green);
                }
            }
        }
    }
}
