/*
 * Drives a Spine presenter character. Public calls play an animation on track 0 and queue a
 * follow-up. Voice calls also play an audio clip and schedule a return to idle shortly before the
 * clip ends. A speaker object is shown while a non-idle animation plays. It is hidden when idle
 * starts, either from PlayAnimation or from the animation-start listener hooked in Start.
 */
using System;
using System.Collections;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Spine.Unity;
using UnityEngine;

namespace Code.Games.Trivia
{
    public class Presentor : MonoBehaviour
    {
        [SerializeField] private SkeletonGraphic _skeleton;
        [SerializeField] private GameObject _speaker;
        private WaitForSeconds _wait = new WaitForSeconds(.3f);


        private const string IDLE = "idle";
        private const string NICE = "nice";
        private const string PERFECT = "perfect";
        private const string TALK_1 = "talk_long_1";
        private const string TALK_2 = "talk_long_2";
        private const string TALK_SIDE = "talk_long_side";
        private const string TALK_TO_IDLE = "talking_to_idle";
        private const string VERY_NICE = "very_nice";

        public SkeletonGraphic Skeleton => _skeleton;

        private void Start()
        {
            // Hides the speaker whenever an idle animation starts, including idle queued by
            // PlayAnimation or set by BackToIdle, which do not pass through PlayAnimation's
            // speaker check at that moment.
            _skeleton.AnimationState.Start += trackEntry =>
            {
                switch (trackEntry.Animation.Name)
                {
                    case IDLE:
                        if(_speaker != null)
                            _speaker.SetActive(false);
                        break;
                }
            };
        }

        public void PlayVoice(AudioClip clip, string animation = "talk",bool unloadData = true)
        {
            if(clip == null)
                return;
            // Only "talk" and "perfect" select an animation; any other value plays the clip
            // without changing the current animation.
            if (animation.Equals("talk"))
                Talk();
            else if (animation.Equals("perfect"))
                Perfect();
            Sound_Manager.Instance.PlaySound(clip, 1f, 0f, 1f, unloadData);
            // Idle is set 0.15 s before the clip ends; for example, a 2 s clip returns to idle at
            // 1.85 s.
            StartCoroutine(BackToIdle(clip.length-.15f));
        }
        
        public void PlayVoiceTwo(AudioClip clip)
        {
            if(clip == null)
                return;
            // With no follow-up given, idle is queued to loop after the side talk, and BackToIdle
            // later replaces whatever is playing.
            PlayAnimation(TALK_SIDE, null, false);
            Sound_Manager.Instance.PlaySound(clip, 1f, 0f, 1f, true);
            StartCoroutine(BackToIdle(clip.length-.15f));
        }

        private IEnumerator BackToIdle(float clipLength)
        {
            yield return new WaitForSeconds(clipLength);
            _skeleton.AnimationState.SetAnimation(0, IDLE, false);
        }

        private IEnumerator TalkToIdle(float time)
        {
            yield return new WaitForSeconds(time);
            _skeleton.AnimationState.ClearTracks();
            _skeleton.AnimationState.SetAnimation(0, TALK_TO_IDLE, false);
        }

        public void VeryGood()
        {
            PlayAnimation(VERY_NICE, TALK_1);
        }

        public void Nice()
        {
            PlayAnimation(NICE, TALK_1);
        }

        public void Talk()
        {
            PlayAnimation(TALK_1);
        }

        public void PlayAnimation(string animationName, string nextAnimation = null, bool stopAnimations = false)
        {
            if(_speaker != null)
                _speaker.SetActive(!animationName.Equals(IDLE));
            // Clearing all tracks drops any follow-up queued by an earlier call, so the newest
            // call decides what plays next.
            _skeleton.AnimationState.ClearTracks();
            _skeleton.AnimationState.SetAnimation(0, animationName, false);
            if(!stopAnimations)
                _skeleton.AnimationState.AddAnimation(0, nextAnimation ?? IDLE, nextAnimation == null, _skeleton.AnimationState.GetCurrent(0).Animation.Duration);
        }

        public void Perfect()
        {
            PlayAnimation(PERFECT);
        }

        public void Idle()
        {
            if(_speaker != null)
                _speaker.SetActive(false);
            
            PlayAnimation(IDLE);
        }
    }
}
