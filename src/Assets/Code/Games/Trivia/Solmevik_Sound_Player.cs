/*
 * Plays short voice exclamations through Sound_Manager and derives from
 * Mono_Singleton<Solmevik_Sound_Player>. Each public exclamation method plays one clip at _volume
 * with the serialized pitch; Wee, Yay, Yeah and Wow pick one of several variants at random.
 * PlayAllSounds steps through the _newestclips array on a coroutine, playing one clip every three
 * seconds.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Managers;
using Assets.Code.Auxiliary;

namespace Assets.Code.Games.Trivia
{
    public class Solmevik_Sound_Player : Mono_Singleton<Solmevik_Sound_Player>
    {
        [SerializeField] private AudioClip _hey;
        [SerializeField] private AudioClip _hep;
        [SerializeField] private AudioClip _mm;
        [SerializeField] private AudioClip _wee1;
        [SerializeField] private AudioClip _wee2;
        [SerializeField] private AudioClip _wee3;
        [SerializeField] private AudioClip _wee4;
        [SerializeField] private AudioClip _woohoo;
        [SerializeField] private AudioClip _woahYay;
        [SerializeField] private AudioClip _whoop;
        [SerializeField] private AudioClip _yay1;
        [SerializeField] private AudioClip _yay2;
        [SerializeField] private AudioClip _yeah1;
        [SerializeField] private AudioClip _yeah2;
        [SerializeField] private AudioClip _yupi;
        [SerializeField] private AudioClip _wow1;
        [SerializeField] private AudioClip _wow2;

        [SerializeField] AudioClip[] _newClips, _newestclips;

        /// <summary>
        /// Fixed at 0.6 for the exclamation methods; PlayAllSounds passes 1 instead.
        /// </summary>
        private float _volume = 0.6f;

        /// <summary>
        /// Defaults to 1.6 and is passed with every clip this class plays, including the clips
        /// played by PlayAllSounds.
        /// </summary>
        [SerializeField] float pitch = 1.6f;

        /// <summary>
        /// Checked only in Awake, so changing it has no effect on an object that has already woken.
        /// </summary>
        [SerializeField] private bool _playAllOnAwake = false;

        private void Awake()
        {
            // When enabled, plays every clip in _newestclips at start-up, three seconds apart, at full volume.
            if (_playAllOnAwake)
                PlayAllSounds();
        }

        public void PlayAllSounds()
        {
            StartCoroutine(PlaySounds());
        }

        /// <summary>
        /// The three-second wait follows every clip, including the last, and an empty array ends at
        /// once.
        /// </summary>
        IEnumerator PlaySounds()
        {
            foreach (var clip in _newestclips)
            {
                Sound_Manager.Instance.PlaySound(clip, 1, 0, pitch, true);
                yield return new WaitForSeconds(3);
            }
        }


        public void Hey()
        {
            Sound_Manager.Instance.PlaySound(_hey, _volume, 0, pitch, true);
        }

        public void Hep()
        {
            Sound_Manager.Instance.PlaySound(_hep, _volume, 0, pitch, true);
        }

        public void Mm()
        {
            Sound_Manager.Instance.PlaySound(_mm, _volume, 0, pitch, true);
        }

        public void Wee()
        {
            // Random.Range with integers excludes its maximum, so this yields 1 to 4, and each
            // value has a branch; for example, a roll of 3 plays _wee3.
            var voice = Random.Range(1, 5);

            if (voice == 1)
            {
                Sound_Manager.Instance.PlaySound(_wee1, _volume, 0, pitch, true);
                return;
            }
            else if (voice == 2)
            {
                Sound_Manager.Instance.PlaySound(_wee2, _volume, 0, pitch, true);
                return;

            }
            else if (voice == 3)
            {
                Sound_Manager.Instance.PlaySound(_wee3, _volume, 0, pitch, true);
                return;

            }
            else if (voice == 4)
            {
                Sound_Manager.Instance.PlaySound(_wee4, _volume, 0, pitch, true);
                return;
            }
        }

        public void Woohoo()
        {
            Sound_Manager.Instance.PlaySound(_woohoo, _volume, 0, pitch, true);
        }

        public void WoahYeah()
        {
            Sound_Manager.Instance.PlaySound(_woahYay, _volume, 0, pitch, true);
        }

        public void Whoop()
        {
            Sound_Manager.Instance.PlaySound(_whoop, _volume, 0, pitch, true);
        }

        public void Yay()
        {
            // Integer Random.Range(1, 3) returns only 1 or 2, so the two variants are equally
            // likely.
            var voice = Random.Range(1, 3);

            if (voice == 1)
            {
                Sound_Manager.Instance.PlaySound(_yay1, _volume, 0, pitch, true);
                return;
            }
            else if (voice == 2)
            {
                Sound_Manager.Instance.PlaySound(_yay2, _volume, 0, pitch, true);
                return;

            }
        }

        public void Yeah()
        {
            // Uses the same 1-or-2 roll as Yay to choose between _yeah1 and _yeah2.
            var voice = Random.Range(1, 3);

            if (voice == 1)
            {
                Sound_Manager.Instance.PlaySound(_yeah1, _volume, 0, pitch, true);
                return;
            }
            else if (voice == 2)
            {
                Sound_Manager.Instance.PlaySound(_yeah2, _volume, 0, pitch, true);
                return;
            }
        }

        public void Yupi()
        {
            Sound_Manager.Instance.PlaySound(_yupi, _volume, 0, pitch, true);

        }

        public void Wow()
        {
            // Uses the same 1-or-2 roll to choose between _wow1 and _wow2.
            var voice = Random.Range(1, 3);

            if (voice == 1)
            {
                Sound_Manager.Instance.PlaySound(_wow1, _volume, 0, pitch, true);
                return;
            }
            else if (voice == 2)
            {
                Sound_Manager.Instance.PlaySound(_wow2, _volume, 0, pitch, true);
                return;
            }
        }
    }
}
