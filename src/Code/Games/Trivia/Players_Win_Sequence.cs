/*
 * Repeats a celebration loop that makes each seated player look happy, one after another.
 */
using System.Collections;
using Assets.Code.Games.Trivia;
using UnityEngine;

namespace Code.Games.Trivia
{
    public class Players_Win_Sequence : MonoBehaviour
    {
        [SerializeField] private Player_Behaviour[] _players;
        WaitForSeconds _wait = new WaitForSeconds(0.5f);

        public void Start()
        {
            StartCoroutine(StartWinningAnimation());
        }

        /// <summary>
        /// After a 1s delay, each occupied seat is animated with 0.5s between players; empty seats
        /// are skipped with no wait. After a 4s pause a new run of this coroutine starts and the
        /// current one ends. With 3 occupied seats a cycle takes 1 + 1.5 + 4 = 6.5s, and it repeats
        /// as long as the object stays active.
        /// </summary>
        private IEnumerator StartWinningAnimation()
        {
            yield return new WaitForSeconds(1f);
            
            foreach (var player in _players)
            {
                if (!player.IsSeatEmpty())
                {
                    AnimatePlayer(player);
                    yield return _wait;
                }
            }
            
            yield return new WaitForSeconds(4);
            StartCoroutine(StartWinningAnimation());
        }

        private void AnimatePlayer(Player_Behaviour player)
        {
            player.Happy();
            player.ChangeSeat(true);
        }
    }
}
