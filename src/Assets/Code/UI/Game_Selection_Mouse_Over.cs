/*
 * On hover it plays the whoosh through Sound_Manager and restarts the Spine skeleton. Track 0 is
 * cleared first, the mouse-over animation plays once, and the looping idle animation is queued
 * after it with a 1.2 s delay.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.UI
{
    public class Game_Selection_Mouse_Over : MonoBehaviour, IPointerEnterHandler
    {
        [SerializeField] private SkeletonGraphic _skeleton;
        [SerializeField] private AudioClip _woosh;

        public void OnPointerEnter(PointerEventData eventData)
        {
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_woosh, 1f, 0f, 1f, true);
            _skeleton.AnimationState.ClearTracks();
            _skeleton.AnimationState.SetAnimation(0,"idle_choose_mouse_over", false);
            _skeleton.AnimationState.AddAnimation(0,"idle_choose", true, 1.2f);
        }
    }
}
