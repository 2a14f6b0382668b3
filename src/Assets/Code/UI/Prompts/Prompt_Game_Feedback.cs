/*
 * Star-rating popup. StarsSelected records a rating and redraws the stars and label,
 * StarsHighlight and StarsDeselected draw and undo a temporary highlight, and SendStars posts the
 * rating as a multi_rank request. When Extension_Responder delivers multi_rank_res, RankResults
 * opens the written-feedback popup with the same star count and hides this one.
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
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Game_Feedback : Base_Popup, IResponse_Handler
    {
        [SerializeField] private Star_Button[] _stars;
        [SerializeField] private RTLTextMeshPro _ratingText;
        [SerializeField] private Prompt_Feedback _feedbackPrefab;
        /// <summary>
        /// Stays 0 until a star is chosen; SendStars sends nothing while it is 0.
        /// </summary>
        private int _selectedStars;

        private Dictionary<string, Action<object>> _responseHandlers;
        public Dictionary<string, Action<object>> ResponseHandlers { get => _responseHandlers; set => _responseHandlers = value; }

        /// <summary>
        /// Labels for 1 to 5 stars, read at index stars - 1, so StarsSelected expects a value from
        /// 1 to 5.
        /// </summary>
        string[] _ratings = { "טעון שיפור", "לא רע", "נחמד", "אהבתי", "אהבתי מאוד" };
        public void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, Action<object>>()
            {
                { "multi_rank_res", RankResults },
            };
        }

        public void SubscribeToResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Subscribe(this);
        }
        public void UnsubscribeFromResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this);
        }

        private void OnEnable()
        {
            InitializeHandlers();
            SubscribeToResponses();
        }
        private void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        public void StarsSelected(int stars)
        {
            _selectedStars = stars;
            // Stars below the chosen count are selected and the rest cleared; with 3 of 5, indices
            // 0 to 2 are selected, 3 and 4 are cleared, and the label becomes the third entry.
            for (int i = 0; i < _stars.Length; i++)
            {
                if (i < _selectedStars)
                    _stars[i].Selected();
                else
                    _stars[i].Unselected();
            }
            for (int i = 0; i < stars; i++)
            {
                _stars[i].Selected();
            }
            _ratingText.text = _ratings[_selectedStars - 1];
        }

        /// <summary>
        /// Restores the look of the recorded rating, for example after a highlight: stars below
        /// _selectedStars get SetSelected and the rest get Unselected.
        /// </summary>
        public void StarsDeselected()
        {
            for (int i = 0; i < _stars.Length; i++)
            {
                if (i >= _selectedStars)
                    _stars[i].Unselected();
                else
                    _stars[i].SetSelected();
            }
        }

        public void SendStars()
        {
            if (_selectedStars == 0)
                return;
            var json = new Hashtable() { { "num", _selectedStars } };
            Comm.Get.SendExtension("multi_rank", json, "ExtManager", "json");
        }

        private void RankResults(object obj)
        {
            // The reply's content is not read; any multi_rank_res opens the feedback popup under
            // the Main_Canvas, set up with the stars kept in _selectedStars.
            var dialog = Instantiate(_feedbackPrefab, Object_Mapper.FindObjectOfType<Main_Canvas>().transform, false);
            dialog.Setup(_selectedStars);
            DestroyMessage();
        }

        public void DestroyMessage()
        {
            Hide();
        }

        /// <summary>
        /// Highlights only the first starAmount stars and leaves the others untouched;
        /// StarsDeselected resets them.
        /// </summary>
        public void StarsHighlight(int starAmount)
        {
            for (int i = 0; i < starAmount; i++)
            {
                _stars[i].Highlight();
            }
        }
    }
}
