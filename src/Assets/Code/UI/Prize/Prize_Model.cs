/*
 * Records pending prize notifications from server responses and raises them as events only while
 * the active scene is named "l". The constructor builds the handler table and subscribes to
 * Extension_Responder. "mikbox" responses store an eligibility count, and "popup" responses with
 * id 1004 mark a pending prize. LevelLoaded runs after each popup response and when called from
 * outside. Each call raises at most one event, and the prize takes precedence over the mikbox.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Code.UI.Prize
{
    public class Prize_Model : IResponse_Handler
    {
        public delegate void OnMikboxReceived(int count);
        public OnMikboxReceived OnMikboxReceivedEvent;
        public delegate void OnPendingPrize();
        public OnPendingPrize OnPendingPrizeEvent;

        /// <summary>
        /// Popup id that marks a pending prize; other ids leave _pendingPrize unchanged.
        /// </summary>
        private const int PENDING_PRIZE = 1004;

        private bool _pendingPrize;
        private bool _pendingMikbox;
        private int _mikboxCountEligibility;

        private Dictionary<string, Action<object>> _responseHandlers;
        public Dictionary<string, Action<object>> ResponseHandlers
        {
            get
            {
                return _responseHandlers;
            }
            set
            {
                _responseHandlers = value;
            }
        }

        /// <summary>
        /// Subscribing starts at construction, so responses arrive without a separate OnEnable
        /// call. Calling OnEnable again rebuilds the table and calls Subscribe once more.
        /// </summary>
        public Prize_Model()
        {
            OnEnable();
        }

        public void OnEnable()
        {
            InitializeHandlers();
            SubscribeToResponses();
        }


        public void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        public void SubscribeToResponses()
        {
            Extension_Responder.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Extension_Responder.Instance.Unsubscribe(this);
        }

        public void InitializeHandlers()
        {
            _responseHandlers = new Dictionary<string, Action<object>>
            {
                {"mikbox", MikboxRecieved},
                {"popup", PopupRecieved }
            };
        }

        private void PopupRecieved(object jsonDataObject)
        {
            if (!(jsonDataObject is JsonData message))
            {
                Debug.LogError(" >> Prize_Model >>  PopupRecieved >> Wrong parameter type!");
                return;
            }
            if (message["id"] != null && (int)message["id"] == PENDING_PRIZE)
            {
                _pendingPrize = true;
            }

            // LevelLoaded runs whatever the id is, so any popup response that arrives while the
            // scene is "l" can deliver a stored mikbox.
            LevelLoaded();
        }

        private void MikboxRecieved(object jsonDataObject)
        {
            if (!(jsonDataObject is JsonData message))
            {
                Debug.LogError(" >> Prize_Model >>  MikboxRecieved >> Wrong parameter type!");
                return;
            }
            // MikboxRecieved does not call LevelLoaded, so the count waits for the next
            // LevelLoaded call. A newer "c" value overwrites one that has not been delivered yet.
            if (message["c"] != null)
            {
                _mikboxCountEligibility = (int)message["c"];
                _pendingMikbox = true;
            }
        }

        public void LevelLoaded()
        {
            // In any other scene, both flags stay set and no event fires.
            if (SceneManager.GetActiveScene().name.Equals("l"))
            {
                // With both flags set, the prize event fires and clears _pendingPrize. The mikbox
                // stays pending until the next LevelLoaded call.
                if (_pendingPrize)
                {
                    OnPendingPrizeEvent?.Invoke();
                    _pendingPrize = false;
                }
                else if (_pendingMikbox)
                {
                    OnMikboxReceivedEvent?.Invoke(_mikboxCountEligibility);
                    _pendingMikbox = false;
                }
            }
        }
    }
}
