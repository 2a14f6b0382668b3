/*
 * One segment of the fuel gauge. FuelDown drains the image fill to 0 over one second and then
 * reports AnimationEnded(false) to Fuel_Manager. FuelUp refills the segment to full while tweening
 * to the colour for the fuel fraction, then reports AnimationEnded(true). _down stops a segment
 * from being drained twice, and FuelUp clears it.
 */
using Assets.Code.Auxiliary;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Games.Trivia
{
    public class Fuel_Box : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] private Image _fuelUnit;
        private bool _down;

        public bool Down => _down;

        public void FuelDown()
        {
            // If the segment is already down, no tween starts and no callback fires, so
            // Fuel_Manager's count stays the same.
            if (_down) return;
            _fuelUnit.color = Color.white;

            var s = DOTween.Sequence();
            s.Append(_fuelUnit.DOColor(Color.white, 1)).Join(_fuelUnit.DOFillAmount(0, 1))
                .OnComplete(() => { OnAnimationEnded(false); });
            _down = true;
        }

        /// <summary>
        /// This only whitens the segment. It leaves _down false and the fill unchanged.
        /// </summary>
        public void FuelDownIdle()
        {
            if (_down) return;
            _fuelUnit.color = Color.white;
        }

        public void FuelUp(float averageFuel)
        {
            _down = false;

            var color = GetProperColor(averageFuel);

            _fuelUnit.color = Color.white;

            var s = DOTween.Sequence();
            s.Append(_fuelUnit.DOColor(color, 1)).Join(_fuelUnit.DOFillAmount(1, 1)).OnComplete(() =>
            {
                OnAnimationEnded(true);
            });
        }

        public void OnAnimationEnded(bool up)
        {
            Object_Mapper.FindObjectOfType<Fuel_Manager>().AnimationEnded(up);
        }

        public void Show()
        {
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void SetColor(float averageFuel)
        {
            _fuelUnit.color = GetProperColor(averageFuel);
        }

        /// <summary>
        /// The fraction falls into one of four bands, each with its own hex colour: above 0.75 up
        /// to 1, above 0.5, above 0.25, and 0.25 or below, which includes negative values. For
        /// example, 0.6 takes the second band's colour. Values above 1 keep white.
        /// </summary>
        public Color GetProperColor(float averageFuel)
        {
            var color = Color.white;

            if (averageFuel <= 1f && averageFuel > .75f)
                color = Util.Colors.HexToColor("00CE0F", 255);

            else if (averageFuel <= .75f && averageFuel > .5f)
                color = Util.Colors.HexToColor("F7FF00");

            else if (averageFuel <= .5f && averageFuel > .25f)
                color = Util.Colors.HexToColor("FF9900");

            else if (averageFuel <= .25f)
                color = Util.Colors.HexToColor("E00423");

            return color;
        }
    }
}
