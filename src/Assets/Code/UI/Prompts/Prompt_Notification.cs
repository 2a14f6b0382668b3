/*
 * Slide-in game invitation banner. Setup builds the text from the inviting user, shows the game's
 * coin cost and wires the accept and ignore buttons, then ShowNotification plays a sound and runs
 * a DOTween sequence that slides the banner in, holds it and slides it out. Each way it can end,
 * through either button, the sequence or HideNow, destroys the banner's GameObject, so each
 * instance is used once.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using DG.Tweening;
using RTLTMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Notification : MonoBehaviour, UI_Behaviour
    {
        private string _username;
        private string _game;
        public string Username { get => _username; set => _username = value; }

        [SerializeField] private RTLTextMeshPro _messageBody;
        [SerializeField] private RTLTextMeshPro _coins;
        [SerializeField] private EventTrigger _eventTrigger;
        public EventTrigger EventTrigger => _eventTrigger;
        [SerializeField] private RTLTextMeshPro _buttonText;
        [SerializeField] private Button _acceptButton;
        [SerializeField] private Button _igonreButton;

        private RectTransform _rectTransform;
        private Sequence _mySequence;
        [SerializeField] public AudioClip _notificationSound;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        public Prompt_Notification Setup(Invitee_User user, UnityAction<Invitee_User> acceptAction = null, string buttonText = "הצטרף", UnityAction ignoreAction = null)
        {
            // Game code "l" costs 10 coins; any other code costs 30.
            var isLondon = user.Game.Equals("l");
            var message = $"<color=#00FFFB>{user.Username}" +
                $"</color> רוצה לשחק איתך במונית {(isLondon ? "לונדון" : "ניו יורק")}";
            _messageBody.text = message;

            int gameCost = isLondon ? 10 : 30;

            _coins.text = gameCost.ToString();
            _buttonText.text = buttonText;
            _acceptButton.onClick.AddListener(() =>
            {
                // Listeners run in the order they were added, so this check or acceptAction runs
                // before DestroyMessage removes the banner; with too few coins, a
                // Buy_Missing_Mikcash_Prompt opens instead of accepting.
                if (Globals.Player.Myself._mikcash < gameCost)
                {
                    Mono_Singleton<UI_Manager>.Instance.GetPrompt<Buy_Missing_Mikcash_Prompt>(n =>
                    {
                        n.SetupWantToPlay();
                    });
                }
                else
                {
                    acceptAction?.Invoke(user);
                }
            });
            _acceptButton.onClick.AddListener(DestroyMessage);
            _igonreButton.onClick.AddListener(ignoreAction);
            _igonreButton.onClick.AddListener(DestroyMessage);
            ShowNotification();
            return this;
        }


        /// <summary>
        /// Timeline: a 0.5 s ease to y 0, a 5 s hold, a 0.5 s ease to y 211, then destroy, about 6
        /// s in all. The sequence is kept so HideNow can stop it.
        /// </summary>
        public void ShowNotification()
        {
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_notificationSound, 1, 0, 1, true);
            _mySequence = DOTween.Sequence();
            _mySequence.
                Append(_rectTransform.DOAnchorPosY(0f, 0.5f).SetEase(Ease.OutCubic)).
                AppendInterval(5).
                Append(_rectTransform.DOAnchorPosY(211, 0.5f).SetEase(Ease.InCubic).
                OnComplete(() => CompletedAnimation()));
        }

        private void CompletedAnimation()
        {
            DestroyMessage();
        }

        public void HideNow()
        {
            Mono_Singleton<Sound_Manager>.Instance.PlayWooshOutSound();
            // Killing without completing skips the sequence's own OnComplete, so only the shorter
            // 0.2 s slide below destroys the banner.
            _mySequence.Kill();
            _rectTransform.DOAnchorPosY(211, 0.2f).SetEase(Ease.InCubic).OnComplete(() => CompletedAnimation());
        }

        public void DestroyMessage()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Show and Hide only toggle the GameObject and keep the instance, unlike DestroyMessage.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
