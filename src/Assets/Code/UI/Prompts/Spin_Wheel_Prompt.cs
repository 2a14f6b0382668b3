/*
 * Wheel-spin progress popup, set up in one of two modes. SetupCollectStars shows current progress
 * out of 1000, points the button at a Buy_Wheel_Spin_Prompt and turns on the toolbar shadow.
 * SetupSpinReached shows a full bar, ready lights and a win sound, and points the button at the
 * wheel in Lobby_Room_Manager. Hide closes the popup and removes the toolbar shadow, unless
 * BuySpin has handed the toolbar on to the buy prompt.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI.Highscores;
using Code.UI.Wheels;
using Code.solnonia.Code.Login;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.Code.UI.Prompts
{
    public class Spin_Wheel_Prompt : Base_Popup
    {
        [SerializeField]
        private int _points;
        [SerializeField]
        private int _target = 1000;
        [SerializeField]
        private TMPro.TextMeshProUGUI _pointsDisplay;
        [SerializeField]
        private TMPro.TextMeshProUGUI _buttonText;
        [SerializeField]
        private Image _progressFill;
        [SerializeField]
        private GameObject _littleWheel;
        [SerializeField]
        private Bulbs_Manager _bulbsManager;
        [SerializeField]
        private Spin_Button_Manager _spinButtonManager;
        [SerializeField]
        private Button _button;
        [SerializeField]
        private AudioClip _winSound;
        [SerializeField]
        private Image _bg;

        private Wheel_Toolbar _toolbar;
        private Sequence _sequence;
        /// <summary>
        /// Cleared by BuySpin so that Hide leaves the toolbar shadow on while the buy prompt holds
        /// the same toolbar.
        /// </summary>
        private bool _closeShadow = true;

        public void SetupCollectStars(Wheel_Toolbar toolbar)
        {
            _button.onClick.AddListener(BuySpin);
            // Only the background's alpha becomes 0; its colour channels are kept.
            _bg.color = new Color(_bg.color.r, _bg.color.g, _bg.color.b, 0);
            _toolbar = toolbar;
            _toolbar.ShowShadow();
            PlayLoop();
            Show();
        }

        public void SetupSpinReached(Wheel_Toolbar toolbar)
        {
            _button.onClick.AddListener(OpenWheelScreen);
            _message.text = Util.IsGameHebrewLanguage() ? "הרווחת סיבוב בגלגל" : "You've earned a wheel spin!";
            _progressFill.fillAmount = 1;
            ReadyLights();
            _pointsDisplay.text = $"<color=green>1000</color> / 1000";
            _buttonText.text = Util.IsGameHebrewLanguage() ? "יש!" : "!looC";
            _littleWheel.SetActive(false);
            Show();
            // Other sound effects are stopped first, so the win sound plays over nothing else.
            Sound_Manager.Instance.StopAllSoundsEffects();
            Sound_Manager.Instance.PlaySound(_winSound);
        }

        private void OpenWheelScreen()
        {
            Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().ShowWheel();
            Hide();
        }

        public void BuySpin()
        {
            // The flag must be cleared before Hide, because Hide reads it.
            _closeShadow = false;
            Hide();
            UI_Manager.Instance.GetPrompt<Buy_Wheel_Spin_Prompt>(n => n.SetupBuy(_toolbar));
        }

        private void PlayLoop()
        {
            IdleLights();
            _pointsDisplay.text = $"<color=green>{Globals.Player.Myself._wheelSpinProgress}</color> / 1000";
            // Dividing by 1000f keeps the fraction, so a progress of 250 fills a quarter of the
            // bar and reads "250 / 1000".
            _progressFill.fillAmount = Globals.Player.Myself._wheelSpinProgress / 1000f;
        }

        public void IdleLights()
        {
            _spinButtonManager.SpinStopped();
            _bulbsManager.StopAllLights();
            _bulbsManager.PlayIdleNoSpinAnimation();
        }

        public void ReadyLights()
        {
            _spinButtonManager.ActivateSpin();
            _bulbsManager.StopAllLights();
            _bulbsManager.PlayIdleSpinWaitingAnimation();
        }

        public override void Hide()
        {
            _sequence.Kill();
            base.Hide();

            if (_closeShadow)
            {
                // _toolbar is assigned only in SetupCollectStars, and Unity's object check also
                // skips a destroyed toolbar. So Hide touches a toolbar only after
                // SetupCollectStars has supplied one.
                if (_toolbar)
                {
                    _toolbar.HideShadow();
                }
            }
        }
    }
}
