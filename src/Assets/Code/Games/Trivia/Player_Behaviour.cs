/*
 * Runs one seat in the trivia car: the player's name, Spine avatar, aura sprite, chat bubble,
 * emoji, speech meter and points. Setup binds a player and marks the seat occupied; ResetUser
 * empties it and plays the getting-out animation. The avatar is dressed by whichever comes last,
 * Setup or the avatar's ready event, which _ready records. Several effects run on timed
 * coroutines: the aura reverts after five seconds, the chat bubble cools down for 2.5 seconds, and
 * an emoji hides itself when its animation ends.
 */
using System.Collections;
using Assets.Code.Player;
using SmartFoxClientAPI.Data;
using Spine;
using Spine.Unity;
using Assets.Code.Auxiliary;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Games.trivia;
using Code.Games.Trivia;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


namespace Assets.Code.Games.Trivia
{
    public class Player_Behaviour : MonoBehaviour
    {
        [SerializeField] private int _index;
        [SerializeField] private Face_Manager _face;
        [SerializeField] private RTLTextMeshPro _name;
        [SerializeField] private Avatar_Equipp _avatar;
        [SerializeField] private Image _auora;
        [SerializeField] private Text _bubbleText;
        [SerializeField] private Animator _bubbleAnimator;
        [SerializeField] private Animator _emojiAnimator;
        [SerializeField] private CanvasGroup _wholeFace;
        [SerializeField] private Speech_Meter _speechMeter;
        [SerializeField] private Seat_Manager _seat;
        [SerializeField] private Points_Manager _pointsManager;
        [SerializeField] private GameObject _hat;
        [SerializeField] private SkeletonGraphic _emoji;
        [SerializeField] Sprite _aouraLoser, _aouraInGame, _aouraRight, _aouraWrong;

        /// <summary>
        /// These start true so the first bubble and emoji can show; _hidden starts true, which
        /// marks the seat empty until Setup.
        /// </summary>
        private bool _bubbleReady = true;
        private bool _emojiReady = true;
        private bool _hidden = true;

        public int Index { get { return _index; } }
        public Face_Manager Face { get { return _face; } }
        public Assets.Code.Games.trivia.Player Player { get { return _player; } }
        public bool BubbleReady { get { return _bubbleReady; } }
        public bool Hidden { get { return _hidden; } }
        public bool EmojiReady { get { return _emojiReady; } }

        public RTLTextMeshPro Name { get { return _name; } set { _name = value; } }

        WaitForSeconds _wait;

        public void SetSeat(Seat_Manager seat)
        {
            _wait = new WaitForSeconds(5);
            _seat = seat;
            SetDriversHat();
        }

        public void HideName()
        {
            // Hides the name through alpha 0 while the text object stays active.
            Name.color = new Color(1, 1, 1, 0);
        }

        public void ShowName()
        {
            Name.color = new Color(1, 1, 1, 1);
            Name.rectTransform.offsetMax = new Vector2(Name.rectTransform.offsetMax.x, -83);
        }

        void HandleEmojiEvent(TrackEntry trackEntry, Spine.Event e)
        {
            Object_Mapper.FindObjectOfType<Emojies_Display_Manager>().PlaySound(e.Data.Name);
        }

        void HandleAnimationEvent(TrackEntry trackEntry, Spine.Event e)
        {
            Object_Mapper.FindObjectOfType<Animations_Display_Manager>().PlaySound(e.Data.Name, true);
        }

        /// <summary>
        /// Detaches both Spine event handlers; the avatar handler is attached in Start.
        /// </summary>
        private void OnDisable()
        {
            _avatar.Avatar.AnimationState.Event -= HandleAnimationEvent;
            if (_emoji != null && _emoji.AnimationState != null)
            {
                _emoji.AnimationState.Event -= HandleEmojiEvent;
            }
        }

        private void Start()
        {
            _avatar.Avatar.AnimationState.Event += HandleAnimationEvent;
        }

        public void SetTutorialFace()
        {
            _avatar.SetAvatar(Globals.Player.Myself.User);
        }

