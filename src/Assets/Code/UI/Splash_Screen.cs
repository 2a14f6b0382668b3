/*
 * Fills the splash loading bar from Scene_Traversal's loading progress. The event handler only
 * stores the value, and Update copies it to the image fill. Values up to 0.01 are skipped, so the
 * bar keeps its initial fill until loading has begun.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class Splash_Screen : MonoBehaviour
    {
        private float _progress;

        [SerializeField]
        private Image _loadingBar;

        void OnEnable()
        {
            Object_Mapper.FindObjectOfType<Scene_Traversal>().OnSceneLoadingEvent += SetProgress;
        }

        void OnDisable()
        {
            Object_Mapper.FindObjectOfType<Scene_Traversal>().OnSceneLoadingEvent -= SetProgress;
        }

        public void SetProgress(float progress)
        {
            this._progress = progress;
        }

        void Update()
        {
            if(_progress > 0.01f)
            {
                _loadingBar.fillAmount = _progress;
            }
        }
    }
}
