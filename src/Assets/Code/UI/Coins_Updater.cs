/*
 * Shows the local player's two balances, coins and mikcash, in two text labels. On enable it
 * builds a table that maps two server response keys to handlers and registers itself with the
 * Extension_Responder singleton. On disable it unregisters. Awake and every "roomList" response
 * refill both labels from Globals.Player.Myself. An "avt_update_coins" response writes the "c" and
 * "c4" fields of its payload straight into the labels. Zero is shown as a literal "0", because the
 * "#,#" pattern turns zero into an empty string.
 */
#region Packages

using System;
using System.Collections.Generic;
using SmartFoxClientAPI.Data;
using TMPro;
using UnityEngine;

using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.Network;
using LitJson;
using System.Globalization;

#endregion

namespace Assets.Code.UI
{
	public class Coins_Updater : MonoBehaviour, IResponse_Handler
	{
		#region Private Serialized Fields
		[SerializeField]
		private TextMeshProUGUI _coins; //Assigned in Inspector!
		[SerializeField]
		private TextMeshProUGUI _mikcash; //Assigned in Inspector!
		#endregion

		#region // ----------- [IResponse_Handler Required Interface] ----------- //

		/// <summary>
		/// Extension_Responder looks up handlers here by response key; OnEnable rebuilds the map
		/// before each subscription, so it is never empty while subscribed.
		/// </summary>
		private Dictionary<string, Action<object>> _responseHandlers;

		public Dictionary<string, Action<object>> ResponseHandlers
		{
			get { return _responseHandlers; }
			set { _responseHandlers = value; }
		}

		/// <summary>
		/// The "roomList" entry ignores its payload and reuses OnUserConnected to refresh both
		/// labels from the stored player values.
		/// </summary>
		public void InitializeHandlers()
		{
			_responseHandlers = new Dictionary<string, Action<object>>()
			{
				{ "avt_update_coins", UpdateCoins  },
				{ "roomList", OnUserConnected  }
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

		#endregion

		// ---------------------------------------------------[MonoBehaviour]--------------------------------------------------- //
		#region Built-In MonoBehaviour Methods

		private void OnEnable()
		{
			// The handlers must exist before subscribing, since the responder dispatches through
			// ResponseHandlers.
			InitializeHandlers();
			SubscribeToResponses();
		}

		private void OnDisable()
		{
			UnsubscribeFromResponses();
		}

		private void Awake()
		{
			// Awake runs before OnEnable, so the labels show the cached balances before any server
			// response arrives.
			OnUserConnected(null);
		}

		#endregion

		// -------------------------------------------------[Private Methods]--------------------------------------------------- //
		#region Event Handlers
		private void OnUserConnected(object obj)
		{
			SetCoins();
			SetMikcash();
		}
		#endregion

		// -------------------------------------------------[Public Methods]---------------------------------------------------- //
		#region Public Methods
		public void SetCoins()
		{
			// This null check lets the component work with only one of the two labels assigned.
			if (_coins != null)
			{
                // With the invariant culture, "#,#" groups thousands with commas, e.g. 1234567
                // becomes "1,234,567".
                _coins.text = Globals.Player.Myself._coins == 0 ? "0" : Globals.Player.Myself._coins.ToString("#,#", CultureInfo.InvariantCulture); // Assign to Coin UI!
            }
		}

		public void SetMikcash()
		{
			if (_mikcash != null)
			{
				_mikcash.text = Globals.Player.Myself._mikcash == 0 ? "0" : Globals.Player.Myself._mikcash.ToString("#,#", CultureInfo.InvariantCulture); // Assign to Coin UI!
            }
		}
		#endregion

		#region CoinsHandling
		/// <summary>
		/// Only a LitJson JsonData payload is used; any other object fails the cast and leaves both
		/// labels unchanged. Player state is not updated here, only the text.
		/// </summary>
		private void UpdateCoins(object jsonDataObject)
		{
			var jsonData = jsonDataObject as JsonData;
			
			if (jsonData != null) {
				if (jsonData["c"] != null && _coins != null) {
					int coins = int.Parse(jsonData["c"].ToString());
					_coins.text = coins == 0 ? "0" : coins.ToString("#,#", CultureInfo.InvariantCulture);
				}
                // "c4" goes through TryParse, so a value that isn't an int leaves the mikcash
                // label as it was.
                if (jsonData["c4"] != null && _mikcash != null  && int.TryParse(jsonData["c4"].ToString(), out var mikcash)) {
                    _mikcash.text = mikcash == 0 ? "0" : mikcash.ToString("#,#", CultureInfo.InvariantCulture);
                }
			}
		}
		#endregion
	}
}