        /// <summary>
        /// Without a roadblock, a failure costs points and a success adds 10; with a roadblock the
        /// points stay unchanged. Stars show only on success, 1.5 seconds later, and hide after
        /// another 3 seconds.
        /// </summary>
        public void SetSpeechRating(int count, bool success, bool roadblock = false)
        {
            if (!success)
            {
                if (!roadblock)
                {
                    PointsDown();
                }
            }
            else
            {
                if (!roadblock)
                {
                    PointsUp(10);
                }
                StartCoroutine(ShowSpeechRating(count, roadblock));
            }
        }

        IEnumerator ShowSpeechRating(int starCount, bool roadblock = false)
        {
            yield return new WaitForSeconds(1.5f);
            _speechMeter.SetStarCount(starCount);
            yield return new WaitForSeconds(3);
            _speechMeter.Hide();
        }

        public void PointsUp(int points)
        {
            _pointsManager.PointsUp(points);
        }

        public void PointsDown()
        {
            _pointsManager.PointsDown();
        }

        public void SetFaceAlphaLost()
        {
            _wholeFace.alpha = 0.5f;
        }

        /// <summary>
        /// Opens the emoji picker only for the local player's seat; a seat without a player or a
        /// name does nothing.
        /// </summary>
        public void Emoticons()
        {
            if (_player == null || _player.Name == null)
                return;
            if (Util.Text.IsThisMe(_player.Name))
            {
                Object_Mapper.FindObjectOfType<Emoji_Send_Manager>().Show();
            }
        }

        public void ChangeSeat(bool isRight)
        {
            if (isRight)
                _seat.Correct();
            else
                _seat.Incorrect();
        }

        /// <summary>
        /// Subscribed in Awake, so a ready event that fires before Setup is still recorded through
        /// _ready.
        /// </summary>
        private void Awake()
        {
            _avatar.OnAvatarReadyEvent += DressMyAvatar;
        }

        private void OnDestroy()
        {
            _avatar.OnAvatarReadyEvent -= DressMyAvatar;

        }

        public string Username;
        int _userId;
        Assets.Code.Games.trivia.Player _player;
        private const string PATH_ITEMS = "Assets/Prefabs/UI/Items/";

        bool _ready = false;

        /// <summary>
        /// Applies the player's look if Setup already ran; otherwise Setup applies it later,
        /// because _ready is now true.
        /// </summary>
        private void DressMyAvatar()
        {
            _ready = true;
            if (_player != null)
            {
                SetEquipped(_player.User);
            }
        }

        /// <summary>
        /// Activates the seat even when the avatar is not ready yet; DressMyAvatar then applies the
        /// look.
        /// </summary>
        public void Setup(Assets.Code.Games.trivia.Player player)
        {
            _player = player;
            gameObject.SetActive(true);
            _userId = player.UserId;
            SetName(player.Name);
            if (player.User != null && _ready)
            {
                _avatar.SetAvatar(player.User);
            }
            _hidden = false;
        }

        /// <summary>
        /// True before any Setup and again after ResetUser.
        /// </summary>
        public bool IsSeatEmpty()
        {
            return _hidden;
        }

        private void SetEquipped(User user)
        {
            _avatar.SetAvatar(user);
        }

        /// <summary>
        /// Removes both hat placeholders before adding the driver hat from the loaded prefab, so it
        /// replaces any hat the avatar wore. This runs whenever the load completes.
        /// </summary>
        public void SetDriversHat()
        {
            Addressables.LoadAssetAsync<GameObject>($"{PATH_ITEMS}Driver_Hat.prefab").Completed += (handle) =>
                {
                    _avatar.RemoveSpecificItems(new System.Collections.Generic.List<PlaceHolder>() { PlaceHolder.Hat_Back, PlaceHolder.Hat_Front });
                    _avatar.SetItemAndColor(handle.Result.GetComponent<Avatar_Item>());
                    Addressables.ReleaseInstance(handle.Result);
                };
        }

        public void Smile()
        {

        }

        /// <summary>
        /// isRight must be a boxed bool; the cast throws InvalidCastException for anything else.
        /// </summary>
        public void ChangeAuora(object isRight)
        {
            StartCoroutine((bool)isRight ? ChangeAuroa(true) : ChangeAuroa(false));
        }

