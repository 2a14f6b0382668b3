using System;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using SmartFoxClientAPI.Data;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Assets.Code.Player
{
    /// <summary>
    /// Shows a player's avatar in the colour and item that the player has equipped: "color" or
    /// "color,itemId", as user variable "e" holds it. The repack flags are the engine's texture
    /// packing of the worn attachments; nothing is packed here.
    /// </summary>
    public class Avatar_Equipp : MonoBehaviour
    {
        private const string PATH_ITEMS = "Assets/Prefabs/UI/Items/";

        /// <summary>
        /// The colour of a player without an equipped colour.
        /// </summary>
        private const int DEFAULT_COLOR_ID = 100;

        [SerializeField] private SkeletonGraphic _avatar;

        /// <summary>
        /// Slot name to the attachment worn there.
        /// </summary>
        private readonly Dictionary<string, string> _attachments = new Dictionary<string, string>();

        /// <summary>
        /// Counts RemoveItems calls, so an item that SetAvatar is still loading is not put on
        /// once the avatar has been stripped or dressed again.
        /// </summary>
        private int _removals;

        /// <summary>
        /// The colour set last, given again to an item put on with SetItemAndColor.
        /// </summary>
        private Color _color = Color.white;

        /// <summary>
        /// Raised once, on Start, after every Awake: listeners subscribe in Awake and dress the
        /// avatar from the handler.
        /// </summary>
        public event Action OnAvatarReadyEvent;

        public SkeletonGraphic Avatar => _avatar;

        private void Start()
        {
            OnAvatarReadyEvent?.Invoke();
        }

        /// <summary>
        /// Dresses the avatar as the user has equipped; a null user or one without "e" gets the
        /// default colour and no item.
        /// </summary>
        public void SetAvatar(User user, bool repack = false)
        {
            Wear(user?.GetVariable("e")?.ToString(), repack);
        }

        /// <summary>
        /// Dresses the avatar from an equipped value such as "100,14214"; null gives the default
        /// colour and no item.
        /// </summary>
        public void SetAvatar(string equipped)
        {
            Wear(equipped, false);
        }

        /// <summary>
        /// Tints every slot of the avatar's skeleton; items put on later are not tinted.
        /// </summary>
        public void SetupAvatarColor(Color color)
        {
            _color = color;
            foreach (Slot slot in _avatar.Skeleton.Slots)
            {
                slot.SetColor(color);
            }
        }

        /// <summary>
        /// Plays the animation once on track 0 now, dropping what was queued there.
        /// </summary>
        public void SetupAvatarAnimation(string animationName)
        {
            _avatar.AnimationState.SetAnimation(0, animationName, false);
        }

        /// <summary>
        /// Takes every item off, including one that SetAvatar is still loading.
        /// </summary>
        public void RemoveItems(bool repack = false)
        {
            _removals++;
            _attachments.Clear();
        }

        /// <summary>
        /// Puts the item's attachments on over what their slots held; other slots keep theirs. A
        /// null item (a prefab without Avatar_Item) changes nothing.
        /// </summary>
        public void SetItem(Avatar_Item item, bool repack)
        {
            if (item == null)
                return;

            item.PutOn(_attachments);
        }

        /// <summary>
        /// Takes off what the given slots hold; other slots keep theirs.
        /// </summary>
        public void RemoveSpecificItems(List<PlaceHolder> placeHolders)
        {
            foreach (PlaceHolder placeHolder in placeHolders)
            {
                _attachments.Remove(placeHolder.ToString());
            }
        }

        /// <summary>
        /// Puts the item on as SetItem does, then tints the avatar, the item included, in its colour.
        /// </summary>
        public void SetItemAndColor(Avatar_Item item, bool repack = false)
        {
            SetItem(item, repack);
            SetupAvatarColor(_color);
        }

        /// <summary>
        /// Strips the avatar, sets its colour and, when an item id follows the colour, loads that
        /// item and puts it on (a frame or more later).
        /// </summary>
        private void Wear(string equipped, bool repack)
        {
            RemoveItems(repack);

            string[] split = string.IsNullOrEmpty(equipped) ? new string[0] : equipped.Split(',');
            // int.Parse throws if the colour part is not a number, as GetUserEquipped does.
            SetupAvatarColor(Util.Colors.GetSolmevikColor(split.Length > 0 ? int.Parse(split[0]) : DEFAULT_COLOR_ID));

            if (split.Length < 2)
                return;

            int removals = _removals;
            Addressables.LoadAssetAsync<GameObject>(PATH_ITEMS + split[1] + ".prefab").Completed += handle =>
            {
                if (removals == _removals)
                {
                    SetItem(handle.Result.GetComponent<Avatar_Item>(), repack);
                }
                Addressables.Release(handle);
            };
        }
    }
}
