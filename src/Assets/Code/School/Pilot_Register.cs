/*
 * Drives a school sign-up form whose three dropdowns and two name fields are checked, filtered and
 * styled as the user edits them, and plays an intro clip a second after start. While the object is
 * enabled, it holds a handler map with one "school" key and is subscribed to the shared responder,
 * which it leaves on disable. Index 0 in each dropdown means nothing is chosen, a rule shared by
 * the checks, the completion trigger and the label colors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Code.Games.Trivia;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.School
{
    public class Pilot_Register : MonoBehaviour, UI_Behaviour, IResponse_Handler
    {
        [SerializeField] private TMP_Dropdown _schoolDropdown;
        [SerializeField] private TMP_Dropdown _gradeDropdown;
        [SerializeField] private TMP_Dropdown _gradeNumberDropdown;
        [SerializeField] private TMP_InputField _firstNameInput;
        [SerializeField] private TMP_InputField _lastNameInput;
        [SerializeField] private Error_Message _errorMessage;
        [SerializeField] private AudioClip _pattyIntro;
        [SerializeField] private Patty _patty;
        [SerializeField] private Animator _buttonAnimator;
        [SerializeField] private RTLTextMeshPro _schoolLabel;
        [SerializeField] private RTLTextMeshPro _gradeLabel;
        [SerializeField] private RTLTextMeshPro _gradeNumberLabel;

        /// <summary>
        /// Maps a response key to the method that handles its payload, and is rebuilt on each
        /// enable.
        /// </summary>
        private Dictionary<string, Action<object>> _responseHandlers;
        public Dictionary<string, Action<object>> ResponseHandlers
        {
            get => _responseHandlers;
            set => _responseHandlers = value;
        }
        
        public void InitializeHandlers()
        {
            var handlers = new Dictionary<string, Action<object>>();
            
            handlers.Add("school", RegisterResponse);
            
            ResponseHandlers = handlers;
        }
        
        public void SubscribeToResponses()
        {
            Extension_Responder.Instance.Subscribe(this);
        }
        
        public void UnsubscribeFromResponses()
        {
            Extension_Responder.Instance.Unsubscribe(this);
        }

        private void OnEnable()
        {
            // The map is built before subscribing, so it is already set when this object is handed
            // to the responder.
            InitializeHandlers();
            SubscribeToResponses();
        }

        private void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        private void Start()
        {
            StartCoroutine(StartIntroduction());
        }

        /// <summary>
        /// Waits one second after Start, then starts the character talking and plays the intro
        /// clip.
        /// </summary>
        IEnumerator StartIntroduction()
        {
            yield return new WaitForSeconds(1);
            
            _patty.Talk();
            Sound_Manager.Instance.PlaySound(_pattyIntro, 1f, 0f, 1f, true);
        }

        /// <summary>
        /// Every check runs with no early return, so a form missing several fields calls SetupError
        /// once per missing field, in the order school, grade, grade number, first name, last name.
        /// </summary>
        public void Register()
        {
            if (_schoolDropdown.value == 0)
            {
                _errorMessage.SetupError("שכחת לבחור את בית הספר שלך");
            }
            if (_gradeDropdown.value == 0)
            {
                _errorMessage.SetupError("שכחת לבחור את הכיתה שלך");
            }
            if (_gradeNumberDropdown.value == 0)
            {
                _errorMessage.SetupError("שכחת לבחור את מס' הכיתה שלך");
            }
            if (string.IsNullOrEmpty(_firstNameInput.text))
            {
                _errorMessage.SetupError("שכחת למלא שם פרטי");
            }
            if (string.IsNullOrEmpty(_lastNameInput.text))
            {
                _errorMessage.SetupError("שכחת למלא שם משפחה");
            }
        }

        void RegisterResponse(object jsonDataObject)
        {
        }

        public void VerifyFirstName()
        {
            // Removes every run of characters outside Latin letters, the Hebrew letters א to ת and
            // the apostrophe, so "Dan 2" becomes "Dan".
            _firstNameInput.text = Regex.Replace(_firstNameInput.text, @"[^a-zא-תA-Z']+", "", RegexOptions.Compiled);
        }
        
        public void VerifyLastName()
        {
            // Works like the first-name filter but also keeps spaces and hyphens, so "Ben-Ami 3"
            // becomes "Ben-Ami " with the trailing space kept.
            _lastNameInput.text = Regex.Replace(_lastNameInput.text, @"[^ a-zא-תA-Z'-]+", "", RegexOptions.Compiled);
        }
        
        /// <summary>
        /// Fires the button's start trigger only once all five fields are set. Nothing here resets
        /// it if a field is cleared later.
        /// </summary>
        public void CheckIfFormCompleted()
        {
            if (_schoolDropdown.value != 0 && _gradeDropdown.value != 0 && _gradeNumberDropdown.value != 0 && !string.IsNullOrEmpty(_firstNameInput.text) && !string.IsNullOrEmpty(_lastNameInput.text))
            {
                _buttonAnimator.SetTrigger("start");
            }
        }

        /// <summary>
        /// Greys the label at half opacity while no school is chosen and darkens it once one is.
        /// The grade and grade-number methods below follow the same rule.
        /// </summary>
        public void ChangeColorSchool()
        {
            if (_schoolDropdown.value == 0)
            {
                _schoolLabel.color = new Color(.2f, .2f, .2f, .5f);
            }
            else
            {
                _schoolLabel.color = new Color(0, 0, 0, .88f);
            }
        }

        public void ChangeColorGrade()
        {
            if (_gradeDropdown.value == 0)
            {
                _gradeLabel.color = new Color(.2f, .2f, .2f, .5f);
            }
            else
            {
                _gradeLabel.color = new Color(0, 0, 0, .88f);
            }
        }

        public void ChangeColorGradeNumber()
        {
            if (_gradeNumberDropdown.value == 0)
            {
                _gradeNumberLabel.color = new Color(.2f, .2f, .2f, .5f);
            }
            else
            {
                _gradeNumberLabel.color = new Color(0, 0, 0, .88f);
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
        
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
