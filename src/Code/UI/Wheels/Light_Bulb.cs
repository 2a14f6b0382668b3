/*
 * Switches a single bulb image between off, normal and win sprites and pulses a glow image on each
 * activation. Every sprite swap calls SetNativeSize so the image takes the new sprite's own
 * dimensions.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;

namespace Code.UI.Wheels
{
    public class Light_Bulb : MonoBehaviour
    {
        [SerializeField] private Image _lightBulb;

        [SerializeField] private Sprite _offSprite;
        [SerializeField] private Sprite _onNormalSprite;
        [SerializeField] private Sprite _onWinSprite;

        [SerializeField] private Image _lightBulbGlow;
        public void Deactivate()
        {
            _lightBulb.sprite = _offSprite;
            _lightBulb.SetNativeSize();
        }
        public void ActivateNormal()
        {
            _lightBulbGlow.DOFade(1, 0);
            // The glow is retinted and then faded out over 0.4 s, giving a brief flash each time
            // the bulb lights.
            _lightBulbGlow.color = Colors.HexToColor("00ECFF", 255);
            _lightBulbGlow.DOFade(0, 0.4f);
            _lightBulb.sprite = _onNormalSprite;
            _lightBulb.SetNativeSize();
        }
        public void ActivateWin()
        {
            _lightBulbGlow.color = Colors.HexToColor("FFFE84", 255);
            _lightBulbGlow.DOFade(0, 0.4f);
            _lightBulb.sprite = _onWinSprite;
            _lightBulb.SetNativeSize();
        }
    }
}
