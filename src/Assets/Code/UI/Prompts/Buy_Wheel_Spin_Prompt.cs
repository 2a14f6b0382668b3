/*
 * Asks the player to confirm buying a wheel spin and exchanges the purchase with the server. While
 * enabled it is subscribed to Extension_Responder, with a handler table that maps the
 * "multi_buySpin_res" response to BuySpinResponse. SpinWheel either sends the "multi_buySpin"
 * request or, under 1000 mikcash, hands over to Buy_Missing_Mikcash_Prompt with the same toolbar.
 * In that case the toolbar shadow stays on across the swap.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using Assets.Code.Network;
using Code.UI.Wheels;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.UI.Prompts
{
    public class Buy_Wheel_Spin_Prompt : global::Code.solnonia.Code.Login.Base_Popup, IResponse_Handler
    {
        /// <summary>
        /// Read by OnDisable to decide whether closing this prompt removes the toolbar shadow.
        /// </summary>
        bool _closeShadow = true;
        private Dictionary<string, Action<object>> _responseHandlers;

        private bool _plotLightSpeed;

        private Wheel_Toolbar _toolbar;

        #region Prompt Events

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

        public void SubscribeToResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this);
        }

        public void InitializeHandlers()
        {
            _responseHandlers = new Dictionary<string, Action<object>>()
            {
                { "multi_buySpin_res", BuySpinResponse },

            };
        }

        public void SetupBuy(Wheel_Toolbar toolbar)
        {
            _toolbar = toolbar;
            _closeShadow = true;
            _toolbar.ShowShadow();

            Show();
        }

        /// <summary>
        /// Any response to the buy request closes the prompt; its payload is not read.
        /// </summary>
        private void BuySpinResponse(object jsonDataObject)
        {
            Hide();


        }


        /// <summary>
        /// Unsubscribes each time the prompt goes inactive, so responses that arrive while it is
        /// hidden are not handled here.
        /// </summary>
        public void OnDisable()
        {
            UnsubscribeFromResponses();

            if (_closeShadow)
            {
                if (_toolbar != null)
                {
                    _toolbar.HideShadow();
                }
            }

        }

        public void OnEnable()
        {
            SubscribeToResponses();
            // The handler table is rebuilt on every enable, replacing any table assigned through
            // ResponseHandlers.
            InitializeHandlers();
        }



        public void SpinWheel()
        {
            // The spin costs 1000. A balance of 999 opens the missing-mikcash prompt showing 1
            // missing, while 1000 or more sends the buy request.
            if (Globals.Player._myself._mikcash < 1000)
            {
                // Stays false until the next SetupBuy, so this close leaves the
                // shadow on.
                _closeShadow = false;
                Hide();
                Mono_Singleton<UI_Manager>.Instance.GetPrompt<Buy_Missing_Mikcash_Prompt>((n) =>
                {
                    n.SetupMissingMikcash(_toolbar);
                });
                return;
            }

            Comm.Get.SendExtension("multi_buySpin", null, "ExtManager", "json");

        }
        #endregion
    }
}
