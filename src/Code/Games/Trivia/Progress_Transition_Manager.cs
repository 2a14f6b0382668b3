/*
 * Drives a trivia progress screen that slides a cab along a track and fills a bar up to the
 * player's current step, then marks that checkpoint as passed. LondonGame picks the presenter and
 * the voice-clip folder, and for London it swaps in sprites loaded through Addressables.
 * StartProgress runs it lazily when nothing has initialised it yet. StartProgress starts loading
 * the presenter's score clip and builds the tween sequence; when the bar finishes,
 * CheckpointReached plays sounds, advances _progress, and schedules the clip and the fade-out.
 * _progress is the shared index into every position and coin table, so each Show moves one step
 * further.
 */
using System.Collections;
using Assets.Code.Auxiliary;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;
using DG.Tweening;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Code.Games.Trivia
{
    public class Progress_Transition_Manager : MonoBehaviour
    {
        [SerializeField] private Image _skyLine;
        [SerializeField] private Image _gameIcon;
        [SerializeField] private Image _cab;
        [SerializeField] private Image _bar;
        [SerializeField] private Sprite _passedCheckpoint;
        [SerializeField] private Sprite _passedMillion;
        [SerializeField] private CanvasGroup _container;
        [SerializeField] private Checkpoint_Entry[] _checkpoints;
        [SerializeField] private TextMeshProUGUI[] _coinsText;
        [SerializeField] private RTLTextMeshPro _gameName;

        private Presentor _presentor;
        
        [SerializeField] private Patty _patty;
        [SerializeField] private Benny _benny;
        
        [SerializeField] private AudioClip _driving;
        [SerializeField] private AudioClip _reachedMilestone;

        /// <summary>
        /// Indexed by _progress together with _barPositions, so step 0 puts the cab at x -60 with
        /// the bar at 0.1 fill.
        /// </summary>
        private readonly int[] _cabPositions = {-60, -211, -360, -510, -658, -807, -956, -1072};
        private readonly float[] _barPositions = {0.1f, 0.227f, 0.357f, 0.483f, 0.612f, 0.74f, 0.868f, 1f};
        private readonly int[] _coins = {500, 1000, 5000, 10000, 50000, 100000, 250000, 500000, 1000000};
        /// <summary>
        /// XXX is replaced with the presenter folder in LondonGame and YYY with a score bucket in
        /// VoicePresentorFeedback, e.g. patty at 5000 coins gives .../patty/score_3.wav.
        /// </summary>
        private string SOUNDS_PATH = "Assets/Sounds/Trivia/Presentors/XXX/score_YYY.wav";

        private AudioClip _feedback;


        private WaitForSeconds _waitForSeconds;
        private int _progress;
        private bool _init;

        public void Show()
        {
            StartProgress();
        }

        public void LondonGame(bool isLondon)
        {
            if (!isLondon)
            {
                _presentor = _patty;
                SOUNDS_PATH = SOUNDS_PATH.Replace("XXX", "patty");
                _gameName.text = Util.IsGameHebrewLanguage() ? "ניו יורק" : "New York";
            }
            else
            {
                _presentor = _benny;
                SOUNDS_PATH = SOUNDS_PATH.Replace("XXX", "benny");
                _gameName.text = Util.IsGameHebrewLanguage() ? "לונדון" : "London";
                
                // Loads by label and uses only the first returned sprite; the icon changes
                // whenever the load completes, not before _init is set.
                Addressables.LoadAssetsAsync<Sprite>("britan_tag", null).Completed += handle =>
                {
                    _gameIcon.sprite = handle.Result[0];
                };
                
                Addressables.LoadAssetsAsync<Sprite>("london_skyline", null).Completed += handle =>
                {
                    _skyLine.sprite = handle.Result[0];
                };
                
                Addressables.LoadAssetsAsync<Sprite>("london_taxi", null).Completed += handle =>
                {
                    _cab.sprite = handle.Result[0];
                };
            }

            _init = true;
        }

        public void StartProgress()
        {
            // Lets StartProgress run even when no caller set the city first, by asking the board
            // in the scene.
            if (!_init)
                LondonGame(Object_Mapper.FindObjectOfType<Trivia_Board>().IsLondon());

            // Reactivates the presenter's grandparent object so the presenter can be seen and
            // faded in.
            if (_presentor != null && !_presentor.gameObject.activeInHierarchy)
                _presentor.transform.parent.parent.gameObject.SetActive(true);

            // Starts the clip load early so it has the roughly two seconds of animation to finish
            // before PlayFeedback uses _feedback.
            VoicePresentorFeedback();

            // Created once and reused by every HideCanvas run.
            _waitForSeconds ??= new WaitForSeconds(3.0f);

            _container.gameObject.SetActive(true);

            Sequence mySequence = DOTween.Sequence();
            // Not added to the sequence, so the presenter fades in alongside the container rather
            // than before it.
            _presentor.Skeleton.DOFade(1f, 1f);
            mySequence.Append(_container.DOFade(1f, 1f));
            mySequence.Append(_cab.transform.DOLocalMoveX(_cabPositions[_progress], 1f).SetEase(Ease.OutQuad)
                .OnStart(() => { Sound_Manager.Instance.PlaySound(_driving, 1f, 0f, 1f, true); }));

            // Join runs the bar fill together with the cab move, so CheckpointReached fires when
            // both reach the current step.
            mySequence.Join(_bar.DOFillAmount(_barPositions[_progress], 1f).OnComplete(CheckpointReached));
            mySequence.Append(_coinsText[_progress].DOColor(Color.white, 0.5f));
        }

        private void CheckpointReached()
        {
            StartCoroutine(DelayFeedback());

            Sound_Manager.Instance.PlaySound(_reachedMilestone, 1f, 0f, 1f, true);
            // The last checkpoint gets the million sprite, every earlier one the regular passed
            // sprite.
            _checkpoints[_progress].PassedCheckpoint(_progress == _checkpoints.Length - 1
                ? _passedMillion
                : _passedCheckpoint);
            // Incremented only after the checkpoint is marked, so the next Show targets the
            // following step.
            _progress++;
            // Hides the screen three seconds after the checkpoint, using the cached wait.
            StartCoroutine(HideCanvas());
        }

        private IEnumerator DelayFeedback()
        {
            // Short pause so the voice line follows the milestone sound.
            yield return new WaitForSeconds(0.2f);
            
            PlayFeedback();
        }
        
        private IEnumerator HideCanvas()
        {
            yield return _waitForSeconds;
            Hide();
        }

        /// <summary>
        /// Hide the presentor and the progress container.
        /// </summary>
        public void Hide()
        {
            _presentor.Skeleton.DOFade(0f, 0.5f);
            // Deactivates the container only after its fade ends, so it reappears through the
            // SetActive call in StartProgress.
            _container.DOFade(0f, 1).OnComplete(() => { _container.gameObject.SetActive(false); });
        }

        private void VoicePresentorFeedback()
        {
            string clipName = null;
            
            // Pairs of coin amounts share one clip number; a value with no case, such as 250000,
            // leaves clipName null and nothing is loaded.
            switch (_coins[_progress])
            {
                case 500:
                case 1000:
                    clipName = SOUNDS_PATH.Replace("YYY", "2");
                    break;
                case 5000:
                case 10000:
                    clipName = SOUNDS_PATH.Replace("YYY", "3");
                    break;
                case 50000:
                case 100000:
                    clipName = SOUNDS_PATH.Replace("YYY", "4");
                    break;
                case 500000:
                    clipName = SOUNDS_PATH.Replace("YYY", "5");
                    break;
                case 1000000:
                    clipName = SOUNDS_PATH.Replace("YYY", "6");
                    break;
            }
            
            if (clipName == null)
            {
                return;
            }
            
            DownloadFeedback($"{clipName}");
        }
        
        private void DownloadFeedback(string path)
        {
            Addressables.LoadAssetAsync<AudioClip>(path).Completed += handle =>
            {
                // Overwrites the previous clip; PlayFeedback plays whatever is stored when it
                // runs.
                _feedback = handle.Result;
            };
        }

        private void PlayFeedback()
        {
            _presentor.PlayVoiceTwo(_feedback);
        }
    }
}
