/*
 * Drives a transition panel shown around special trivia questions. BeginRoadblockTransition picks
 * the description from two facts: whether this is the last question, and whether the local player
 * owns the board's upgrade. It then restarts a countdown at 4 and fires the Animator's show
 * trigger. RoadblockPassedTransition and RoadblockFailedTransition reactivate the same panel and
 * fire win or lose. The failure path also rewrites the title and its colour and loads a game-over
 * voice clip asynchronously. SecondPassed and ArmUp are parameterless public steps that lower the
 * shown countdown and start a looping sound.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace Assets.Code.Games.Trivia {
    public class Transition_Million_Question : MonoBehaviour {
        [SerializeField] private Animator _animator;
        [SerializeField] private TextMeshProUGUI _timer;
        [SerializeField] private RTLTextMeshPro _desc;
        [SerializeField] private RTLTextMeshPro _title;
        [SerializeField] private AudioClip _armUp;

        private int _seconds = 4;

        public void Setup(bool lastQuestion) {
            BeginRoadblockTransition(lastQuestion);
        }

        public void BeginRoadblockTransition(bool lastQuestion) {
            bool isPlayerOwner = Object_Mapper.FindObjectOfType<Trivia_Board>().IsUpgradeOwner();

            if (lastQuestion) {
                _desc.text = isPlayerOwner
                    ? "ענו נכונה בשביל לזכות במיליון!"
                    : "עזרו לנהג לענות נכון כדי לזכות במיליון!";
            }
            else {
                _desc.text = isPlayerOwner
                    ? "עליך לענות נכון באנגלית כדי להמשיך במשחק"
                    : "עזרו לנהג לענות נכון כדי להמשיך במשחק";
            }

            // Reset on every call, so a repeated transition counts from the top again.
            // SecondPassed then counts 4 → 3 → 2 → 1 with no lower bound.
            _seconds = 4;
            _timer.text = _seconds.ToString();

            gameObject.SetActive(true);
            _animator.SetTrigger("show");
        }

        public void SecondPassed(){
            _seconds--;
            _timer.text = _seconds.ToString();
        }

        public void ArmUp() {
            Sound_Manager.Instance.PlaySound(clip: _armUp, loop: true);
        }

        public void RoadblockPassedTransition() {
            gameObject.SetActive(true);
            _animator.SetTrigger("win");
        }

        public void RoadblockFailedTransition() {
            _title.text = "GAME OVER";
            _title.color = Util.Colors.HexToColor("CC133F");
            _desc.text = "שיחקתם מעולה, הייתם ממש קרובים!";
            gameObject.SetActive(true);
            _animator.SetTrigger("lose");

            // The presenter's voice depends on the game type: London loads one clip, every other
            // type loads the other.
            var handle = Addressables.LoadAssetAsync<AudioClip>(Object_Mapper.FindObjectOfType<Trivia_Board>().GameMode.GetGameType() == Games._Common.Game_Type.London
                ? "Assets/Sounds/Trivia/Presentors/benny/game_over.wav"
                : "Assets/Sounds/Trivia/Presentors/patty/game_over.wav");
            // The clip starts, looping, only once the asynchronous load finishes, so it can begin
            // a little after the lose trigger has fired.
            handle.Completed += handle1 => Sound_Manager.Instance.PlaySound(handle1.Result, loop: true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }
    }
}
