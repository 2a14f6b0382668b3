/*
 * Empty subclass of Presentor; all behavior is inherited from it.
 */
using UnityEngine;

namespace Code.Games.Trivia {
    public class Patty : Presentor {
    }
}
