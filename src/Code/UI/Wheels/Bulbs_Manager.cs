/*
 * Drives a ring of Light_Bulb components through repeating light patterns by running one
 * sequencing coroutine at a time, kept in _currentAnimation. Each public Play method stops the
 * current sequence and starts a new one whose callback is that same Play method, so a pattern
 * repeats until another Play call or StopAnimations replaces it. Sequences light bulbs through
 * ActivateBulb, which runs as its own coroutine and switches its bulb off after a timeout, so
 * stopping a sequence leaves bulbs that are already lit to time out on their own. _waitNextBulb is
 * shared by the idle sweep and the spinning sweep, and UpdateSpinningSpeed rewrites it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;

namespace Code.UI.Wheels
{
    public class Bulbs_Manager : MonoBehaviour
    {
        [SerializeField] private List<Light_Bulb> _lights;
        public enum Bulb_State
        {
            Normal,
            Win
        }
        private WaitForSeconds _wait;
        private WaitForSeconds _waitNextBulb;

        /// <summary>
        /// Counts the idle sweeps played by PlayIdleSpinWaitingAnimation; on the call where it has
        /// reached 3, a strobe plays instead and the count returns to 0.
        /// </summary>
        int _spinningWaitingCounter;
        IEnumerator _currentAnimation;
        /// <summary>
        /// Seconds each bulb stays lit during the spinning sweep; UpdateSpinningSpeed also sets the
        /// gap between bulbs to 0.2 times this value.
        /// </summary>
        private float _spinningDelay = 1;

        public void PlayIdleNoSpinAnimation()
        {
            if (_currentAnimation != null)
            {
                StopCoroutine(_currentAnimation);
            }
            _currentAnimation = IdleAnimation(2f, PlayIdleNoSpinAnimation, Bulb_State.Normal);
            StartCoroutine(_currentAnimation);
        }
        public void PlayIdleSpinWaitingAnimation()
        {
            if (_currentAnimation != null) { StopCoroutine(_currentAnimation); }
            // Trace: calls with the counter at 0, 1 and 2 play sweeps and raise it to 3, so the
            // fourth call strobes, giving three sweeps then one strobe per cycle.
            if (_spinningWaitingCounter == 3)
            {
                _currentAnimation = StrobeAnimation(PlayIdleSpinWaitingAnimation, Bulb_State.Win);
                StartCoroutine(_currentAnimation);
                ResetCounter();
                return;
            }
            _currentAnimation = IdleAnimation(2f, PlayIdleSpinWaitingAnimation, Bulb_State.Win);
            StartCoroutine(_currentAnimation);
            _spinningWaitingCounter++;
        }
        public void ResetCounter()
        {
            _spinningWaitingCounter = 0;
        }
        /// <summary>
        /// One cycle: the first bulb lights for 0.7 s, then after 1 s all bulbs flash three times,
        /// each lit 1 s and spaced 1.3 s apart, then a 0.5 s pause before the callback, about 5.4 s
        /// in all.
        /// </summary>
        private IEnumerator StrobeAnimation(Action callback, Bulb_State state)
        {
            StartCoroutine(ActivateBulb(_lights[0], state, 0.7f));
            yield return new WaitForSeconds(1);
            for (int j = 0; j < 3; j++)
            {
                foreach (Light_Bulb light in _lights)
                {
                    StartCoroutine(ActivateBulb(light, state, 1f));
                }
                yield return new WaitForSeconds(1.3f);
            }
            yield return new WaitForSeconds(0.5f);
            callback?.Invoke();
        }

        private IEnumerator IdleAnimation(float speed, Action callback, Bulb_State state)
        {
            var delay = 1 * speed;
            // With speed 2, each bulb stays lit 2 s and the next one lights 0.4 s later; this also
            // overwrites the wait that SpinningAnimation uses.
            _waitNextBulb = new WaitForSeconds(0.2f * speed);
            foreach (Light_Bulb light in _lights)
            {
                StartCoroutine(ActivateBulb(light, state, delay));
                yield return _waitNextBulb;
            }
            callback?.Invoke();
            yield break;
        }
        public void PlaySpinningAnimation()
        {
            StopCoroutine(_currentAnimation);
            _currentAnimation = SpinningAnimation(PlaySpinningAnimation, Bulb_State.Win);
            StartCoroutine(_currentAnimation);
        }
        public void UpdateSpinningSpeed(float spinningSpeed)
        {
            _spinningDelay = spinningSpeed;
            _waitNextBulb = new WaitForSeconds(0.2f * _spinningDelay);
        }
        private IEnumerator SpinningAnimation(Action callback, Bulb_State state)
        {
            foreach (Light_Bulb light in _lights)
            {
                // _spinningDelay and _waitNextBulb are read again for every bulb, so a speed
                // change takes effect partway through a sweep.
                StartCoroutine(ActivateBulb(light, state, _spinningDelay));
                yield return _waitNextBulb;
            }
            callback?.Invoke();
            yield break;
        }
        public void PlayWinAnimation()
        {
            StopCoroutine(_currentAnimation);
            _currentAnimation = StrobeAnimation(PlayWinAnimation, Bulb_State.Win);
            StartCoroutine(_currentAnimation);
        }
        /// <summary>
        /// A bulb relit before an earlier timer ends is still switched off when that earlier timer
        /// expires.
        /// </summary>
        private IEnumerator ActivateBulb(Light_Bulb bulb, Bulb_State state, float onTime = 1f)
        {
            switch (state)
            {
                case Bulb_State.Normal:
                    bulb.ActivateNormal();
                    break;
                case Bulb_State.Win:
                    bulb.ActivateWin();
                    break;
            }
            yield return new WaitForSeconds(onTime);
            DeactivateBulb(bulb);
        }
        private void DeactivateBulb(Light_Bulb bulb)
        {
            bulb.Deactivate();
        }
        /// <summary>
        /// Only swaps every bulb to its off sprite; running sequences and bulb timers keep going.
        /// </summary>
        public void StopAllLights()
        {
            foreach (Light_Bulb bulb in _lights)
            {
                bulb.Deactivate();
            }
        }
        private void OnDisable()
        {
            // The sequence is stopped before the bulbs are switched off so that it cannot relight
            // them straight away.
            StopAnimations();
            StopAllLights();
        }
        public void StopAnimations()
        {
            // Covers the case where no pattern has been started yet.
            if (_currentAnimation == null) { return; }
            StopCoroutine(_currentAnimation);
        }
    }
}
