/*
 * Carries the outcome of one name or password check from Register_Controller to Register_View:
 * whether the input is available, the message to show, and optional server-suggested names.
 * Message and Suggested may be null. A false Available with a null Message marks a check whose
 * server answer has not arrived yet.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Code.solnonia.Code.Register.MVC
{
    public class Input_Availability
    {
        private readonly bool _available;
        private string _message;
        private string[] _suggested;

        public Input_Availability(string message, bool available = false)
        {
            _available = available;
            _message = message;
        }
        
        public void SetSuggested(string[] suggestedNames)
        {
            _suggested = suggestedNames;
        }

        public bool Available
        {
            get
            {
                return _available;
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
        }

        public string[] Suggested
        {
            get
            {
                return _suggested;
            }
        }
    }
}
