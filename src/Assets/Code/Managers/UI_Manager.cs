/*
 * Loads a UI prompt prefab through Addressables, using the prompt type's name as the key, then
 * places a copy under the main canvas and passes the new component to the caller.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Assets.Code.Managers
{
    [DisallowMultipleComponent]
    public class UI_Manager : Mono_Singleton<UI_Manager>
    {
        #region Exposed variables

        [SerializeField] private List<GameObject> _uiElementPrefabs = new List<GameObject>();

        #endregion

        public void GetPrompt<T>(Action<T> action) where T : MonoBehaviour, UI_Behaviour
        {
            // The key is the last '.'-separated part of the full type name, so a type A.B.Prompt
            // loads the asset keyed Prompt. The callback runs only after the asynchronous load
            // completes, after GetPrompt has already returned.
            var elementLabel = typeof(T).ToString().Split('.');
            Addressables.LoadAssetAsync<GameObject>(System.Linq.Enumerable.Last(elementLabel)).Completed += (handle) =>
            {
                var obj = Instantiate((T)handle.Result.GetComponent(typeof(T)));
                obj.transform.SetParent(Object_Mapper.FindObjectOfType<Main_Canvas>().transform, false);

                action(obj);
            };
        }
    }
}
