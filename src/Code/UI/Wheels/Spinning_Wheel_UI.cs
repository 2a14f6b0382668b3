/*
 * Builds and fills a vertically scrolling prize wheel, and applies won prizes to the player's
 * state. BuildScrollerWithData is the entry point. It clears old entries and the old
 * UI_InfiniteScroll, adds a fresh scroller a frame later, then creates one Wheel_Reward_Entry per
 * reward, initialises the scroller and snaps the content to a given y position. GrantReward maps a
 * slot id to a player change: coin grants write the player directly, while spin and Mikcash grants
 * go through the toolbar manipulators, which change the balance partway through their animation.
 * Coins_Updater texts are refreshed after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using static Assets.Code.Player.Me;
using Assets.Code.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Code.UI.Wheels
{
    public class Spinning_Wheel_UI : MonoBehaviour {
        [SerializeField]
        private RectTransform _content;
        [SerializeField]
        private Wheel_Reward_Entry _rewardPrefab;
        [SerializeField]
        private VerticalLayoutGroup _verticalLayoutGroup;
        [SerializeField]
        private ContentSizeFitter _contentSizeFitter;

        [SerializeField]
        private Toolbar_Currency_Manipulator _toolbarSpinsManipulator;
        [SerializeField]
        private Toolbar_Currency_Manipulator _toolbarMikcashManipulator;
        
        /// <summary>
        /// Created by BuildScroller and null until then, so PopulateWheel depends on BuildScroller
        /// having run first.
        /// </summary>
        private UI_InfiniteScroll _scroller;


        /// <summary>
        /// Entries are created in list order under _content before Init, so the scroller sees all
        /// of them when it initialises. anchorPosition is a y value for _content.anchoredPosition,
        /// applied a few frames later. Calling this before BuildScroller fails on the null
        /// _scroller.
        /// </summary>
        public void PopulateWheel(List<Wheel_Reward> rewards, float anchorPosition) {

            foreach (var reward in rewards) {
                var entry = Instantiate(_rewardPrefab, _content, false);
                entry.SetupReward(reward);
            }
            
            _scroller.Init();

            StartCoroutine(AnchorOnPrize(anchorPosition));
        }

        /// <summary>
        /// Coroutine. The end-of-frame waits separate three steps: removing the old scroller and
        /// entries, adding the new scroller, and filling it. Destroy only takes effect at the end
        /// of the frame.
        /// </summary>
        public IEnumerator BuildScrollerWithData(List<Wheel_Reward> rewards, float anchorPosition) {
            DestroyScroller();
            yield return new WaitForEndOfFrame();
            BuildScroller();
            yield return new WaitForEndOfFrame();
            PopulateWheel(rewards, anchorPosition);
        }

        private void DestroyScroller() {
            _content.DestroyChildren();
            Destroy(gameObject.GetComponent<UI_InfiniteScroll>());
            // The layout components are turned back on so the next set of entries is laid out by
            // them, whatever state the previous scroller left them in.
            _verticalLayoutGroup.enabled = true;
            _contentSizeFitter.enabled = true;
        }

        private void BuildScroller() {
            _scroller = gameObject.AddComponent<UI_InfiniteScroll>();
        }

        public void ShowPrizeSubtitle(Wheel_Reward reward) {
            // Matches by reference, since Wheel_Reward does not override Equals, and searches
            // every active Wheel_Reward_Entry in the scene. If no entry holds this exact instance,
            // nothing is shown.
            var entry = FindObjectsOfType<Wheel_Reward_Entry>().FirstOrDefault(a => a.Reward == reward);
            if(entry != null)
                entry.ShowSubtitle();
        }

        /// <summary>
        /// Waits two frames after the scroller's Init and sets the y position. One frame later it
        /// sets y again, so the value is in place after that further frame. The x position is kept
        /// each time.
        /// </summary>
        private IEnumerator AnchorOnPrize(float anchorPosition) {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            _content.anchoredPosition = new Vector2(_content.anchoredPosition.x, anchorPosition);
            yield return new WaitForEndOfFrame();
            _content.anchoredPosition = new Vector2(_content.anchoredPosition.x, anchorPosition);

        }


        public void GrantReward(int slotId, int prize) {

            // Each slot id maps to a fixed grant. For example, slot 18 adds 100000 coins at once,
            // slot 24 starts a 1500 Mikcash animation, and the item slots pass prize to
            // AddToInventory. A slot id without a case, such as 10 through 15, changes nothing
            // here.
            switch (slotId) {
                case 6:
                    Globals.Player._myself._freeGamesNewYork += 5;
                    break;
                case 7:
                    Globals.Player._myself._freeGamesLondon += 5;
                    break;
                case 8:
                    Globals.Player._myself._cabStatus = CabType.NY_For_A_Day;
                    break;
                case 9:
                    Globals.Player._myself._cabStatus = CabType.London_For_A_Day;
                    break;
                case 16:
                    IncrementSpins(3);
                    break;
                case 17:
                    IncrementCoins(200000);
                    break;
                case 18:
                    IncrementCoins(100000);
                    break;
                case 19:
                    IncrementCoins(25000);
                    break;
                case 20:
                    IncrementCoins(5000);
                    break;
                case 23:
                    IncrementMikcash(750);
                    break;
                case 24:
                    IncrementMikcash(1500);
                    break;
                case 25:
                    IncrementMikcash(5000);
                    break;
                case 1: case 2: case 3: case 4:
                case 5: case 21: case 22: case 26:
                    Globals.Player._myself.AddToInventory(prize);
                    break;
            }

        }

        public void GrantIAPMikcash(int amount) {
            IncrementMikcash(amount);
        }

        private void IncrementSpins(int spinsToIncrement) {
            IncreaseSpins(spinsToIncrement);
        }

        private void IncrementMikcash(int mikcashToIncrement) {
            // The Mikcash balance itself changes inside the toolbar animation, about 0.3 seconds
            // in. The 1.5 second delay therefore refreshes the texts after that change.
            _toolbarMikcashManipulator.IncreaseAnimation(new Mikcash_Currency(), Color.green, mikcashToIncrement);
            StartCoroutine(IncrementCurrencies(1.5f));
        }

        private void IncrementCoins(int coinsToIncrement) {
            // Coins are written straight to the player, so a 0.1 second delay is enough before the
            // texts refresh.
            Globals.Player._myself._coins += coinsToIncrement;
            StartCoroutine(IncrementCurrencies(0.1f));
        }

        /// <summary>
        /// Each Coins_Updater redraws both coins and Mikcash, whichever currency changed.
        /// </summary>
        private IEnumerator IncrementCurrencies(float delayTime) {
            yield return new WaitForSeconds(delayTime);

            var updaters = FindObjectsOfType<Coins_Updater>();
            if (updaters == null) yield break;
            foreach (var coins in updaters) {
                coins.SetCoins();
                coins.SetMikcash();
            }
        }

        public void ReduceSpins() {
            // Removes one spin immediately, without the delayed change that IncreaseSpins has.
            _toolbarSpinsManipulator.DecreaseAnimation(new Spins_Currency(), 1);
        }

        public void IncreaseSpins(int amount) {
            _toolbarSpinsManipulator.IncreaseAnimation(new Spins_Currency(), Color.yellow, amount);
        }
    }
}