        /// <summary>
        /// Shows the right or wrong aura for five seconds. It then settles on the in-game aura for
        /// a right answer, or on the loser aura with a half-transparent name for a wrong one.
        /// </summary>
        IEnumerator ChangeAuroa(bool isRight)
        {
            _auora.sprite = isRight ? _aouraRight : _aouraWrong;
            yield return new WaitForSeconds(5);
            if (!isRight)
            {
                _name.color = new Color(_name.color.r, _name.color.g, _name.color.b, 0.5f);
            }
            _auora.sprite = isRight ? _aouraInGame : _aouraLoser;
        }

        public void Happy()
        {
            _face.CorrectAnswer();
        }

        public void Sad()
        {

        }

        public void SetName(string username)
        {
            Username = username;
            _name.text = username;
        }

        public void SetDefaultAuora()
        {
            _auora.sprite = _aouraInGame;
        }

        public void SetAuoraLeftGame()
        {
            _auora.sprite = _aouraLoser;
        }

        /// <summary>
        /// Messages that arrive during the 2.5-second cooldown are dropped, not queued.
        /// </summary>
        public void ShowChatBubble(string chat)
        {
            if (_bubbleReady)
            {
                _bubbleText.text = chat;
                _bubbleText.enabled = true;
                _bubbleAnimator.SetTrigger("start");
                StartCoroutine(BubbleCooldown());
            }
        }

        IEnumerator BubbleCooldown()
        {
            _bubbleReady = false;
            yield return new WaitForSeconds(2.5f);
            _bubbleReady = true;
        }

        IEnumerator _removeEmoji;
        bool _removeRunning = false;

        /// <summary>
        /// Stops a pending removal first, so an earlier emoji's timer cannot hide this one early.
        /// The sound handler is subscribed on each show and removed by RemoveEmoji, which waits for
        /// the full animation duration read from track 0.
        /// </summary>
        public void ShowEmoji(SkeletonDataAsset asset)
        {
            if (_removeEmoji != null && _removeRunning)
            {
                StopCoroutine(_removeEmoji);
            }
            _emoji.skeletonDataAsset = asset;
            _emoji.gameObject.SetActive(true);
            _emoji.Initialize(true);
            _emoji.AnimationState.SetAnimation(0, "animation", false);
            _emoji.SetMaterialDirty();
            _emoji.AnimationState.Event += HandleEmojiEvent;
            _removeEmoji = RemoveEmoji(_emoji.AnimationState.GetCurrent(0).Animation.Duration);
            StartCoroutine(_removeEmoji);
        }

        /// <summary>
        /// _removeRunning lets ShowEmoji tell whether this coroutine is still waiting.
        /// </summary>
        IEnumerator RemoveEmoji(float animationTime)
        {
            _removeRunning = true;
            yield return new WaitForSeconds(animationTime);
            if (_emoji != null && _emoji.AnimationState != null)
            {
                _emoji.AnimationState.Event -= HandleEmojiEvent;

            }
            _emoji.gameObject.SetActive(false);
            _removeRunning = false;
        }

        /// <summary>
        /// Marks the seat empty and clears every track before playing getting_out, so no earlier
        /// animation plays alongside the exit.
        /// </summary>
        public void ResetUser()
        {
            _name.text = string.Empty;
            _hidden = true;
            _avatar.Avatar.AnimationState.ClearTracks();
            _avatar.Avatar.AnimationState.SetAnimation(0, "getting_out", false);
        }

        /// <summary>
        /// Unlike ResetUser, it keeps the name, the empty flag and the other tracks. It returns the
        /// AnimationTime of the new track-0 entry.
        /// </summary>
        public float PlayExitAnimation()
        {
            _avatar.Avatar.AnimationState.SetAnimation(0, "getting_out", false);
            return _avatar.Avatar.AnimationState.GetCurrent(0).AnimationTime;
        }

        public void ShowAnimation(string animation)
        {
            _face.PlayAnimation(animation);
        }
    }
}
