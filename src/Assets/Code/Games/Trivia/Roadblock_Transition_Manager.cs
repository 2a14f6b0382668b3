/*
 * Drives the roadblock's bonus banner. Setup picks the bonus icon from an upgrade code and opens
 * the banner with a countdown starting at 4, SecondPassed ticks that countdown down, and the
 * passed and failed methods rewrite the description and fire the matching animator trigger. Each
 * opening method activates the GameObject before setting its trigger, and Hide deactivates it.
 */
using TMPro;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Games.Trivia
{
    public class Roadblock_Transition_Manager : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private TextMeshProUGUI _timer;
        [SerializeField] private RTLTextMeshPro _desc;
        [SerializeField] private Image _bonusIcon;
        
        [SerializeField] private Sprite _fiftyFifty;
        [SerializeField] private Sprite _nextQ;
        [SerializeField] private Sprite fuel;
        
        /// <summary>
        /// Countdown value shown in _timer; it is reset to 4 each time BeginRoadblockTransition
        /// opens the banner.
        /// </summary>
        private int _seconds = 4;
        
        /// <summary>
        /// Compares the code with case-sensitive Equals against three known values. Any other code
        /// keeps the previously assigned sprite, and a null code throws before the banner opens.
        /// </summary>
        public void Setup(string upgradeType)
        {
            if (upgradeType.Equals("up_5050"))
            {
                _bonusIcon.sprite = _fiftyFifty;
            }
            else if (upgradeType.Equals("up_fuel"))
            {
                _bonusIcon.sprite = fuel;
            }
            else if (upgradeType.Equals("up_nextQ"))
            {
                _bonusIcon.sprite = _nextQ;
            }
            
            BeginRoadblockTransition();
        }

        public void BeginRoadblockTransition()
        {
            _seconds = 4;
            _timer.text = _seconds.ToString();
            
            gameObject.SetActive(true);
            _desc.text =  "אם הנהג יענה נכון תזכו בשדרוג!";
            _animator.SetTrigger("show");
        }
        
        /// <summary>
        /// Each call lowers the count by one and redraws it with no clamp, so the number of calls
        /// alone decides the value shown; four calls after opening reach 0.
        /// </summary>
        public void SecondPassed()
        {
            _seconds--;
            _timer.text = _seconds.ToString();
            
        }

        public void RoadblockPassedEndTransition()
        {
        }

        public void EndStartRoadblockTransition()
        {
        }

        public void RoadblockPassedTransition()
        {
            _desc.text = "כל הכבוד! זכיתם בשדרוג";
            gameObject.SetActive(true);
            _animator.SetTrigger("success");
        }

        public void RoadblockFailedTransition()
        {
            _desc.text = "נגמר הזמן... קדימה למיליון!";
            
            gameObject.SetActive(true);
            _animator.SetTrigger("failed");
        }

        /// <summary>
        /// Shows the same text and uses the same "failed" trigger as RoadblockFailedTransition.
        /// </summary>
        public void RoadblockNoAnswerTransition()
        {
            _desc.text = "נגמר הזמן... קדימה למיליון!";
            
            gameObject.SetActive(true);
            _animator.SetTrigger("failed");
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
