/*
 * Keeps the fuel gauge in step with a fuel value that arrives as a boxed float through
 * UpdateBoardFuelMeter. The first value becomes the maximum and shows that many Fuel_Box segments.
 * Later values recolour the segments below the new fuel, refill one drained segment when fuel
 * rose, and push segments at or above the new fuel onto a stack. After a short delay these drain
 * one at a time. Each finished Fuel_Box tween calls AnimationEnded, which updates the "n/max"
 * label and pops the next segment, so the drains run in sequence.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Games.Trivia
{
    public class Fuel_Manager : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _fuelText;
        [SerializeField] private Fuel_Box[] _fuelLines;
        [SerializeField] private Image _fuelTank;
        [SerializeField] private AudioClip _fuelDown;
        [SerializeField] private AudioClip _fuelUp;
        [SerializeField] private Points_Manager _pointsManager;
        
        /// <summary>
        /// Segments are pushed in ascending index order, so the highest pending segment drains
        /// first and the gauge empties from the top down.
        /// </summary>
        private Stack<Fuel_Box> _fuelUnitsQueue = new Stack<Fuel_Box>();

        private int maxFuel;
        private int playersAmount;
        private int currentFuel;
        private int _lastFuel;
        /// <summary>
        /// The number shown in the label. It changes only when a segment animation finishes, so the
        /// label trails the real fuel.
        /// </summary>
        private int _animatedFuel;

        private bool _maxedFuel = true;
        private bool _firstFuelTime = true;
        public bool MaxedFuel => _maxedFuel;

        public void UpdateFuelLines(int fuel)
        {
            var averageFuel = (float) fuel / maxFuel;
            var foundFuelDown = false;

            var foundFuelUp = false;
            var fuelUpIndex = 0;
            // Copying a Stack into a list gives top-first order, and Reverse restores push order,
            // so re-pushing keeps the same pop order. Only segments at or above the new fuel stay
            // queued, so a refill cancels pending drains below it.
            var stillQueued = new List<Fuel_Box>(_fuelUnitsQueue);
            stillQueued.Reverse();
            _fuelUnitsQueue.Clear();
            foreach (var line in stillQueued)
                if (System.Array.IndexOf(_fuelLines, line) >= fuel)
                    _fuelUnitsQueue.Push(line);
            // Example: with maxFuel 5 and fuel dropping from 5 to 3, segments 3 and 4 are whitened
            // and pushed, and segments 0 to 2 take the colour for 0.6.
            for (int i = 0; i < maxFuel; i++)
            {
                if (fuel <= i)
                {
                    foundFuelDown = true;
                    if (_fuelLines[i].Down == false && !_fuelUnitsQueue.Contains(_fuelLines[i]))
                    {
                        _fuelLines[i].FuelDownIdle();
                        _fuelUnitsQueue.Push(_fuelLines[i]);
                    }
                }
                else if (fuel > _lastFuel)
                {
                    // Only the last down segment below the new fuel is remembered, so each call
                    // refills at most one segment.
                    if (_fuelLines[i].Down)
                    {
                        foundFuelUp = true;
                        fuelUpIndex = i;
                        continue;
                    }
                    _fuelLines[i].SetColor(averageFuel);
                }
                else
                    _fuelLines[i].SetColor(averageFuel);
            }

            if (foundFuelUp)
            {
                _fuelLines[fuelUpIndex].FuelUp(averageFuel);
                Mono_Singleton<Sound_Manager>.Instance.PlaySound(_fuelUp);
            }

            _lastFuel = fuel;
            
            if (averageFuel <= 1f && averageFuel > .75f)
            {
                _fuelTank.color = Util.Colors.HexToColor("00CE0F");
            }
            if (averageFuel <= .75f && averageFuel > .5f)
            {
                _fuelTank.color = Util.Colors.HexToColor("F7FF00");
            }
            if (averageFuel <= .5f && averageFuel > .25f)
            {
                _fuelTank.color = Util.Colors.HexToColor("FF9900");
            }
            else if (averageFuel <= .25f)
            {
                _fuelTank.color = Util.Colors.HexToColor("E00423");
            }

            if (foundFuelDown)
                StartCoroutine(DelayFuelDown());
        }


        IEnumerator DelayFuelDown()
        {
            yield return new WaitForSeconds(0.15f);
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_fuelDown);
            FuelDown();
        }

        /// <summary>
        /// _fuelLines must hold at least fuel entries.
        /// </summary>
        public void ShowFuelLines(int fuel)
        {
            maxFuel = fuel;
            currentFuel = maxFuel;
            _lastFuel = maxFuel;
            _animatedFuel = maxFuel;
            _fuelText.text = maxFuel.ToString() + "/" + maxFuel.ToString();
            for (int i = 0; i < fuel; i++)
                _fuelLines[i].Show();

            _firstFuelTime = false;
        }

        public void UpdateBoardFuelMeter(object o)
        {
            // The object must be a boxed float, or the unboxing throws InvalidCastException. The
            // int cast truncates, so 2.9 becomes 2.
            var fuelObject = (float) o;
            var fuel = (int) fuelObject;
            
            if (_firstFuelTime)
                ShowFuelLines(fuel);
            else
                UpdateFuelLines(fuel);

            // Only drops are passed to Points_Manager, as the amount lost. Rises are not reported.
            if (currentFuel - fuel > 0)
            {
                _pointsManager.FuelDown(currentFuel - fuel);
            }

            currentFuel = fuel;
            
            // Nothing in this class sets _maxedFuel back to true.
            if(currentFuel != maxFuel)
                _maxedFuel = false;
        }
        
        public void TutorialTank()
        {
            // Shows four segments and a fixed label without setting maxFuel or the other counters.
            _fuelText.text = "4/4";
            for (int i = 0; i < 4; i++)
                _fuelLines[i].Show();
        }

        public void FuelDown()
        {
            if (_fuelUnitsQueue.Count > 0)
                _fuelUnitsQueue.Pop().FuelDown();
        }

        public void AnimationEnded(bool up)
        {
            // After each finished tween the label moves by one, and FuelDown pops the next pending
            // segment, until the stack is empty.
            if (up)
                _animatedFuel++;
            else
                _animatedFuel--;
            
            _fuelText.text = _animatedFuel.ToString() + "/" + maxFuel.ToString();
            
            FuelDown();
        }
    }
}
