/*
 * A debug panel whose methods open prompts and prize screens on demand. Each Show method starts an
 * asynchronous Addressables load by asset address and instantiates the result once the load
 * completes, so the call returns before anything appears. Prompts are parented to the Main_Canvas
 * found when the load completes, keeping local layout. The prize canvas is created at the scene
 * root and given a RankUp call.
 */
using Assets.Code.Auxiliary;
using Assets.Code.UI.Prompts;
using Code.Prizes;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Assets.Code.UI
{
    public class Testing_Panel : MonoBehaviour, UI_Behaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ShowFreeGamesPanel()
        {
            // The string is the Addressables key of the prefab to load.
            var asyncOperation = Addressables.LoadAssetAsync<GameObject>("Assets/Prefabs/UI/Prompts/Present_Container.prefab");
            asyncOperation.Completed += (handle) =>
            {
                var instance = Instantiate(handle.Result, Object_Mapper.FindObjectOfType<Main_Canvas>().transform, false);
            };
        }

        public void ShowGameFeedback()
        {
            var asyncOperation = Addressables.LoadAssetAsync<GameObject>("Assets/Prefabs/UI/Prompts/Prompt_Game_Feedback.prefab");
            asyncOperation.Completed += (handle) =>
            {
                var instance = Instantiate(handle.Result, Object_Mapper.FindObjectOfType<Main_Canvas>().transform, false);
            };
        }

        public void ShowGuestConnect()
        {
            var asyncOperation = Addressables.LoadAssetAsync<GameObject>("Assets/Prefabs/UI/Prompts/Connect_Popup.prefab");
            asyncOperation.Completed += (handle) =>
            {
                var instance = Instantiate(handle.Result, Object_Mapper.FindObjectOfType<Main_Canvas>().transform, false);
            };
        }

        public void ShowGameUpdate()
        {
            var asyncOperation = Addressables.LoadAssetAsync<GameObject>("Assets/Prefabs/UI/Prompts/Prompt_Game_Update.prefab");
            asyncOperation.Completed += (handle) =>
            {
                var instance = Instantiate(handle.Result, Object_Mapper.FindObjectOfType<Main_Canvas>().transform, false);
            };
        }

        public void ShowMicExplantation()
        {
            var asyncOperation = Addressables.LoadAssetAsync<GameObject>("Assets/Prefabs/UI/Prompts/Chat_Explanation_Popup.prefab");
            asyncOperation.Completed += (handle) =>
            {
                var instance = Instantiate(handle.Result, Object_Mapper.FindObjectOfType<Main_Canvas>().transform, false);
            };
        }

        public void ShowRankUpgrade()
        {
            var asyncOperation = Addressables.LoadAssetAsync<GameObject>("Assets/Prefabs/UI/Prize_Canvas.prefab");
            asyncOperation.Completed += (handle) =>
            {
                // ShowRankUpgrade and ShowMikboxUpgrade load the same prefab and differ only in
                // the arguments they pass to RankUp.
                Instantiate(handle.Result).GetComponent<Prize_Manager>().RankUp(true, 4);
                Addressables.ReleaseInstance(handle.Result);
            };
        }
        public void ShowMikboxUpgrade()
        {
            var asyncOperation = Addressables.LoadAssetAsync<GameObject>("Assets/Prefabs/UI/Prize_Canvas.prefab");
            asyncOperation.Completed += (handle) =>
            {
                Instantiate(handle.Result).GetComponent<Prize_Manager>().RankUp(false, 2);
                Addressables.ReleaseInstance(handle.Result);
            };
        }
    }
}
