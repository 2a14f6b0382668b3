/*
 * Drives a prize-reveal popup as a chain of DOTween sequences. A dimmed overlay fades in, the
 * _content element widens like opening doors, and after a 0.25 second coroutine delay a stage
 * fades in. The entry points RankUpItem and WonMikbox store the first stage in _stageAction and
 * the stage-two step in _dressAction, then start the popup. Later handlers (CollectItem,
 * CollectMikbox, RankUpUpgradedItem, MikboxUpgraded, CloseItemPopup) shrink the doors to zero,
 * swap stages, and reopen or close. The Prize_Manager loads, dresses and animates the prizes and
 * destroys the popup, while a Patty presenter plays a randomly chosen Addressables voice clip for
 * item prizes.
 */
using Code.Games.Trivia;
using RTLTMPro;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using Assets.Code.Managers;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Code.Prizes
{
    public class Prize_Animator : MonoBehaviour
    {
        [SerializeField]
        private Image _blackOpacity;
        [SerializeField]
        private Image _screen;
        [SerializeField]
        private CanvasGroup _leftShade;
        [SerializeField]
        private CanvasGroup _rightShade;
        [SerializeField]
        private Image _glow;
        [SerializeField]
        private LayoutElement _content;
        [SerializeField]
        private Image _background;
        [SerializeField]
        private GameObject _stageOne;
        [SerializeField]
        private GameObject _stageTwo;
        [SerializeField]
        private RTLTextMeshPro _title;
        [SerializeField]
        private TextMeshProUGUI _rank;
        [SerializeField]
        private CanvasGroup _itemsPanel;
        [SerializeField]
        private CanvasGroup _mikboxPanel;
        [SerializeField]
        private CanvasGroup _star;
        [SerializeField]
        private Image _starGlow;
        [SerializeField]
        private Image _itemOneGlow;
        [SerializeField]
        private Image _itemTwoGlow;
        [SerializeField]
        private SkeletonGraphic _prizeOne;
        [SerializeField]
        private SkeletonGraphic _prizeTwo;
        [SerializeField]
        private CanvasGroup _prizeOneContainer;
        [SerializeField]
        private CanvasGroup _prizeTwoContainer;
        [SerializeField]
        private SkeletonGraphic _solmevikPanel;
        [SerializeField]
        private Image _solmevikGlow;
        [SerializeField]
        private CanvasGroup _reicevePrizeButton;
        [SerializeField]
        private Prize_Manager _manager;
        [SerializeField]
        private CanvasGroup _mikboxTextContainer;
        [SerializeField]
        private RTLTextMeshPro _mikboxText;
        [SerializeField]
        private GameObject _prizeText;
        /// <summary>
        /// Durations in seconds: short for most fades, long for the door tweens and prize reveals.
        /// ShowProceedButton's 2 second glow fade and the fixed 0.25 and 0.5 second pauses do not
        /// use them.
        /// </summary>
        [SerializeField]
        private float shortAnimationLength;
        [SerializeField]
        private float longAnimationLength;
        [SerializeField]
        private Image _shadow;
        [SerializeField]
        private AudioClip _woosh;
        [SerializeField]
        private Patty _patty;

        /// <summary>
        /// Set only by InitPresentor, which only RankUpItem calls; ShowPresentor, PlayFeedback and
        /// PopOut all read it.
        /// </summary>
        private Presentor _presentor;
        /// <summary>
        /// The most recently loaded voice clip; stays null until the first Addressables load
        /// completes, and each later load replaces it.
        /// </summary>
        private AudioClip _feedback;
        /// <summary>
        /// False until the first PopOut finishes; it lets PopOut preload one extra random clip only
        /// on the presenter's first exit.
        /// </summary>
        private bool _lastPrize;

        /// <summary>
        /// Path template whose XXX and YYY are replaced by DownloadRandomFeedback, e.g. patty and 3
        /// give Assets/Sounds/Lobby/Bot/Prize/patty_3.wav.
        /// </summary>
        private string SOUNDS_PATH = "Assets/Sounds/Lobby/Bot/Prize/XXX_YYY.wav";

        /// <summary>
        /// Rich-text messages for _mikboxText; EnableStageTwo uses MIKBOX_WON when isMikbox is true
        /// and LOOK_WON otherwise.
        /// </summary>
        private const string MIKBOX_WON = "התחברו מהמחשב ל- <color=#6ACAFC>playworld.example</color> כדי לגלות מה יש בפנים";
        private const string LOOK_WON = "התחברו מהמחשב ל- <color=#6ACAFC>playworld.example</color> ותהנו מהלוק גם בעולם של Playworld";

        /// <summary>
        /// Run by DelayStage 0.25 seconds after the doors start opening; RankUpItem sets it to
        /// ShowRankStage and WonMikbox to a ShowMikboxStage call carrying its upgraded flag.
        /// </summary>
        private System.Action _stageAction;
        /// <summary>
        /// Invoked when stage two is enabled; item flows store the manager's DressSelection, box
        /// flows a mikbox animation. It may be null, hence the null-conditional invoke.
        /// </summary>
        private System.Action _dressAction;

        [SerializeField]
        private AudioClip _doorSound;
        [SerializeField]
        private AudioClip _appearSound;
        [SerializeField]
        private AudioClip _rankSound;
        [SerializeField]
        private AudioClip _buttonAppear;
        [SerializeField]
        private AudioClip _rattleSound;

        private void Start()
        {
        }

        /// <summary>
        /// Runs in parallel with the door sequence below: stage two, the proceed button and the
        /// panel fade out, then DisableStageTwo deactivates them.
        /// </summary>
        public void CloseItemPopup()
        {
            DOTween.Sequence().Append(_stageTwo.GetComponent<CanvasGroup>().DOFade(0f, shortAnimationLength))
                .Join(_reicevePrizeButton.DOFade(0f, shortAnimationLength))
                .Join(_solmevikPanel.DOFade(0f, shortAnimationLength))
                .OnComplete(DisableStageTwo);

           // Doors shrink to zero with the door sound, and only once they are shut does ClosePopup
           // fade the overlay, so the popup never disappears with its doors open.
           DOTween.Sequence()
           .Append(_content.DOMinSize(Vector2.zero, longAnimationLength).OnStart(PlayDoorSound)).SetEase(Ease.Linear)
           .OnComplete(ClosePopup);
        }

        /// <summary>
        /// Reverses StartPopupAnimation by fading every overlay element to zero before handing off
        /// to PopupClosed.
        /// </summary>
        private void ClosePopup()
        {
            DOTween.Sequence().Append(_blackOpacity.DOFade(0f, shortAnimationLength))
               .Join(_leftShade.DOFade(0f, shortAnimationLength))
               .Join(_rightShade.DOFade(0f, shortAnimationLength))
               .Join(_screen.DOFade(0f, shortAnimationLength))
               .Join(_glow.DOFade(0f, shortAnimationLength))
               .Join(_background.DOFade(0f, shortAnimationLength))
               .OnComplete(PopupClosed);
        }

        private void PopupClosed()
        {
            // Destruction is left to the manager; this is the last step of the close flow.
            _manager.DestroyPopup();
        }


        /// <summary>
        /// Same transition as CollectItem: close the doors and reopen on stage two.
        /// </summary>
        public void CollectUpgradedItem()
        {
            CollectItem();
        }

        public void RankUpUpgradedItem()
        {
            // Hides the shadow that EnableStageTwo turned on, before stage two fades out.
            ShowShadow(false);

            // Re-arms the dress step so the next EnableStageTwo, after the upgraded items are
            // collected, dresses the selection again.
            _dressAction = _manager.DressSelection;

            DOTween.Sequence().Append(_stageTwo.GetComponent<CanvasGroup>().DOFade(0f, shortAnimationLength))
               .Join(_reicevePrizeButton.DOFade(0f, shortAnimationLength))
               .Join(_solmevikPanel.DOFade(0f, shortAnimationLength))
               .OnComplete(DisableStageTwo);

            // Door cycle: shrink to zero with the door sound, hold 0.5 seconds, then widen back.
            // DelayShowStageOne fires when the reopening tween starts, so stage one appears 0.25
            // seconds into the opening.
            DOTween.Sequence().Append(_content.DOMinSize(Vector2.zero, longAnimationLength).OnStart(PlayDoorSound)).SetEase(Ease.Linear)
          .AppendInterval(.5f)
          .Append(_content.DOMinSize(new Vector2(801.3f, 0), longAnimationLength).OnStart(DelayShowStageOne).SetEase(Ease.Linear));
        }

        private void DelayShowStageOne()
        {
            PlayDoorSound();

            StartCoroutine(DelayStageOne());
        }

        private IEnumerator DelayStageOne()
        {
            // Gives the doors a head start before content appears.
            yield return new WaitForSeconds(0.25f);

            EnableStageOne();
        }

        /// <summary>
        /// Unlike ShowRankStage, this also fades the stage one CanvasGroup back in, because
        /// CollectItem left it at zero; the items panel here fades over shortAnimationLength
        /// instead of appearing instantly.
        /// </summary>
        private void EnableStageOne()
        {
            _stageOne.SetActive(true);

            // Asks the manager for the upgraded item set before any prize fades in.
            LoadUpgradedItems();

            // Steps play one after another, except where Join runs a fade alongside the previous
            // one. Each prize reveal starts a manager animation: _prizeOne's start calls
            // ItemTwoAnimate and _prizeTwo's start calls ItemOneAnimate, so the second prize
            // begins only after the first has fully faded in.
            DOTween.Sequence()
                .Append(_stageOne.GetComponent<CanvasGroup>().DOFade(1f, shortAnimationLength))
                .Append(_title.DOFade(1f, shortAnimationLength).OnStart(PlayAppearSound))
                .Append(_star.DOFade(1f, shortAnimationLength).OnStart(PlayRankSound))
                .Join(_starGlow.DOFade(1f, shortAnimationLength))
                .Append(_starGlow.DOFade(0f, shortAnimationLength))
                .Append(_itemsPanel.DOFade(1f, shortAnimationLength).OnStart(PlayAppearSound))
                .Append(_prizeOne.DOFade(1f, longAnimationLength).OnStart(() => { ItemTwoAnimate(); }))
                .Join(_prizeOneContainer.DOFade(1f, longAnimationLength))
                .Append(_prizeTwo.DOFade(1f, longAnimationLength).OnStart(()=> { ItemOneAnimate(); }))
                 .Join(_prizeTwoContainer.DOFade(1f, longAnimationLength));
        }

        private void LoadUpgradedItems()
        {
            _manager.LoadUpgradedItems();
        }

        /// <summary>
        /// OnComplete target of every stage-two fade-out, so the hidden button and stage are also
        /// deactivated.
        /// </summary>
        private void DisableStageTwo()
        {
            _reicevePrizeButton.gameObject.SetActive(false);
            _stageTwo.SetActive(false);
        }

        /// <summary>
        /// Fades stage one out and, in parallel, runs the door cycle that ends by showing stage two
        /// for an item prize.
        /// </summary>
        public void CollectItem()
        {
            // DisableStageOne is attached to the stage one tween itself, so it runs after
            // shortAnimationLength. Join after AppendInterval places the later fades at the start
            // of that 0.25 second interval, so the panel, glows, rank and containers fade only
            // after the first group has finished.
            DOTween.Sequence().Append(_stageOne.GetComponent<CanvasGroup>().DOFade(0f, shortAnimationLength).OnComplete(DisableStageOne))
                .Join(_title.DOFade(0f, shortAnimationLength))
                .Join(_star.DOFade(0f, shortAnimationLength))
                .Join(_starGlow.DOFade(0f, shortAnimationLength))
                .Join(_prizeOne.DOFade(0f, shortAnimationLength))
                .Join(_prizeTwo.DOFade(0f, shortAnimationLength))
                .AppendInterval(.25f)
                .Join(_itemsPanel.DOFade(0f, shortAnimationLength))
                .Join(_itemOneGlow.DOFade(0f, shortAnimationLength))
                .Join(_itemTwoGlow.DOFade(0f, shortAnimationLength))
                .Join(_rank.DOFade(0f, shortAnimationLength))
                .Join(_prizeOneContainer.DOFade(0f, shortAnimationLength))
                .Join(_prizeTwoContainer.DOFade(0f, shortAnimationLength));

            // Same door cycle as RankUpUpgradedItem, but the reopening leads to DelayShowStageTwo.
            DOTween.Sequence()
          .Append(_content.DOMinSize(Vector2.zero, longAnimationLength).OnStart(PlayDoorSound)).SetEase(Ease.Linear)
          .AppendInterval(.5f)
          .Append(_content.DOMinSize(new Vector2(801.3f, 0), longAnimationLength).OnStart(DelayShowStageTwo).SetEase(Ease.Linear));
        }

        private void DelayShowStageTwo()
        {
            PlayDoorSound();

            StartCoroutine(DelayStageTwo());
        }

        private IEnumerator DelayStageTwo()
        {
            yield return new WaitForSeconds(0.25f);

            // false selects the item message and lets ShowProceedButton bring in the presenter.
            EnableStageTwo(false);
        }

        /// <summary>
        /// Shared by the item and box flows; the flag picks the message and whether the presenter
        /// appears.
        /// </summary>
        private void EnableStageTwo(bool isMikbox)
        {
            _stageTwo.SetActive(true);

            // Dresses or animates the prize for whichever flow set _dressAction; nothing runs if
            // none was set.
            _dressAction?.Invoke();


            _mikboxText.text = isMikbox ? MIKBOX_WON : LOOK_WON;

            // Order: the stage fades in, then the text container with the appear sound, then the
            // panel, whose completion turns the shadow on, then its glow. The proceed button comes
            // last.
            DOTween.Sequence().Append(_stageTwo.GetComponent<CanvasGroup>().DOFade(1f, shortAnimationLength))
                .Append(_mikboxTextContainer.DOFade(1f, shortAnimationLength).OnStart(PlayAppearSound))
                .Append(_solmevikPanel.DOFade(1f, shortAnimationLength).OnComplete(() => { ShowShadow(true); }))
                .Append(_solmevikGlow.DOFade(1f, shortAnimationLength))
                .OnComplete(() => { ShowProceedButton(isMikbox); });
        }

        private void ShowShadow(bool show)
        {
            _shadow.enabled = show;
        }

        private void ShowProceedButton(bool isMikbox)
        {
            // The presenter pops in only for item prizes; box prizes show the button alone.
            if (!isMikbox)
            {
                ShowPresentor();
            }

            
            // Reactivated here because DisableStageTwo deactivates it after every stage-two
            // fade-out.
            _reicevePrizeButton.gameObject.SetActive(true);

            // The button fades in with its sound, the glow holds for 0.5 seconds, then fades over
            // a fixed 2 seconds.
            DOTween.Sequence()
                .Append(_reicevePrizeButton.DOFade(1f, shortAnimationLength).OnStart(PlayButtonSound))
                .AppendInterval(.5f)
                .Append(_solmevikGlow.DOFade(0f, 2f));
        }

        private void DisableStageOne()
        {
            _stageOne.SetActive(false);
        }

        /// <summary>
        /// Entry point for an item prize. It prepares the presenter and its first voice clip, picks
        /// ShowRankStage as the first stage and dressing for stage two, then opens the popup.
        /// </summary>
        public void RankUpItem()
        {
            InitPresentor();

            _stageAction = ShowRankStage;
            _dressAction = _manager.DressSelection;
            StartPopupAnimation();
        }

        public void StartPopupAnimation()
        {
            // The overlay dims to 35% opacity while the other elements fade fully in; OpenDoors
            // runs once all have finished.
            DOTween.Sequence().Append(_blackOpacity.DOFade(.35f, shortAnimationLength))
                .Join(_leftShade.DOFade(1f, shortAnimationLength))
                .Join(_rightShade.DOFade(1f, shortAnimationLength))
                .Join(_screen.DOFade(1f, shortAnimationLength))
                .Join(_glow.DOFade(1f, shortAnimationLength))
                .Join(_background.DOFade(1f, shortAnimationLength))
                .OnComplete(OpenDoors);
        }

        private void OpenDoors()
        {
            // Activated before the min-size tween so the widening is visible.
            _content.gameObject.SetActive(true);

            // OnStart is on the sequence, so DelayShowStage fires as the opening begins, not when
            // it ends; the door sound plays at once.
            DOTween.Sequence()
            .Append(_content.DOMinSize(new Vector2(801.3f, 0), longAnimationLength)).SetEase(Ease.Linear)
            .OnStart(DelayShowStage);

            PlayDoorSound();
        }

        private void PlayDoorSound()
        {
            Sound_Manager.Instance.PlaySound(_doorSound);
        }

        private void PlayAppearSound()
        {
            Sound_Manager.Instance.PlaySound(_appearSound);
        }

        private void PlayRankSound()
        {
            Sound_Manager.Instance.PlaySound(_rankSound);
        }

        private void PlayRattleSound()
        {
            Sound_Manager.Instance.PlaySound(_rattleSound);
        }

        private void PlayButtonSound()
        {
            Sound_Manager.Instance.PlaySound(_buttonAppear);
        }

        private void DelayShowStage()
        {
            StartCoroutine(DelayStage());
        }

        private IEnumerator DelayStage()
        {
            yield return new WaitForSeconds(0.25f);

            // Requires _stageAction to be set, as RankUpItem and WonMikbox do before
            // StartPopupAnimation; invoking a null delegate here throws.
            _stageAction();
        }

        /// <summary>
        /// First stage of an item prize: loads items through the manager, then reveals the title,
        /// the star with a glow flash, the items panel instantly (zero duration), and the two
        /// prizes one after another, each container with a rattle sound.
        /// </summary>
        private void ShowRankStage()
        {
            _stageOne.gameObject.SetActive(true);

            LoadItems();

            DOTween.Sequence()
                .Append(_title.DOFade(1f, shortAnimationLength).OnStart(PlayAppearSound))
                .Append(_star.DOFade(1f, shortAnimationLength).OnStart(PlayRankSound))
                .Join(_starGlow.DOFade(1f, shortAnimationLength))
                .Append(_starGlow.DOFade(0f, shortAnimationLength))
                .Append(_itemsPanel.DOFade(1f, 0f).OnStart(PlayAppearSound))
                .Append(_prizeOne.DOFade(1f, longAnimationLength).OnStart(()=> { ItemTwoAnimate(); }))
                .Join(_prizeOneContainer.DOFade(1f, longAnimationLength).OnStart(PlayRattleSound))
                .Append(_prizeTwo.DOFade(1f, longAnimationLength).OnStart(()=> { ItemOneAnimate(); }))
                 .Join(_prizeTwoContainer.DOFade(1f, longAnimationLength).OnStart(PlayRattleSound));
        }

        /// <summary>
        /// Thin wrappers that forward to the manager so they can serve as tween callbacks.
        /// </summary>
        private void ItemOneAnimate()
        {
            _manager.AnimateFirstPrize();
        }

        private void ItemTwoAnimate()
        {
            _manager.AnimateSecondPrize();
        }

        private void LoadItems()
        {
            _manager.LoadItems();
        }

        /// <summary>
        /// upgraded chooses which box the manager loads.
        /// </summary>
        private void LoadMikbox(bool upgraded)
        {
            _manager.LoadMikbox(upgraded);
        }

        private void AnimateUpgradedMikbox()
        {
            _manager.AnimateUpgradedMikbox();
        }


        private void AnimateMikbox()
        {
            _manager.AnimateMikbox();
        }

        /// <summary>
        /// Upgrade path for a box prize: stage two and its text fade out while the panel and glow
        /// are driven to full opacity, then the door cycle leads into DelayShowMikboxStage.
        /// </summary>
        public void MikboxUpgraded()
        {
            DOTween.Sequence().Append(_stageTwo.GetComponent<CanvasGroup>().DOFade(0f, shortAnimationLength))
            .Join(_mikboxTextContainer.DOFade(0f, shortAnimationLength))
            .Join(_solmevikPanel.DOFade(1f, shortAnimationLength))
            .Join(_solmevikGlow.DOFade(1f, shortAnimationLength))
            .OnComplete(DisableStageTwo);

            DOTween.Sequence()
  .Append(_content.DOMinSize(Vector2.zero, longAnimationLength).OnStart(PlayDoorSound)).SetEase(Ease.Linear)
  .AppendInterval(.5f)
  .Append(_content.DOMinSize(new Vector2(801.3f, 0), longAnimationLength).OnStart(DelayShowMikboxStage).SetEase(Ease.Linear));
        }

        private void DelayShowMikboxStage()
        {
            PlayDoorSound();

            StartCoroutine(DelayMikboxStage());
        }

        private IEnumerator DelayMikboxStage()
        {
            // The boxes are switched before the 0.25 second wait, so the manager swaps them while
            // the doors are still opening.
            _manager.SwitchBoxes();

            yield return new WaitForSeconds(0.25f);

            // true selects the upgraded layout with the star glow.
            ShowMikboxStage(true);
        }

        /// <summary>
        /// Entry point for a box prize. It chooses the stage-two animation and hides the prize
        /// text, the first prize container and the star glow, because a box uses only the second
        /// prize slot. It then opens the popup with ShowMikboxStage as the first stage; no
        /// presenter is set up here.
        /// </summary>
        public void WonMikbox(bool upgraded = false)
        {
            if (upgraded)
            {
                _dressAction = AnimateUpgradedMikbox;

            }
            else
            {
                _dressAction = AnimateMikbox;
            }

            _prizeText.SetActive(false);
            _prizeOneContainer.gameObject.SetActive(false);
            _starGlow.gameObject.SetActive(false);

            _stageAction = () => { ShowMikboxStage(upgraded); };
            StartPopupAnimation();
        }

        private void ShowMikboxStage(bool isUpgraded = false)
        {
            // The upgraded path arrives from stage two, so that stage is hidden and the star glow
            // restored.
            if(isUpgraded)
            {
                _stageTwo.gameObject.SetActive(false);
                _starGlow.gameObject.SetActive(true);
            }
            _stageOne.gameObject.SetActive(true);

            // Layout spacing differs by mode: 28.8 for the upgraded layout, which also shows the
            // star glow, and 114.5 otherwise.
            _stageOne.GetComponent<VerticalLayoutGroup>().spacing = isUpgraded ? 28.8f : 114.5f;

            LoadMikbox(isUpgraded);

            Sequence sequence = DOTween.Sequence();

            // Only the upgraded path fades the stage one CanvasGroup in, since CollectMikbox left
            // that group at zero.
            if (isUpgraded)
            {
                sequence.Append(_stageOne.GetComponent<CanvasGroup>().DOFade(1f, shortAnimationLength));
            }

            sequence.Append(_title.DOFade(1f, shortAnimationLength));

            if (isUpgraded)
            {
                sequence.Append(_starGlow.GetComponent<CanvasGroup>().DOFade(1f, shortAnimationLength).OnStart(PlayRankSound));
            }
                
            // The box occupies the _prizeTwo slot, and its reveal start calls ItemOneAnimate,
            // which runs the manager's AnimateFirstPrize.
            sequence.Append(_itemsPanel.DOFade(1f, 0f))
                .Append(_prizeTwo.DOFade(1f, longAnimationLength).OnStart(() => { ItemOneAnimate(); }))
                .Join(_prizeTwoContainer.DOFade(1f, longAnimationLength));
        }

        /// <summary>
        /// Fades stage one and the box text out and runs the door cycle into stage two with the box
        /// message.
        /// </summary>
        public void CollectMikbox()
        {
            DOTween.Sequence().Append(_stageOne.GetComponent<CanvasGroup>().DOFade(0f, shortAnimationLength).OnComplete(DisableStageOne))
                .Join(_title.DOFade(0f, shortAnimationLength))
                .Join(_prizeTwo.DOFade(0f, shortAnimationLength))
                .AppendInterval(.25f)
                .Join(_itemsPanel.DOFade(0f, shortAnimationLength))
                .Join(_prizeTwoContainer.DOFade(0f, shortAnimationLength))


                .Join(_mikboxTextContainer.DOFade(0f, shortAnimationLength));

            // Same door cycle as CollectItem, but the reopening leads to
            // DelayShowMikboxSecondStage.
            DOTween.Sequence()
  .Append(_content.DOMinSize(Vector2.zero, longAnimationLength).OnStart(PlayDoorSound)).SetEase(Ease.Linear)
  .AppendInterval(.5f)
  .Append(_content.DOMinSize(new Vector2(801.3f, 0), longAnimationLength).OnStart(DelayShowMikboxSecondStage).SetEase(Ease.Linear));
        }

        private void DelayShowMikboxSecondStage()
        {
            PlayDoorSound();

            StartCoroutine(DelayMikboxSecondStage());
        }

        private IEnumerator DelayMikboxSecondStage()
        {
            yield return new WaitForSeconds(0.25f);

            EnableStageTwo(true);
        }
        #region patty
        /// <summary>
        /// Stores _patty as the presenter, starts loading a first random voice clip, and subscribes
        /// to Spine's Complete event so that finishing popup_in plays that clip. Each call adds
        /// another handler.
        /// </summary>
        private void InitPresentor()
        {
            _presentor = _patty;

            DownloadRandomFeedback();

            _presentor.Skeleton.AnimationState.Complete += trackEntry =>
            {
                var animationName = trackEntry.Animation.Name;

                switch (animationName)
                {
                    case Patty_Animations.POPUP_IN:

                        PlayFeedback();

                        break;
                }
            };
        }

        private void DownloadRandomFeedback()
        {
            
            // Random.Range with int bounds excludes the upper bound, so YYY becomes a number from
            // 1 to 5.
            var soundLocation = SOUNDS_PATH.Replace("XXX", "patty")
                                           .Replace("YYY", UnityEngine.Random.Range(1, 6).ToString());

            DownloadFeedback(soundLocation);
        }

        private void PlayFeedback()
        {
            _presentor.PlayVoiceTwo(_feedback);
            // popup_out is scheduled after the clip's length, so the presenter leaves when the
            // voice ends.
            StartCoroutine(PopOut(_feedback.length));
        }

        private void ShowPresentor()
        {
            // Resets the skeleton tint to white before the in animation plays.
            _presentor.Skeleton.color = Color.white;
            _presentor.PlayAnimation(Patty_Animations.POPUP_IN);
            Sound_Manager.Instance.PlaySound(_woosh);
        }

        private IEnumerator PopOut(float clipLength)
        {
            yield return new WaitForSeconds(clipLength);
            _presentor.PlayAnimation(Patty_Animations.POPUP_OUT, null, true);
            Sound_Manager.Instance.PlaySound(_woosh);

            // Preloads one fresh random clip for a later appearance; after the first PopOut no
            // further loads start here.
            if (!_lastPrize) DownloadRandomFeedback();

            _lastPrize = true;
        }



        private void DownloadFeedback(string path)
        {
            // Loading is asynchronous, and _feedback is assigned only when Completed fires.
            Addressables.LoadAssetAsync<AudioClip>(path)
                .Completed += delegate(AsyncOperationHandle<AudioClip> handle)
                {
                    _feedback = handle.Result;
                };
        }
        #endregion
        /// <summary>
        /// Spine animation names for the presenter; POPUP_IN is the one the Complete handler reacts
        /// to.
        /// </summary>
        public struct Patty_Animations
        {
            public const string POPUP_LOOP = "popup_loop";
            public const string IDLE_MOVEMENT = "popup_idle_movment";
            public const string IDLE = "idle";
            public const string POPUP_IN = "popup_in";
            public const string POPUP_OUT = "popup_out";
        }
    }
}
