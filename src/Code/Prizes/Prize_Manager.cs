/*
 * Runs a reward popup for rank-ups and mikboxes. RankUp activates it, which through OnEnable
 * registers the "multi_collectPrize_res" handler, and wires the select buttons. For items, the
 * first ClaimReward records a free pick from tables indexed by rank, then rewires the buttons so
 * the next press makes the upgraded pick and sends both ids through CollectPrize. For a mikbox,
 * CollectMikBox steps through the plain box and then the upgraded one. PrizeReceived adds granted
 * items to the inventory. The choice fields, _upgraded and _prizeCollected carry state between
 * these steps, while most other public methods drive Spine animations, Addressables previews and
 * sounds.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Managers;
using DG.Tweening;
using RTLTMPro;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Assets.Code.Network;
using LitJson;
using System;
using Assets.Code.Player;
using Assets.Code.Auxiliary;
using UnityEngine.SceneManagement;
using Assets.Code.UI;


namespace Code.Prizes
{
    public class Prize_Manager : MonoBehaviour , IResponse_Handler
    {
        /// <summary>
        /// Spine animation names for the avatar. Within this class only IDLE is played, through
        /// StartSolmevikAnimation.
        /// </summary>
        public struct Solmevik_Animations
        {
            public const string WIN = "win_loop_2";
            public const string WIN_1 = "win_loop_1";
            public const string IDLE_LEFT = "idle_look_left";
            public const string IDLE_RIGHT = "idle_look_right";
            public const string IDLE = "idle";
            public const string YES = "yes";
        }
        
        public struct Patty_Animations
        {
            public const string POPUP_LOOP = "popup_loop";
            public const string IDLE_MOVEMENT = "popup_idle_movment";
            public const string IDLE = "idle";
            public const string POPUP_IN = "popup_in";
            public const string POPUP_OUT = "popup_out";
        }

        /// <summary>
        /// Each table maps a key from 1 to 5 to an item id and is filled in Awake. Lookups use rank
        /// minus one, so they find an entry only for ranks 2 to 6. For rank 3 the key is 2, giving
        /// 13 and 14 for the free picks and 3 and 4 for the upgraded ones.
        /// </summary>
        private Dictionary<int,int> _firstChoiceRewards = new();
        private Dictionary<int,int> _secondChoiceRewards = new();
        private Dictionary<int,int> _firstChoiceUpgradedRewards = new();
        private Dictionary<int,int> _secondChoiceUpgradedRewards = new();

        #region Serialized Fields

        [SerializeField]
        private TextMeshProUGUI _rank;
        [SerializeField]
        private RTLTextMeshPro _buttonText;
        [SerializeField]
        private TextMeshProUGUI _title;
        [SerializeField]
        private Image _rankStar;
        [SerializeField]
        private SkeletonGraphic _patty;
        [SerializeField]
        private Button[] _prizeSelectButton;
        [SerializeField]
        private Button _proceedButton;
        [SerializeField]
        private Avatar_Equipp _avatar;
        [SerializeField]
        private Items_Dresser _itemsDresserFirst;
        [SerializeField]
        private Items_Dresser _itemsDresserSecond;
        [SerializeField]
        private SkeletonGraphic _prizeFirst;
        [SerializeField]
        private SkeletonGraphic _prizeSecond;
        [SerializeField]
        private Prize_Animator _prizeAnimator;
        [SerializeField]
        private SkeletonGraphic _yellowMikbox;
        [SerializeField]
        private SkeletonGraphic _woodMikbox;
        [SerializeField]
        private GameObject _itemContainer;
        [SerializeField]
        private Image _itemShadow;
        [SerializeField]
        private Image _xButton;
        [SerializeField]
        private Canvas _canvas;
        [SerializeField]
        private GameObject[] _glows;
        [SerializeField]
        private GameObject[] _shines;

        [SerializeField]
        private AudioClip _rattleSound;
        [SerializeField]
        private AudioClip _openChestSound;

        /// <summary>
        /// _userRank is set by RankUp and used for preview paths and DressSelection, whereas
        /// ClaimReward reads the rank from Globals. _freeChoice stays 0 until the free pick is
        /// made, and that 0 is how ClaimReward tells which pick it is handling.
        /// </summary>
        private int _userRank;
        private int _freeChoice;
        private int _choice;
        private int _upgradedChoice;

        private IClaim _claimReward = new Regular_Claim();

        public Dictionary<string, System.Action<object>> ResponseHandlers { get => _responseHandlers; set => _responseHandlers = value; }
        #endregion

        #region Properties
        /// <summary>
        /// PrizeReceived sets this on any response, even one whose res is not "ok". CollectPrize
        /// checks it and sends nothing once it is true.
        /// </summary>
        private bool _prizeCollected;
        private Dictionary<string, System.Action<object>> _responseHandlers;
        private int _trackId;
        private int _counter;
        private int _pattyCounter;
        /// <summary>
        /// Shared by the claim, dress and mikbox flows. ClaimReward sets it from its argument, and
        /// DressSelection and CollectMikBox set it after their first pass. Once it is true,
        /// CollectItem and CollectMikBox hand a player with zero _cabStatus to the lobby manager's
        /// NoSubItem or NoSubMikbox.
        /// </summary>
        private bool _upgraded;

        #endregion


        [SerializeField]
        private RTLTextMeshPro[] _recievePrizeButtonText;


        private const string PATH_PREVIEW_ITEMS = "Assets/Prefabs/UI/Items/Preview/Prize/";
        private const string PATH_ITEMS = "Assets/Prefabs/UI/Items/";
        private const string PATH_STARS = "Assets/Textures/NY/Prizes/";



        private void Awake()
        {
            _firstChoiceRewards.Add(1,11);
            _firstChoiceRewards.Add(2,13);
            _firstChoiceRewards.Add(3,15);
            _firstChoiceRewards.Add(4,17);
            _firstChoiceRewards.Add(5,19);
            _firstChoiceUpgradedRewards.Add(1,1);
            _firstChoiceUpgradedRewards.Add(2,3);
            _firstChoiceUpgradedRewards.Add(3,5);
            _firstChoiceUpgradedRewards.Add(4,7);
            _firstChoiceUpgradedRewards.Add(5,9);
            _secondChoiceRewards.Add(1,12);
            _secondChoiceRewards.Add(2,14);
            _secondChoiceRewards.Add(3,16);
            _secondChoiceRewards.Add(4,18);
            _secondChoiceRewards.Add(5,20);
            _secondChoiceUpgradedRewards.Add(1,2);
            _secondChoiceUpgradedRewards.Add(2,4);
            _secondChoiceUpgradedRewards.Add(3,6);
            _secondChoiceUpgradedRewards.Add(4,8);
            _secondChoiceUpgradedRewards.Add(5,10);
        }
        
        public void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, Action<object>>()
            {
                {"multi_collectPrize_res", PrizeReceived},
            };
        }

        public void SubscribeToResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this);
        }

        /// <summary>
        /// RankUp activates the object, so this runs at that point and registers the response
        /// handler. PrizeAccepted and DestroyPopup undo the registration through OnDisable.
        /// </summary>
        public void OnEnable()
        {
            InitializeHandlers();

            SubscribeToResponses();
        }

        public void OnDisable()
        {

            UnsubscribeFromResponses();
        }

        /// <summary>
        /// The as-cast yields null for any other type, and the null-conditional read then skips the
        /// grant. On "ok", "up" is added only when present, because CollectPrize sends it only for
        /// a nonzero _cabStatus. "fp" is read unconditionally.
        /// </summary>
        private void PrizeReceived(object jsonDataObject)
        {
            JsonData jsonData = jsonDataObject as JsonData;

            _prizeCollected = true;

            if (jsonData?["res"] != null &&((string)jsonData["res"]).Equals("ok"))
            {
                _prizeCollected = true;

                if (jsonData["up"] != null)
                {
                    Globals.Player.Myself.AddToInventory((int)jsonData["up"]);
                }
                
                Globals.Player.Myself.AddToInventory((int)jsonData["fp"]);
            }
        }

        // Start is called before the first frame update
        void Start()
        {
        }

        public void SwitchBoxes()
        {
            _woodMikbox.gameObject.SetActive(false);
            _yellowMikbox.gameObject.SetActive(true);
        }

        /// <summary>
        /// The first CollectMikBox wires this to the proceed button. The star sprite changes only
        /// when its asynchronous load completes, after the text and glows have already changed.
        /// Clearing the button's listeners removes this method, so the next press runs
        /// ClosePopupItem instead.
        /// </summary>
        public void UpgradedMikbox()
        {
            Addressables.LoadAssetAsync<Sprite>("Assets/Textures/NY/Addressables/Stars/rank_upgrade_icon_big.png").Completed += handle =>
            {
                _rankStar.sprite = handle.Result;
            };
            _title.text = "מיקבוקס משודרג";
            _rank.text = string.Empty;
            _title.color = Assets.Code.Auxiliary.Util.Colors.HexToColor("FFCE00");
            foreach (var shine in _shines)
            {
                shine.SetActive(true);
            }
            foreach (var glow in _glows)
            {
                glow.SetActive(true);
            }
            _prizeAnimator.MikboxUpgraded();
            _proceedButton.onClick.RemoveAllListeners();
            _proceedButton.onClick.AddListener(ClosePopupItem);
        }

        private void SetupPrizes()
        {
            PlayPattyAnimation(Patty_Animations.POPUP_IN);
        }

        /// <summary>
        /// Plays on track 0 without looping, replacing whatever that track was playing.
        /// </summary>
        private void PlayAnimation(string animationName)
        {
            _avatar.Avatar.AnimationState.SetAnimation(0, animationName, false);
        }

        private void PlayPattyAnimation(string animationName)
        {
        }

        /// <summary>
        /// _prizeCollected is set only when the response reaches PrizeReceived. "up" is added only
        /// for a nonzero _cabStatus, so a player with zero status sends only the free pick.
        /// </summary>
        public void CollectPrize(int freePrize, int upgradedPrize)
        {
            if (_prizeCollected)
                return;
            
            var table = new Hashtable
            {
                {"fp", freePrize}
            };

            if (Globals.Player.Myself._cabStatus != 0)
            {
                table.Add("up", upgradedPrize);
            }

            Comm.Get.SendExtension("multi_collectPrize", table, "ExtManager", "json");
        }

        public void StartSolmevikAnimation()
        {
            PlayAnimation(Solmevik_Animations.IDLE);
        }

        /// <summary>
        /// The rank argument defaults to 2 and feeds the label and _userRank, while the star image
        /// uses the player's rank from Globals. In the item branch each select button claims its
        /// free pick. In the mikbox branch only the first button is wired, to CollectMikBox, and
        /// the item view is hidden.
        /// </summary>
        public void RankUp(bool isItem, int rank = 2)
        {
            gameObject.SetActive(true);

            PlayPattyAnimation(Patty_Animations.POPUP_IN);

            _rank.text = rank.ToString();

            _userRank = rank;

            if (isItem)
            {
                _title.text = "עלית דרגה!";

                _rankStar.SetSpriteToImage(Globals.Player.Myself._rank, Globals.Player.Myself._cabStatus != 0,"_big");
                
                foreach (RTLTextMeshPro text in _recievePrizeButtonText)
                {
                    text.text = "מתאים לי!";
                }
                _prizeAnimator.RankUpItem();

                _prizeSelectButton[0].onClick.AddListener(() =>
                {
                    ClaimReward(1,false);
                });
                
                _prizeSelectButton[1].onClick.AddListener(() =>
                {
                    ClaimReward(2,false);
                });
            }
            else
            {
                _title.text = "קיבלת מיקבוקס!";
                foreach (RTLTextMeshPro text in _recievePrizeButtonText)
                {
                    text.text = "קבלת פרס";
                }
                _prizeAnimator.WonMikbox(false);
                _itemContainer.SetActive(false);
                // Keeps the shadow's RGB and sets its alpha to 0, so it is invisible.
                _itemShadow.color = new Color(_itemShadow.color.r, _itemShadow.color.g, _itemShadow.color.b, 0f);
                _woodMikbox.gameObject.SetActive(true);
                _prizeSelectButton[0].onClick.AddListener(CollectMikBox);
            }
        }

        /// <summary>
        /// For upgraded the path ends in "yellow_mikbox_closed.prefab", otherwise in
        /// "wood_mikbox_closed.prefab", under PATH_PREVIEW_ITEMS. Once loading completes, the
        /// prefab's Avatar_Item goes to the first dresser.
        /// </summary>
        public void LoadMikbox(bool upgraded)
        {
            Addressables.LoadAssetAsync<GameObject>(PATH_PREVIEW_ITEMS + (upgraded ? "yellow" : "wood") + "_mikbox_closed.prefab").Completed += handle =>
            {
                _itemsDresserFirst.Dress(handle.Result.GetComponent<Avatar_Item>(),false, false);
                Addressables.ReleaseInstance(handle.Result);
            };
        }

        /// <summary>
        /// For _userRank 3 this loads "prize_1_rank_3_preview.prefab" and
        /// "prize_2_rank_3_preview.prefab" into the two dressers. The loads are independent, so
        /// either may finish first. LoadUpgradedItems follows the same pattern with
        /// "_upgraded_preview".
        /// </summary>
        public void LoadItems()
        {
            Addressables.LoadAssetAsync<GameObject>(PATH_PREVIEW_ITEMS + "prize_1_rank_" + _userRank + "_preview.prefab").Completed += handle =>
            {
                _itemsDresserFirst.Dress(handle.Result.GetComponent<Avatar_Item>(),false, false);
                Addressables.ReleaseInstance(handle.Result);
            };
            Addressables.LoadAssetAsync<GameObject>(PATH_PREVIEW_ITEMS + "prize_2_rank_" + _userRank + "_preview.prefab").Completed += handle =>
            {
                _itemsDresserSecond.Dress(handle.Result.GetComponent<Avatar_Item>(),false, false);
                Addressables.ReleaseInstance(handle.Result);
            };
        }

        public void LoadUpgradedItems()
        {
            Addressables.LoadAssetAsync<GameObject>(PATH_PREVIEW_ITEMS + "prize_1_rank_" + _userRank + "_upgraded_preview.prefab").Completed += handle =>
            {
                _itemsDresserFirst.Dress(handle.Result.GetComponent<Avatar_Item>(),false, false);
                Addressables.ReleaseInstance(handle.Result);
            };
            Addressables.LoadAssetAsync<GameObject>(PATH_PREVIEW_ITEMS + "prize_2_rank_" + _userRank + "_upgraded_preview.prefab").Completed += handle =>
            {
                _itemsDresserSecond.Dress(handle.Result.GetComponent<Avatar_Item>(),false, false);
                Addressables.ReleaseInstance(handle.Result);
            };
        }

        /// <summary>
        /// A _choice of 1 selects the first tables and any other value the second, and _upgraded
        /// selects the upgraded table. Example: _choice 2, _upgraded false and _userRank 4 give
        /// _secondChoiceRewards[3] = 16, so "Assets/Prefabs/UI/Items/16.prefab" is loaded.
        /// </summary>
        public void DressSelection()
        {
            int itemId;
            if (_choice == 1)
            {
                if (_upgraded)
                {
                    itemId = _firstChoiceUpgradedRewards[_userRank - 1];
                } 
                else 
                {
                    itemId = _firstChoiceRewards[_userRank - 1];
                }
            }
            else
            {
                if (_upgraded)
                {
                    itemId = _secondChoiceUpgradedRewards[_userRank - 1];
                }
                else
                {
                    itemId = _secondChoiceRewards[_userRank - 1];
                }
            }

            _avatar.RemoveItems(true);
            
            // Once the item loads, the avatar wears it and plays win_2. animation_to_idle is
            // queued on track 0 one second after win_2 starts, and an idle loop goes on track 1
            // after 1.667 seconds.
            Addressables.LoadAssetAsync<GameObject>(PATH_ITEMS + itemId + ".prefab").Completed += handle =>
            {
                _avatar.Avatar.AnimationState.ClearTracks();
                _avatar.SetItem(handle.Result.GetComponent<Avatar_Item>(),false);
                _avatar.Avatar.AnimationState.SetAnimation(0, "win_2", false);
                _avatar.Avatar.AnimationState.AddAnimation(0, "animation_to_idle", false, 1f/1f);
                _avatar.Avatar.AnimationState.AddAnimation(1, "idle", true, 1.667f);
                Addressables.ReleaseInstance(handle.Result);
            };

            StartCoroutine(DelayEquipSound());
            // Because this is set after the load starts, the next call uses the upgraded table.
            _upgraded = true;
        }

        private IEnumerator DelayEquipSound()
        {
            yield return new WaitForSeconds(.5f);
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_rattleSound, 1f, 0f, 1f, true);
        }

        public void ClosePopupItem()
        {
            PlayPattyAnimation(Patty_Animations.POPUP_OUT);
            _prizeAnimator.CloseItemPopup();
        }
        public void ClosePopupMikbox()
        {
            PlayPattyAnimation(Patty_Animations.POPUP_OUT);
        }

        /// <summary>
        /// On the first call in the mikbox flow (_upgraded false), the box is collected and the
        /// proceed button is rewired to UpgradedMikbox. On later calls with _upgraded true, a
        /// player with zero _cabStatus goes to NoSubMikbox and the popup is destroyed. Otherwise
        /// the box is collected again without rewiring.
        /// </summary>
        public void CollectMikBox()
        {
            if (_upgraded && Globals.Player.Myself._cabStatus == 0)
            {
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().NoSubMikbox();
                DestroyPopup();
            }
            else
            {
                _prizeAnimator.CollectMikbox();
                PlayPattyAnimation(Patty_Animations.POPUP_OUT);
                if (!_upgraded)
                {
                    _proceedButton.onClick.RemoveAllListeners();
                    _proceedButton.onClick.AddListener(UpgradedMikbox);
                }
                _upgraded = true;
            }
        }

        private void Minimize()
        {
            _canvas.sortingOrder = 0;    
        }
        /// <summary>
        /// A higher sorting order draws this canvas above canvases with lower orders. Minimize
        /// drops it back to 0.
        /// </summary>
        public void Maximize()
        {
            _canvas.sortingOrder = 29;    
        }
        /// <summary>
        /// The free pass of ClaimReward adds this to the proceed button. It clears every listener
        /// on that button, including repeated copies of itself, and leaves only ClosePopupItem.
        /// </summary>
        public void UpgradedItem()
        {
            Addressables.LoadAssetAsync<Sprite>("Assets/Textures/NY/Addressables/Stars/rank_upgrade_icon_big.png").Completed += handle =>
            {
                _rankStar.sprite = handle.Result;
            };
            foreach (var glow in _glows)
            {
                glow.SetActive(true);
            }
            _title.text = "לוק משודרג";
            _title.color = Assets.Code.Auxiliary.Util.Colors.HexToColor("FFCE00");
            _rank.text = string.Empty;
            _prizeAnimator.RankUpUpgradedItem();
            PlayPattyAnimation(Patty_Animations.POPUP_OUT);
            _proceedButton.onClick.RemoveAllListeners();
            _proceedButton.onClick.AddListener(ClosePopupItem);
        }

        /// <summary>
        /// Runs at the end of every ClaimReward. After the free pick _upgraded is false and the
        /// item is collected. After the upgraded pick, a player with zero _cabStatus goes to
        /// NoSubItem and the popup is destroyed.
        /// </summary>
        public void CollectItem()
        {
            if (_upgraded && Globals.Player.Myself._cabStatus == 0)
            {
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().NoSubItem();
                DestroyPopup();
            }
            else
            {
                _prizeAnimator.CollectItem();
                PlayPattyAnimation(Patty_Animations.IDLE_MOVEMENT);
            }
        }

        private void NonOwnerStore()
        {
            _xButton.gameObject.SetActive(true);
            Minimize();
        }

        public void ChangeButtonText()
        {
            _buttonText.text = "אישור";
        }

        /// <summary>
        /// Example with the player at rank 3: ClaimReward(1, false) adds UpgradedItem to the
        /// proceed button, stores _freeChoice = _firstChoiceRewards[2] = 13 and collects the item.
        /// The buttons then call ClaimReward(2, true), which finds _freeChoice set, takes
        /// _secondChoiceUpgradedRewards[2] = 4 and calls CollectPrize(13, 4) before CollectItem.
        /// </summary>
        public void ClaimReward(int choice, bool upgraded)
        {
            if (!upgraded)
            {
                _proceedButton.onClick.AddListener(UpgradedItem);
            }
            _choice = choice;
            _upgraded = upgraded;
            if (_freeChoice == 0)
            {
                if (choice == 1)
                {
                    _freeChoice = _firstChoiceRewards[Globals.Player.Myself._rank - 1];
                }
                else
                {
                    _freeChoice =  _secondChoiceRewards[Globals.Player.Myself._rank - 1];
                }
            }
            else
            {
                if (choice == 1)
                {
                    _upgradedChoice = _firstChoiceUpgradedRewards[Globals.Player.Myself._rank - 1];
                }
                else
                {
                    _upgradedChoice = _secondChoiceUpgradedRewards[Globals.Player.Myself._rank - 1];
                }

                CollectPrize(_freeChoice, _upgradedChoice);
            }
            // Clearing first drops the free-pick listeners added by RankUp, so each button now
            // makes only the upgraded claim. Later calls rebuild the same pair.
            _prizeSelectButton[0].onClick.RemoveAllListeners();
            _prizeSelectButton[1].onClick.RemoveAllListeners();
            _prizeSelectButton[0].onClick.AddListener(() =>
            {
                ClaimReward(1,true);
            });
            _prizeSelectButton[1].onClick.AddListener(() =>
            {
                ClaimReward(2,true);
            });
            CollectItem();
        }

        /// <summary>
        /// Deactivating runs OnDisable, which unregisters the response handler.
        /// </summary>
        public void PrizeAccepted()
        {
            gameObject.SetActive(false);
        }

        public void TopTwenty(int chartPosition)
        {
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// This animates _prizeFirst: its tracks are cleared, switch plays once, and idle loops on
        /// track 1 after 1.5 seconds, with the rattle sound. AnimateFirstPrize does the same on
        /// _prizeSecond.
        /// </summary>
        public void AnimateSecondPrize()
        {
            _prizeFirst.AnimationState.ClearTracks();
            _prizeFirst.AnimationState.SetAnimation(0, "switch", false);
            _prizeFirst.AnimationState.AddAnimation(1, "idle", true, 3f/2f);
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_rattleSound, 1f, 0f, 1f, true);
        }

        public void AnimateFirstPrize()
        {
            _prizeSecond.AnimationState.ClearTracks();
            _prizeSecond.AnimationState.SetAnimation(0, "switch", false);
            _prizeSecond.AnimationState.AddAnimation(1, "idle", true, 3f/2f);
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_rattleSound, 1f, 0f, 1f, true);
        }

        /// <summary>
        /// box_open_idle is queued to loop 2.533 seconds after box_getting starts. BoxSounds plays
        /// the rattle at once and the open-chest sound 1.5 seconds later.
        /// </summary>
        public void AnimateUpgradedMikbox()
        {
            _yellowMikbox.AnimationState.SetAnimation(0, "box_getting", false);
            _yellowMikbox.AnimationState.AddAnimation(0, "box_open_idle", true, 2.533f);
            StartCoroutine(BoxSounds());
        }

        private IEnumerator BoxSounds()
        {
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_rattleSound, 1f, 0f, 1f, true);
            yield return new WaitForSeconds(1.5f);
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_openChestSound, 1f, 0f, 1f, true);
        }

        public void AnimateMikbox()
        {
            _woodMikbox.AnimationState.SetAnimation(0, "box_getting", false);
            _woodMikbox.AnimationState.AddAnimation(0, "box_open_idle", true, 2.533f);
            StartCoroutine(BoxSounds());
        }

        /// <summary>
        /// Destroying the active object also runs OnDisable, so the response handler is
        /// unregistered.
        /// </summary>
        public void DestroyPopup()
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Sends "multi_sendRequest" with a fixed itemId string; nothing here handles a response.
    /// </summary>
    public class Regular_Claim : IClaim
    {
        public void Claim()
        {
            var itemData = new Hashtable();
            itemData["itemId"] = "111";
            Comm.Get.SendExtension("multi_sendRequest", itemData, "ExtManager", "json");
        }
    }
    public class Upgraded_Claim : IClaim
    {
        public void Claim()
        {
        }
    }


}
