/*
 * Loading-screen view driven by Scene_Traversal's loading event, which passes a progress value to
 * SetProgress. Each frame, Update starts a one-second linear tween of a car image along the panel
 * and of a fill bar once the value has moved enough since the last tween. On enable it shows one
 * random message from the list for the current language. After a level loads, it waits three
 * seconds and then clears the screen.
 */
using System;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI.Loading_Screen;
using DG.Tweening;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class Game_Loading_Progress : Loading_Screen_Base
    {
        [SerializeField] private Image _loadingBar;
        [SerializeField] private Image _car;
        [SerializeField] private RectTransform _loadingPanel;
        [SerializeField] private RTLTextMeshPro _loadingText;

        /// <summary>
        /// Latest progress received from the event.
        /// </summary>
        private float _progress;
        private Transform _carTranform;
        /// <summary>
        /// Progress value of the last started tween; Update compares it with _progress.
        /// </summary>
        private float _prog;

        private string[] _loadingMessages = {
            "מחממים מנועים...",
            "מנקים את המונית לכבודכם...",
            "כבר יוצאים לדרך...",
            "מתדלקים את המונית...",
            "מנפחים אוויר בצמיגים..."
        };
        
        private string[] _loadingEnglishMessages = {
            "Warming up the engine...",
            "Cleaning the taxi...",
            "Fasting seat belts...",
            "Fueling the tank..."
        };


        private void OnEnable()
        {
            Object_Mapper.FindObjectOfType<Scene_Traversal>().OnSceneLoadingEvent += SetProgress;
            _carTranform = _car.transform;
            // Random.Range with int arguments excludes the upper bound, so the index stays inside
            // whichever array is chosen; the two arrays differ in length.
            _loadingText.text = Util.IsGameHebrewLanguage() ? _loadingMessages[UnityEngine.Random.Range(0, _loadingMessages.Length)] :
                _loadingEnglishMessages[UnityEngine.Random.Range(0, _loadingEnglishMessages.Length)];
        }

        private void OnDisable()
        {
            Object_Mapper.FindObjectOfType<Scene_Traversal>().OnSceneLoadingEvent -= SetProgress;
        }

        /// <summary>
        /// Unity calls this message after a scene finishes loading.
        /// </summary>
        private void OnLevelWasLoaded(int levelId)
        {
            StartCoroutine(DelayDestroy());
        }

        private  System.Collections.IEnumerator DelayDestroy() {
            yield return new WaitForSeconds(3f);
            Clear();
        }

        public void SetProgress(float progress)
        {
            _progress = progress;
        }

        private void Update()
        {
            // The threshold is half a percent. Going from 0.400 to 0.404 starts no tween; going to
            // 0.410 does.
            if (Math.Abs(_progress * 100 - _prog * 100) > 0.5f)
            {
                _prog = _progress;
                // Target x is -(panel width × progress) + 79.5. With an 800-wide panel and
                // progress 0.5 that is -320.5, so the car moves left as loading advances.
                _carTranform.DOLocalMoveX(-(_loadingPanel.rect.width * _progress) + 79.5f, 1f).SetEase(Ease.Linear); 
                _loadingBar.DOFillAmount(_progress, 1f).SetEase(Ease.Linear);
            }
        }
    }
}
