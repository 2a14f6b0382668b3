/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class Walkie : MonoBehaviour
{
}
