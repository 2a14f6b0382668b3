/*
 * Animates the lobby profile menu: the options button bounces and swaps between an options sprite
 * and a back sprite while the other buttons pop in or out one after another. OpenOptions and
 * CloseOptions each build a DOTween sequence of per-button scale tweens. Each of those tweens
 * chains a follow-up on completion, so a button overshoots to 1.2 and then settles at 1.0 or
 * collapses to 0. The invites button takes part only when MuteInvitationsButtonVisibility has
 * stored a non-guest flag, and the disconnect button only when the current player is not a guest.
 * SetInitialButtonsState sets the starting look without animating the hidden buttons.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Code.Auxiliary;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Managers.Lobby_Managers
{
    public class Profile_Buttons_Manager : MonoBehaviour
    {
        [SerializeField] private Transform _mute;
        [SerializeField] private Transform _invites;
        [SerializeField] private Transform _options;
        [SerializeField] private Transform _instructions;
        [SerializeField] private Transform _connect;
        [SerializeField] private Transform _disconnect;
        [SerializeField] private Sprite _backButton;
        [SerializeField] private Sprite _optionsButton;
        [SerializeField] private Image _optionsImage;
        [SerializeField] private AudioClip _scaleUpSound;
        [SerializeField] private AudioClip _scaleDownSound;

        /// <summary>
        /// Length in seconds of every single scale step; half of it is the gap appended between
        /// buttons in the sequences.
        /// </summary>
        private float _animationTime = 0.1f;
        private float _intervalTime;

        /// <summary>
        /// Defaults to false, so the invites button stays out of the animations until
        /// MuteInvitationsButtonVisibility is called with a non-guest flag.
        /// </summary>
        private bool _muteInvitationVisibility;

        /// <summary>
        /// Zeroes the scale of the five menu buttons at once; the options button keeps its scale.
        /// When open is true, the opening animation then runs so the buttons pop back in.
        /// </summary>
        public void SetInitialButtonsState(bool open)
        {
            _mute.localScale = new Vector2(0, 0);
            _invites.localScale = new Vector2(0, 0);
            _instructions.localScale = new Vector2(0, 0);
            _connect.localScale = new Vector2(0, 0);
            _disconnect.localScale = new Vector2(0, 0);
            if (open)
                OpenOptions();
            // The back sprite is shown at its native size, while the options sprite is forced to
            // 55 by 40; ChangeOptionsSprite applies the same sizing rule.
            _optionsImage.sprite = open ? _backButton : _optionsButton;
            if (open)
                _optionsImage.SetNativeSize();
            else
                _optionsImage.rectTransform.sizeDelta = new Vector2(55, 40);
        }

        public void OpenOptions()
        {
            // Join places a tween at the start of the interval just appended, and every scale
            // tween lasts a full _animationTime. So the next interval only begins once that tween
            // ends. With 0.1 s: options shrinks 0–0.1, instructions grows from 0.1, mute from 0.2,
            // and so on.
            Sequence sequence = DOTween.Sequence();

            sequence
                .Append(CreateScaleDownTween(_options).OnComplete(() => ChangeOptionsSprite(false)))
                .AppendInterval(_animationTime / 2)
                .Join(CreateScaleUpTween(_instructions, false).OnStart(PlayScaleUpSound))
                .AppendInterval(_animationTime / 2)
                .Join(CreateScaleUpTween(_mute, false).OnStart(PlayScaleUpSound))
                .AppendInterval(_animationTime / 2);


            // Both optional buttons are inserted between mute and connect. When either is skipped,
            // connect simply starts one step earlier.
            if (_muteInvitationVisibility)
                sequence.Join(CreateScaleUpTween(_invites, false).OnStart(PlayScaleUpSound)).AppendInterval(_animationTime / 2);
            if (!Globals.Player.Myself._guest)
                sequence.Join(CreateScaleUpTween(_disconnect, false).OnStart(PlayScaleUpSound)).AppendInterval(_animationTime / 2);

            // Connect is joined last with no trailing interval. The Linear ease applies to the
            // sequence as a whole, not to the individual button tweens.
            sequence.Join(CreateScaleUpTween(_connect, false).OnStart(PlayScaleUpSound)).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Runs the opening order in reverse: connect first, instructions last. Each button grows
        /// to 1.2 and then collapses to 0 because close is true, and the options button ends on the
        /// options sprite.
        /// </summary>
        public void CloseOptions()
        {
            Sequence sequence = DOTween.Sequence();

            sequence
            .Append(CreateScaleDownTween(_options).OnComplete(() => ChangeOptionsSprite(true)))
            .AppendInterval(_animationTime / 2)
            .Join(CreateScaleUpTween(_connect, true).OnStart(PlayScaleDownSound))
            .AppendInterval(_animationTime / 2);


            if (!Globals.Player.Myself._guest)
                sequence.Join(CreateScaleUpTween(_disconnect, true).OnStart(PlayScaleDownSound)).AppendInterval(_animationTime / 2);
            if (_muteInvitationVisibility)
                sequence.Join(CreateScaleUpTween(_invites, true).OnStart(PlayScaleDownSound)).AppendInterval(_animationTime / 2);

            sequence
            .Join(CreateScaleUpTween(_mute, true).OnStart(PlayScaleDownSound))
            .AppendInterval(_animationTime / 2)
            .Join(CreateScaleUpTween(_instructions, true).OnStart(PlayScaleDownSound))
            .SetEase(Ease.Linear);
        }

        private void PlayScaleUpSound()
        {
            Sound_Manager.Instance.PlaySound(_scaleUpSound);
        }

        private void PlayScaleDownSound()
        {
            Sound_Manager.Instance.PlaySound(_scaleDownSound);
        }

        /// <summary>
        /// Shrinks to 0.7. On completion it starts a standalone scale-up to 1.2 and back to 1.0,
        /// which sits outside any sequence.
        /// </summary>
        private Tween CreateScaleDownTween(Transform transform)
        {
            return transform.DOScale(0.7f, _animationTime).OnComplete(() => CreateScaleUpTween(transform, false));
        }

        /// <summary>
        /// Plays the scale-up clip as soon as the tween is created, so building a sequence plays it
        /// once per button, separately from the OnStart sounds that callers attach.
        /// </summary>
        private Tween CreateScaleUpTween(Transform transform, bool close)
        {
            Sound_Manager.Instance.PlaySound(_scaleUpSound);
            return transform.DOScale(1.2f, _animationTime).OnComplete(() => ChooseTweenAnimation(transform, close));
        }

        private Tween CreateNormalTween(Transform transform)
        {
            return transform.DOScale(1.0f, _animationTime);
        }

        private Tween CreateCloseTween(Transform transform)
        {
            return transform.DOScale(0.0f, _animationTime);
        }

        /// <summary>
        /// Picks the resting scale after the 1.2 overshoot: 0 for closing, 1 otherwise.
        /// </summary>
        private Tween ChooseTweenAnimation(Transform transform, bool close)
        {
            if (close)
                return CreateCloseTween(transform);
            else
                return CreateNormalTween(transform);
        }

        /// <summary>
        /// options true shows the options sprite at a fixed 55×40; false shows the back sprite at
        /// native size. The options button then bounces again via CreateScaleUpTween.
        /// </summary>
        private void ChangeOptionsSprite(bool options)
        {
            _optionsImage.sprite = options ? _optionsButton : _backButton;
            if (options)
                _optionsImage.rectTransform.sizeDelta = new Vector2(55, 40);
            else
                _optionsImage.SetNativeSize();
            CreateScaleUpTween(_options, false);
        }

        /// <summary>
        /// Stores the inverse of myselfGuest: a non-guest gets the invites button in both
        /// animations.
        /// </summary>
        public void MuteInvitationsButtonVisibility(bool myselfGuest)
        {
            _muteInvitationVisibility = !myselfGuest ? true : false;
        }
    }
}
