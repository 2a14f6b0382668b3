/*
 * Loading screen that fills an Image to match scene-loading progress reported by Scene_Traversal.
 * While the component is enabled it is subscribed to OnSceneLoadingEvent, and SetProgress stores
 * the latest value. Update copies that value into fillAmount every frame, so a progress of 0.5
 * shows a half-full bar. When the next level has loaded, it unloads unused assets and destroys
 * itself through Clear.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Assets.Code.UI.Loading_Screen
{
    public class Loading_Screen_Progress_Bar : Loading_Screen_Base
    {
        private float _progress;
        [SerializeField]
        private Image _loadingBar;

        private void OnEnable()
        {
            Object_Mapper.FindObjectOfType<Scene_Traversal>().OnSceneLoadingEvent += SetProgress;
        }

        private void OnDisable()
        {
            Object_Mapper.FindObjectOfType<Scene_Traversal>().OnSceneLoadingEvent -= SetProgress;
        }

        public void SetProgress(float progress)
        {
            _progress = progress;
        }

        void Update()
        {
            _loadingBar.fillAmount = _progress;
        }

        private void OnLevelWasLoaded(int levelId)
        {
            Resources.UnloadUnusedAssets();
            // Clear destroys this object, which runs the base OnDestroy and releases its
            // Addressables handle.
            Clear();
        }
    }
}
