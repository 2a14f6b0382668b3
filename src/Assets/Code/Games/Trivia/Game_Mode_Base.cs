/*
 * An empty MonoBehaviour that declares no members.
 */
using UnityEngine;

namespace Assets.Code.Games.Trivia
{
    public class Game_Mode_Base : MonoBehaviour
    {
    }
}
