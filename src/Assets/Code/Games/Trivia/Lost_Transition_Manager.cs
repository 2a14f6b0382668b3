/*
 * Shows the trivia loss screen. Each Lost method writes a Hebrew or English message chosen by
 * Util.IsGameHebrewLanguage, activates this object and fires its own animator trigger. PlayerLost
 * sends an idle loss or a fuel loss to the matching method. It also plays the presenter's
 * game-over clip once the clip finishes loading, Benny's for the London game type and Patty's
 * otherwise.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;
using RTLTMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Assets.Code.Games.Trivia
{

    public class Lost_Transition_Manager : MonoBehaviour
    {
        [SerializeField] Animator _animator;
        [SerializeField] RTLTextMeshPro _desc;

        public void LostFuel()
        {
            _desc.text = Util.IsGameHebrewLanguage() ? "נגמר הדלק" : "Out of fuel";
            gameObject.SetActive(true);
            _animator.SetTrigger("lost");
        }

        public void LostMillion()
        {
            _desc.text = Util.IsGameHebrewLanguage() ? "איי.. כמעט! נסו שוב בפעם הבאה" : "almost! better luck next time";
            gameObject.SetActive(true);
            _animator.SetTrigger("failed");
        }

        public void LostIdle()
        {
            _desc.text = Util.IsGameHebrewLanguage() ? "לא ענית על 3 שאלות" : "you didn't answer 3 times";
            gameObject.SetActive(true);
            _animator.SetTrigger("idle");
        }

        /// <summary>
        /// LostMillion is not reached from here: idle true means the player stopped answering, and
        /// false means the fuel ran out.
        /// </summary>
        public void PlayerLost(bool idle)
        {
            if (idle)
            {
                LostIdle();
            }
            else
            {
                LostFuel();
            }

            Addressables.LoadAssetAsync<AudioClip>(Object_Mapper.FindObjectOfType<Trivia_Board>().GameMode.
                GetGameType() == Games._Common.Game_Type.London ? "Assets/Sounds/Trivia/Presentors/benny/game_over.wav" : "Assets/Sounds/Trivia/Presentors/patty/game_over.wav").Completed += (handle) =>
            {
                Sound_Manager.Instance.PlaySound(handle.Result, 1, 0, 1, true);
            };
        }
    }

}
