/*
 * Collects written feedback after a star rating. Setup picks a title by star count and focuses the
 * input, and SendFeedbackInput sends the text to the server as a multi_feedback extension request.
 * While the popup is enabled it is subscribed to Extension_Responder, which routes a
 * multi_feedback_res reply to ThankYou; ThankYou swaps the form for the thank-you panel when the
 * result is "ok".
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.Network;
using Code.solnonia.Code.Login;
using LitJson;
using RTLTMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Feedback : Base_Popup, IResponse_Handler
    {
        [SerializeField] private TMP_InputField _feedbackInput;
        [SerializeField] private GameObject _feedbackPanel;
        [SerializeField] private GameObject _thankYouPanel;
        [SerializeField] private RTLTextMeshPro _title;

        private const string RankOne = "מה לא אהבתם במשחק? מה הייתם משנים בו?";
        private const string RankTwoThree = "נשמח לשמוע מה דעתכם על המשחק\nמה אהבתם? מה הייתם משפרים בו?";
        private const string RankFourFive = "איזה כיף לשמוע! ספרו לנו מה אהבתם בו,\nואם יש לכם מחשבות או רעיונות נוספים";

        private const string FEEDBACK = "multi_feedback";
        private const string RESULTS = "res";
        private const string FEEDBACK_RESULTS = "multi_feedback_res";

        /// <summary>
        /// Maps response names to handlers; it is rebuilt on every OnEnable before subscribing, so
        /// it is filled whenever the popup is registered.
        /// </summary>
        private Dictionary<string, Action<object>> _responseHandlers;
        public Dictionary<string, Action<object>> ResponseHandlers { get => _responseHandlers; set => _responseHandlers = value; }

        public void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, Action<object>>()
            {
                { FEEDBACK_RESULTS, ThankYou },
            };
        }

        private void ThankYou(object jsonDataObject)
        {
            // Anything other than JsonData whose res is "ok" leaves the form showing.
            if (jsonDataObject is JsonData res && res[RESULTS] != null && ((string)res[RESULTS]).Equals("ok"))
            {
                _thankYouPanel.SetActive(true);
                _feedbackPanel.SetActive(false);
            }
        }
        public void SubscribeToResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Subscribe(this);
        }
        public void UnsubscribeFromResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this);
        }

        public void Setup(int stars)
        {
            // One star, two or three stars, and four or more stars select the three titles; zero
            // or a negative count leaves the previous title in place.
            if (stars == 1)
                _title.text = RankOne;
            else if (stars == 2 || stars == 3)
                _title.text = RankTwoThree;
            else if (stars >= 4)
                _title.text = RankFourFive;
            Show();
            _feedbackInput.Select();
        }

        private void OnEnable()
        {
            InitializeHandlers();
            SubscribeToResponses();
            // Stores a fixed marker under the "feedback" key each time the popup is enabled.
            PlayerPrefs.SetString("feedback", "feedback");
        }
        private void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        public void SendFeedbackInput()
        {
            if (string.IsNullOrEmpty(_feedbackInput.text))
                return;
            var content = _feedbackInput.text.Trim();
            // The length test counts the text as typed, before trimming, while the trimmed text is
            // what gets sent; input that fails the test sends nothing and leaves the popup open.
            if (_feedbackInput.text.Length < 4)
                return;
            Hashtable data = new Hashtable();
            data["content"] = content;
            data["ctg"] = 11;
            Comm.Get.SendExtension(FEEDBACK, data, "ExtManager", "json");
        }

        public void Exit()
        {
            Hide();
        }
    }
}
