/*
 * Turns on a set of Spine glow graphics one at a time, 0.2 s apart, optionally after a random 0–2
 * s delay. When _limitNormalUser is set and the player's cab status isn't Normal, the glows listed
 * in _hideGlows stay off and the others take _normalColor; otherwise every glow takes _tintColor.
 * OnEnable reapplies this if the status changed since the last check. It skips the first enable,
 * which runs before Start.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.Player;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.UI
{
    public class Glows_Manager : MonoBehaviour
    {
        [SerializeField] private SkeletonGraphic[] _glows;
        [SerializeField] private Color _tintColor;
        [SerializeField] private bool _randomizeSeveralGlows;
        [SerializeField] private bool _limitNormalUser;
        [SerializeField] private List<int> _hideGlows;
        [SerializeField] private Color _normalColor;

        private bool _lastUser;
        private bool _started;

        /// <summary>
        /// One cached wait object is reused for every step.
        /// </summary>
        private WaitForSeconds _wait = new WaitForSeconds(0.2f);

        public void Start()
        {
            _lastUser = _limitNormalUser && Globals.Player._myself._cabStatus != Me.CabType.Normal;
            StartCoroutine(ShowGlows());
        }

        private void OnEnable()
        {
            if (!_limitNormalUser) return;
            if (!_started) {
                _started = true;
                return;
            }
            
            var user = _limitNormalUser && Globals.Player._myself._cabStatus != Me.CabType.Normal;
            if (user != _lastUser) {
                _lastUser = user;
                foreach (var i in _hideGlows) {
                    // Entries in _hideGlows are indices into _glows, so each must be within its
                    // length.
                    _glows[i].enabled = !_lastUser;
                }
                foreach (var glow in _glows) {
                    glow.color = _lastUser ? _normalColor: _tintColor;
                }
            }
            
        }

        private IEnumerator ShowGlows() {

            if(_randomizeSeveralGlows)
                yield return new WaitForSeconds(Random.Range(0f, 2f));
            for (int i = 0; i < _glows.Length; i++)
            {
                if (!_lastUser || !_hideGlows.Contains(i)) {
                    _glows[i].enabled = true;
                    _glows[i].color = _lastUser ? _normalColor: _tintColor;
                    yield return _wait;
                }
            }
        }
    }
}
