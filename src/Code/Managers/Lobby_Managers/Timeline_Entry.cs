/*
 * Shows one milestone on a stars timeline: its star threshold, whether the player has passed it, a
 * progress fill toward it, and a prize preview loaded through Addressables. SetupMilestone reads
 * the player's accumulated stars and cab status from Globals and calls LoadPresent. The load
 * callback dresses the preview onto the entry, attaches a Notify_On_Destroy wired to
 * OnAssetReferenceDestroy, and hides the loading indicator. Meanwhile a Spine skeleton idles:
 * after a random 0–2 s delay it queues ten idles and a wiggle, and each wiggle completion queues
 * the cycle again. Reset restores the not-passed look.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using UnityEngine.ResourceManagement.AsyncOperations;
using System;
using Code.Auxiliary;
using Assets.Code.Auxiliary;
using Assets.Code.Player;

namespace Code.Managers.Lobby_Managers
{
    public class Timeline_Entry : MonoBehaviour
    {
        [SerializeField] private Image _prizeBox;
        [SerializeField] private Image _progressFill;
        [SerializeField] private TextMeshProUGUI _starsAmount;
        [SerializeField] private TextMeshProUGUI _starsStart;
        [SerializeField] private GameObject _finishedV;
        [SerializeField] private Items_Dresser _dresser;
        [SerializeField] private Image _rankBG;
        [SerializeField] private TextMeshProUGUI _rankText;
        [SerializeField] private Sprite _dargaBG;
        [SerializeField] private Sprite _dargaPassed;
        [SerializeField] private bool _box;
        [SerializeField] private GameObject _loading;
        [SerializeField] private int _rank;

        [SerializeField] private SkeletonGraphic _skeleton;

        private void Start()
        {
            // Subscribed once in Start. Spine raises Complete for every finished track entry,
            // idles included, so the handler filters by animation name.
            _skeleton.AnimationState.Complete += OnAnimationCompleteFirst;
        }

        private void OnEnable()
        {
            StartCoroutine(RandomLoopStart());
        }

        private void OnDisable()
        {
            // Cancels a pending delayed start; the next OnEnable schedules a fresh one.
            StopAllCoroutines();
        }

        private IEnumerator RandomLoopStart()
        {
            // Random delay between 0 and 2 s so entries on screen don't start their idle/wiggle
            // cycle in step.
            var time = UnityEngine.Random.Range(0, 2f);
            yield return new WaitForSeconds(time);
            SetAnimationLoop();
        }

        private void OnAnimationCompleteFirst(TrackEntry trackentry)
        {
            if (LoopAnimationSequence(trackentry))
            {
                SetAnimationLoop();
            }
        }

        /// <summary>
        /// Only a finished "wiggle" requeues the cycle. If idle completions also returned true,
        /// every idle would add another eleven animations.
        /// </summary>
        private bool LoopAnimationSequence(TrackEntry trackEntry)
        {
            switch (trackEntry.Animation.Name)
            {
                case "wiggle":
                    return true;
            }
            return false;
        }

        public void SetupMilestone(int startKm, int endKm)
        {
            // Any cab status other than NoCab counts as owning a rank. Passing needs strictly more
            // stars than endKm, so exactly endKm counts as not passed.
            var hasRank = Globals.Player.Myself._cabStatus != Me.CabType.NoCab;
            var passed = Globals.Player.Myself._starsAccumilated > endKm;
            LoadPresent(hasRank, passed);

            _prizeBox.sprite = passed ? _dargaPassed : _dargaBG;
            _finishedV.SetActive(passed);
            _starsStart.color = new Color(1, 1, 1, passed ? 1f : .65f);
            _starsStart.text = endKm.ToString();

            // A non-empty label is parsed as an integer. It shows at full opacity only when
            // accumulated stars exceed that number, otherwise at 65%.
            if (!string.IsNullOrEmpty(_starsAmount.text))
            {
                _starsAmount.color = new Color(1, 1, 1, Globals.Player.Myself._starsAccumilated > int.Parse(_starsAmount.text) ? 1f : .65f);
            }

            // Example: startKm 100, endKm 200, 150 stars gives (150−100)/(200−100) = 0.5. At or
            // below startKm the fill is left unchanged (0 after Reset). Values above 1 are clamped
            // to 1 by Image.fillAmount.
            if (Globals.Player.Myself._starsAccumilated > startKm)
            {
                var completeness = (float)(Globals.Player.Myself._starsAccumilated - startKm) / (float)(endKm - startKm);
                _progressFill.fillAmount = completeness;
            }
        }

        /// <summary>
        /// Hooked to the notifier's DestroyedGO event after a preview load. It passes both the
        /// notifier's GameObject and the load handle to Addressables.ReleaseInstance.
        /// </summary>
        private void OnAssetReferenceDestroy(AsyncOperationHandle<GameObject> handle, Notify_On_Destroy notify)
        {
            Addressables.ReleaseInstance(notify.gameObject);
            Addressables.ReleaseInstance(handle);
        }

        /// <summary>
        /// owner comes from hasRank in SetupMilestone. For a box, owner true with passed false
        /// gives "prize_box_yellow_close.prefab". For rank 3 with owner true, it gives
        /// "rank_3_upgraded_preview.prefab". An entry with neither _box nor a positive _rank loads
        /// nothing and leaves the loading indicator on.
        /// </summary>
        public void LoadPresent(bool owner, bool passed)
        {
            if (_box)
            {
                var boxSprite = owner ? "yellow_" : "wood_";
                var boxLocked = passed ? "open" : "close";
                string fullName = "Assets/Prefabs/UI/Items/Preview/Timeline/prize_box_" + boxSprite + boxLocked + ".prefab";
                Addressables.LoadAssetAsync<GameObject>(fullName).Completed += (handle) =>
                {
                    // Each completed load adds another Notify_On_Destroy to this GameObject, so
                    // calling LoadPresent twice leaves two notifiers.
                    Notify_On_Destroy notify = gameObject.AddComponent<Notify_On_Destroy>();
                    _dresser.Dress(handle.Result.GetComponent<Avatar_Item>());
                    notify.GO = handle;
                    notify.DestroyedGO += OnAssetReferenceDestroy;
                    _loading.SetActive(false);
                };
            }
            else if (_rank > 0)
            {
                var passedOrOwned = owner ? "_upgraded" : "";
                string path = "Assets/Prefabs/UI/Items/Preview/Timeline/rank_" + _rank.ToString() + passedOrOwned + "_preview.prefab";
                Addressables.LoadAssetAsync<GameObject>(path).Completed += (handle) =>
                {
                    Notify_On_Destroy notify = gameObject.AddComponent<Notify_On_Destroy>();          
                    _dresser.Dress(handle.Result.GetComponent<Avatar_Item>());                 
                    notify.GO = handle;
                    notify.DestroyedGO += OnAssetReferenceDestroy;
                    _loading.SetActive(false);
                };
                // The rank label and background are set right away, before the asynchronous
                // preview load finishes.
                _rankText.text = _rank.ToString();
                if (owner)
                    _rankBG.SetSpriteToImage(_rank, true);
                else
                    _rankBG.SetSpriteToImage(_rank, false, "_profile");

            }
        }

        public void Reset()
        {
            _prizeBox.sprite = _dargaBG;
            _finishedV.SetActive(false);
            _progressFill.fillAmount = 0;
            _starsStart.color = new Color(1, 1, 1, .65f);
        }

        /// <summary>
        /// Each idle is queued on track 0 without looping and with zero delay, so they play back to
        /// back after anything already queued.
        /// </summary>
        private void PlayIdleRegular(SkeletonGraphic avatar, int times)
        {
            for (int i = 0; i < times; i++)
                avatar.AnimationState.AddAnimation(0, "idle", false, 0);
        }

        /// <summary>
        /// Ten idles, then one wiggle. The wiggle's completion calls this again through
        /// OnAnimationCompleteFirst, which makes the cycle endless.
        /// </summary>
        public void SetAnimationLoop()
        {
            PlayIdleRegular(_skeleton, 10);
            _skeleton.AnimationState.AddAnimation(0, "wiggle", false, 0);
        }
    }
}
