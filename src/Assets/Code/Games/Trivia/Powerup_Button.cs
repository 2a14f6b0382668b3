/*
 * Switches a power-up button between its granted and used looks. UpgradeGranted plays the blast
 * animation, applies the enabled sprite and colours, and sets Usable. UpgradeUsed applies the
 * disabled look and clears Usable. Usable is only a flag: the Button's enabled state is set
 * separately, in EnableUpgrade and DisableUpgrade.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Games.trivia
{
    [RequireComponent(typeof(Button))]
    public class Powerup_Button : MonoBehaviour
    {
        [SerializeField] private Color _enableColor;
        [SerializeField] private Image _blast;
        [SerializeField] private Image _powerup;
        [SerializeField] private Image _buttonImage;
        [SerializeField] private Sprite _enabledButton;
        [SerializeField] private Sprite _disableButton;

        private bool _usable;

        public bool Usable { get => _usable; set => _usable = value; }

        /// <summary>
        /// Both sequences start at once. The blast image grows to 1.7 scale in 0.3s, then fades out
        /// over 0.8s. Meanwhile the button pops to 1.2 and back to 1, taking 0.5s in total.
        /// </summary>
        public void BlastAnimation()
        {
            _blast.gameObject.SetActive(true);
            DOTween.Sequence()
                .Append(_blast.transform.DOScale(1.7f, .3f).SetEase(Ease.OutQuad))
                .Append(_blast.DOFade(0, .8f));
            DOTween.Sequence()
                .Append(transform.DOScale(1.2f, .25f))
                .SetEase(Ease.OutBack)
                .Append(transform.DOScale(1, .25f));
        }

        public void EnableUpgrade()
        {
            // Both interactable and enabled are set because DisableUpgrade turns off only enabled.
            GetComponent<Button>().interactable = true;
            GetComponent<Button>().enabled = true;
            GetComponent<Image>().sprite = _enabledButton;
            _powerup.color = _enableColor;
            _buttonImage.color = new Color(0, 0, 0, 1);
            
        }

        public void DisableUpgrade()
        {
            GetComponent<Button>().enabled = false;
            // The icon drops to a near-invisible white, and the button overlay dims from opaque
            // black to 40% black.
            _powerup.color = new Color(1, 1, 1, 0.058f);
            _buttonImage.color = new Color(0, 0, 0, 0.4f);
            GetComponent<Image>().sprite = _disableButton;
        }

        public void UpgradeGranted()
        {
            BlastAnimation();
            EnableUpgrade();
            Usable = true;
        }

        public void UpgradeUsed()
        {
            DisableUpgrade();
            Usable = false;
        }
    }
}
