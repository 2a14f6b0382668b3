/*
 * Switches scenes through Addressables. GoTo stops all sounds and starts a coroutine that pauses
 * Executor and may spawn a loading-screen prefab that survives the scene change. It then waits
 * half a second, loads the lobby or game scene and resumes Executor. LoadScene keeps the latest
 * scene handle and reports its progress every frame through OnSceneLoadingEvent. Separate entry
 * points load the login and splash scenes, and every finished level load triggers
 * Resources.UnloadUnusedAssets.
 */
using System;
using System.Collections;
using Assets.Code.Auxiliary;
using Assets.Code.UI.Loading_Screen;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace Assets.Code.Managers
{
    [DisallowMultipleComponent]
    public class Scene_Traversal : MonoBehaviour
    {
        [SerializeField]
        #region Refs
        private AssetReference _progressBarReference;
        [SerializeField]
        private AssetReference _londonProgressBarReference;
        [SerializeField]
        private AssetReference _yorkProgressBarReference;
        [SerializeField]
        private AssetReference _splashScene;
        [SerializeField]
        private AssetReference _loginScene;
        [SerializeField]
        private AssetReference _lobbyScene;
        [SerializeField]
        private AssetReference _gameScene;

        #endregion
        /// <summary>
        /// Handle of the most recent Addressables scene load; each new load replaces it.
        /// </summary>
        private AsyncOperationHandle<SceneInstance> _lastScene;

        public delegate void OnLoading(AsyncOperation operation);

        public OnLoading OnLoadingEvent;


        public delegate void OnSceneLoading(float progress);

        /// <summary>
        /// While LoadScene waits, it receives PercentComplete, a value from 0 to 1, once per frame.
        /// </summary>
        public OnSceneLoading OnSceneLoadingEvent;

        [CanBeNull]
        public AsyncOperation LevelLoadOperation { get; private set; }
        private string lastScene;
        /// <summary>
        /// Room_Manager writes the joined room's name here, and RestartApp and
        /// ClearAndSwitchToLogin clear it.
        /// </summary>
        public string LastScene { get { return lastScene; } set { lastScene = value; } }
        public bool _sceneReady = false;
        private bool _showLoading;

        private void OnLevelWasLoaded(int levelId)
        {
            // Frees assets that nothing references once the previous scene is gone.
            Resources.UnloadUnusedAssets();
        }
        /// <summary>
        /// Of the optional flags, only showLoading and gameName affect what this method does.
        /// </summary>
        public void GoTo(string sceneName, bool clearAutomatically = true, bool allowSceneActivation = true,
            bool showLoading = true, string gameName = null)
        {
            _showLoading = showLoading;

            Object_Mapper.FindObjectOfType<Sound_Manager>().StopAllSounds();
            StartCoroutine(LoadSceneSequence(sceneName, gameName));
        }

        private IEnumerator LoadSceneSequence(string sceneName, string gameName)
        {
            // Pausing keeps per-frame Executor work from running during the transition. Executor
            // resumes as soon as the load coroutine has been started, not when loading completes.
            Executor.Pause();
            yield return new WaitForEndOfFrame();
            // A loading screen is spawned only when none exists yet and showLoading is set. A
            // gameName of "york" picks the york bar, any other non-null name picks the london one,
            // and null picks the default.
            if (Object_Mapper.FindObjectOfType<Loading_Screen_Progress_Bar>() == null && _showLoading)
            {
                if (gameName != null)
                {
                    if (gameName.Equals("york"))
                    {
                        LoadLoading(_yorkProgressBarReference);
                    }
                    else
                    {
                        LoadLoading(_londonProgressBarReference);
                    }
                }
                else
                {
                    LoadLoading(_progressBarReference);
                }
            }

            yield return new WaitForSeconds(.5f);

            // Only "l" and "Trivia_Intro" load a scene; any other name ends the sequence with
            // nothing loaded.
            if (sceneName.Equals("l"))
            {
                SwitchToLobby();
            }
            else if (sceneName.Equals("Trivia_Intro"))
            {
                SwitchToGame();
            }

            Executor.Resume();
        }

        private void LoadLoading(AssetReference reference)
        {
            var loading = reference.LoadAssetAsync<GameObject>();

            // Instantiation waits for the asset load to finish. The load handle is passed to the
            // screen, and DontDestroyOnLoad keeps the screen alive across the Single-mode scene
            // load that follows.
            loading.Completed += (handle) =>
            {
                GameObject loadingObject = Instantiate(handle.Result);

                loadingObject.GetComponent<Loading_Screen_Base>().SetupHandle(handle);

                DontDestroyOnLoad(loadingObject.gameObject);
            };
        }

        public void RestartApp()
        {
            LastScene = null;
            SwitchToLogin();
        }

        public void ActivateScene()
        {
            if (LevelLoadOperation != null)
            {
                LevelLoadOperation.allowSceneActivation = true;
            }
        }

        public void SwitchToLobby()
        {
            StartCoroutine(LoadScene(_lobbyScene));
        }

        public void SwitchToGame()
        {
            // An AssetReference that still holds a valid handle from an earlier load is released
            // first so that it can load again.
            if (_gameScene.IsValid())
            {
                _gameScene.ReleaseAsset();
            }

            StartCoroutine(LoadScene(_gameScene));
        }

        public void SwitchToSplash()
        {
            // Loads directly without a coroutine, so no progress events are raised; the scene
            // activates on load with priority 100.
            _lastScene = _splashScene.LoadSceneAsync(LoadSceneMode.Single, true, 100);
        }

        public void SwitchToLogin()
        {
            StartCoroutine(LoadScene(_loginScene));
        }

        public void ClearAndSwitchToLogin()
        {
            lastScene = null;
            _lastScene = _loginScene.LoadSceneAsync(LoadSceneMode.Single, true, 100);
        }

        /// <summary>
        /// Single mode replaces all open scenes. The loop polls the reference's IsDone and yields
        /// one frame between progress reports.
        /// </summary>
        public IEnumerator LoadScene(AssetReference reference)
        {
            _lastScene = reference.LoadSceneAsync(LoadSceneMode.Single, true, 100);

            while (!reference.IsDone)
            {
                OnSceneLoadingEvent?.Invoke(_lastScene.PercentComplete);

                yield return null;
            }
        }
    }
}
