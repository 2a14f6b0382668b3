/*
 * Holds a serialized Spine SkeletonGraphic reference and has no behaviour.
 */
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Games.Trivia
{
    public class Patty_Manager : MonoBehaviour
    {
        [SerializeField] SkeletonGraphic _patty;
    }
}
