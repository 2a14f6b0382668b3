/*
 * Shows one reward on the wheel. SetupReward writes the description, appends a coloured rare
 * marker when flagged, and starts an Addressables load of the prize icon. When the load completes,
 * a Notify_On_Destroy component is added and given the handle, so the icon is released through
 * OnAssetReferenceDestroy when that component is destroyed. The subtitle stays empty until
 * ShowSubtitle is called.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Code.Auxiliary;
using RTLTMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace Code.UI.Wheels
{
    public class Wheel_Reward_Entry : MonoBehaviour {

        [SerializeField]
        private RTLTextMeshPro _desc;
        
        [SerializeField]
        private RTLTextMeshPro _subText;
        
        [SerializeField]
        private Image _prize;

        private Wheel_Reward _reward;
        public Wheel_Reward Reward => _reward;

        public void SetupReward(Wheel_Reward reward) {
            _reward = reward;
            _desc.text = reward.Description;
            if(reward.RareItem)
                _desc.text += Colors.ChangeTextColor("78FFF1", "נדיר!");

            // The icon key is the item id when there is one, otherwise the slot id. So slot 17
            // with no item loads WHEEL_PRIZE_PATH followed by 17.png.
            if (reward.ItemId is not null)
                GetPrizeIcon(reward.ItemId.Value);
            else
                GetPrizeIcon(reward.SlotId);
        }

        private void GetPrizeIcon(int itemId) {
            Addressables.LoadAssetAsync<Sprite>(Globals.WHEEL_PRIZE_PATH + itemId + ".png").Completed += handle => {
                // One Notify_On_Destroy is added per completed load, and the sprite is assigned
                // only once the load finishes.
                var notify = gameObject.AddComponent<Notify_On_Destroy>();
                _prize.sprite = handle.Result;
                notify.Sprite = handle;
                notify.DestroyedSprite += OnAssetReferenceDestroy;
            };
        }

        private void OnAssetReferenceDestroy(AsyncOperationHandle<Sprite> handle, Notify_On_Destroy notify) {
            Addressables.ReleaseInstance(notify.gameObject);
            Addressables.ReleaseInstance(handle);
        }

        public void ShowSubtitle() {
            _subText.text = _reward.Subtitle;
        }
    }
}
