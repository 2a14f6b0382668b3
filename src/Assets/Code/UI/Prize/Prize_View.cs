/*
 * View side of the prize flow. It raises OnLevelLoadedEvent from Unity's OnLevelWasLoaded callback
 * and instantiates the prize canvas prefab through Addressables to show rank-up popups. Each popup
 * call creates a new canvas instance, and its Prize_Manager is set up once instantiation
 * completes.
 */
using Assets.Code.Auxiliary;
using Assets.Code.UI.Prize;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Assets.Code.UI.Prize
{
    public class Prize_View : MonoBehaviour
    {
        [SerializeField]
        private AssetReference _prizeCanvasPrefab;

        public delegate void OnLevelLoaded();
        public OnLevelLoaded OnLevelLoadedEvent;

        private void OnLevelWasLoaded(int level)
        {
            OnLevelLoadedEvent?.Invoke();
        }

        public void MikboxReceived(int count)
        {
            var op = Addressables.InstantiateAsync(_prizeCanvasPrefab);
            op.Completed += handle =>
            {
                // The Prize_Manager is reached only inside Completed, after the asynchronous
                // instantiation has finished.
                handle.Result.GetComponent<global::Code.Prizes.Prize_Manager>().RankUp(false, 2);
            };
        }

        public void ShowPrizePopup()
        {
            StartCoroutine(DelayPrizePopup());
        }

        private IEnumerator DelayPrizePopup()
        {
            // ShowPrizePopup returns at once. The canvas is requested one second later, and the
            // player's rank is read only when that load completes.
            yield return new WaitForSeconds(1);

            var op = Addressables.InstantiateAsync(_prizeCanvasPrefab);
            op.Completed += handle =>
            {
                handle.Result.GetComponent<global::Code.Prizes.Prize_Manager>().RankUp(true, Globals.Player._myself._rank);
            };
        }
    }
}
