/*
 * Shows the trivia intro with the presenter for the current game: Benny for the London game type,
 * Patty for any other. StartIntro picks the presenter and its voice-clip path, reveals the
 * presenter's container and this object, fades the skeleton in and plays the clip once its
 * asynchronous load completes. EndIntro fades the presenter out and fires the hide trigger, and
 * Hide destroys the object.
 */
using System;
using Spine.Unity;
using Assets.Code.Auxiliary;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Games.trivia;
using Code.Games.Trivia;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using DG.Tweening;

namespace Assets.Code.Games.Trivia
{
    public class Intro_Transition_Manager : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private Patty _calculatingPatty;
        [SerializeField] private Benny _calculatingBenny;
        Presentor _presentor;

        public void StartIntro()
        {
            string path;
            if (Object_Mapper.FindObjectOfType<Trivia_Board>().GameMode.GetGameType() == Games._Common.Game_Type.London)
            {
                _presentor = _calculatingBenny;
                path = "Assets/Sounds/Trivia/Presentors/benny/calculating_route.wav";
            }
            else
            {
                _presentor = _calculatingPatty;
                path = "Assets/Sounds/Trivia/Presentors/patty/calculating_route.wav";
            }

            // Activates the object two levels above the presenter, which holds it in the
            // hierarchy.
            _presentor.transform.parent.parent.gameObject.SetActive(true);

            gameObject.SetActive(true);
            _animator.SetTrigger("show");
            _presentor.Skeleton.DOFade(1, .3f);

            PlayCalculatingSound(path);

        }

        private void PlayCalculatingSound(string path)
        {
            // The clip plays only when the load finishes, so the voice can start after the fade
            // has begun.
            Addressables.LoadAssetAsync<AudioClip>(path).Completed += (handle) =>
            {
                _presentor.PlayVoice(handle.Result, "talk", true);
            };
        }

        public void EndIntro()
        {
            // Any exception is swallowed: if StartIntro never set _presentor, the null access
            // throws before the hide trigger, and nothing happens.
            try
            {
                _presentor.Skeleton.DOFade(0, .3f);
                _animator.SetTrigger("hide");
            }
            catch (Exception)
            {

            }
        }

        public void Hide()
        {
            Destroy(gameObject);
        }
    }

}
