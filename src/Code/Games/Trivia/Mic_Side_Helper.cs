/*
 * Shows and hides a microphone widget and lets the Space key act as push-to-talk on a recording
 * button. A hint about the Space key shows until the player first releases Space. A PlayerPrefs
 * key and General.SpaceInstructionsShowed remember across sessions that the hint has been seen.
 * Space is ignored while the chat input has focus.
 */
using static Assets.Code.Auxiliary.Globals;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Games.Trivia;
using Code.UI.Chats;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Code.Games.Trivia
{
    public class Mic_Side_Helper : MonoBehaviour
    {
        [SerializeField] private CanvasGroup _micCanvasGroup;
        [SerializeField] private RectTransform _mic;

        [SerializeField] private Recording_Button _recordingButton;
        [SerializeField] private Chat_InputField _chatInput;
        [SerializeField] private TextMeshProUGUI _spaceHint;
        
        private bool _open;

        private bool _init;

        /// <summary>
        /// Reads the stored flag only once per instance. Any non-empty stored string counts as
        /// already shown.
        /// </summary>
        private void InitInstructions()
        {
            if (_init) return;
            
            General.SpaceInstructionsShowed = !string.IsNullOrEmpty(PlayerPrefs.GetString("space_instruct", null));
            _init = true;
        }

        /// <summary>
        /// The _open guard drops repeated calls, so a second tween never starts. The object is
        /// activated when the sequence starts, then it fades in over 0.5s while the mic scales up
        /// with an elastic ease.
        /// </summary>
        public void ShowMicrophone()
        {
            if (_open) return;
            _open = true;

            DOTween.Sequence().Append(_micCanvasGroup.DOFade(1, 0.5f))
                   .Join(_mic.DOScale(1, 0.5f).SetEase(Ease.OutElastic, 1.2f))
                   .OnStart(Show);

            InitInstructions();
            if (General.SpaceInstructionsShowed) return;
            ShowInstructionOneTime();
        }

        /// <summary>
        /// The hint appears after 0.5s, fades in, holds, fades out and fades back in. It ends up
        /// visible, and it stays that way until Space is released or the microphone is hidden.
        /// </summary>
        private void ShowInstructionOneTime()
        {
            _spaceHint.gameObject.SetActive(true);
            DOTween.Sequence().AppendInterval(0.5f)
                   .Append(_spaceHint.DOFade(1, 0.5f))
                   .AppendInterval(0.5f)
                   .Append(_spaceHint.DOFade(0, 0.5f))
                   .Append(_spaceHint.DOFade(1, 0.5f));
        }

        /// <summary>
        /// Fades out and shrinks to 0.5 scale over 0.3s, then deactivates the object when the tween
        /// completes.
        /// </summary>
        public void HideMicrophone()
        {
            if (!_open) return;
            _open = false;
            
            DOTween.Sequence().Append(_micCanvasGroup.DOFade(0, 0.3f))
                   .Join(_mic.DOScale(0.5f, 0.3f).SetEase(Ease.Linear))
                   .OnComplete(Hide);

            if (!General.SPACE_INSTRUCTIONS_SHOWED)
                _spaceHint.color = new Color(_spaceHint.color.r, _spaceHint.color.g, _spaceHint.color.b, 0);
        }

        /// <summary>
        /// Releasing Space hides the hint and saves the flag both in PlayerPrefs and in memory, so
        /// the hint never appears again.
        /// </summary>
        private void NoMoreInstructions()
        {
            if (General.SpaceInstructionsShowed) return;
            
            _spaceHint.gameObject.SetActive(false);
            PlayerPrefs.SetString("space_instruct", "true");
            General.SpaceInstructionsShowed = true;
        }

        public void SpaceDownFromChat()
        {
            _recordingButton.GetComponent<EventTrigger>().OnPointerDown(null);
        }

        /// <summary>
        /// Forwards Space presses and releases to the recording button's pointer handlers with null
        /// event data. The focus check stops typing a space in the chat from starting a recording.
        /// </summary>
        private void Update()
        {
            if (_chatInput.IsFocused) return;

            if (Input.GetKeyDown(KeyCode.Space))
            {
                _recordingButton.GetComponent<EventTrigger>().OnPointerDown(null);
            }

            if (Input.GetKeyUp(KeyCode.Space))
            {
                _recordingButton.GetComponent<EventTrigger>().OnPointerUp(null);

                NoMoreInstructions();
            }
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }

        private void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Saves the seen flag even if Space was never released, so a later session that reads the
        /// key does not show the hint again.
        /// </summary>
        private void OnDestroy()
        {
            if (!General.SpaceInstructionsShowed)
            {
                PlayerPrefs.SetString("space_instruct", "true");
            }
        }
    }
}
