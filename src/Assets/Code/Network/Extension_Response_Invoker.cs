/*
 * Handles three server extension commands for the local player, registering with
 * Extension_Responder on enable and leaving it on disable. OnEnable rebuilds the
 * command-to-handler map before subscribing. Each handler casts its payload to JsonData and writes
 * the parsed numbers into Player.Myself: chart position, accumulated stars and coin totals.
 */
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using Assets.Code.Managers;
using LitJson;
using UnityEngine;

namespace Assets.Code.Network
{
	using Player = Assets.Code.Auxiliary.Globals.Player;

	[DisallowMultipleComponent]
	public class Extension_Response_Invoker : MonoBehaviour, IResponse_Handler
	{
		private const string CHART = "chart";
		private const string KM_ADD = "sum";
		private const string COINS_UPDATE = "avt_update_coins";

		/// <summary>
		/// Keyed by the command string the server sends, and rebuilt on each OnEnable.
		/// </summary>
		private Dictionary<string, System.Action<object>> _responseHandlers;

		private void OnEnable()
		{
			InitializeHandlers();
			SubscribeToResponses();
		}

		private void OnDisable()
		{
			UnsubscribeFromResponses();
		}

		public Dictionary<string, System.Action<object>> ResponseHandlers
		{
			get { return _responseHandlers; }
			set { _responseHandlers = value; }
		}

		/// <summary>
		/// Stores the various responses to messages received from the server
		/// </summary>
		public void InitializeHandlers()
		{
			ResponseHandlers = new Dictionary<string, System.Action<object>>
			{
				{CHART, RefreshChartPosition},
				{KM_ADD, UpdateAccumilatedKm},
				{COINS_UPDATE, UpdateCoins}
			};
		}

		public void SubscribeToResponses()
		{
			Extension_Responder.Instance.Subscribe(this);
		}

		public void UnsubscribeFromResponses()
		{
			Extension_Responder.Instance.Unsubscribe(this);
		}

		/// <summary>
		/// Guests accumulate: a "c" of 10 on 50 coins gives 60. Registered players take the value
		/// as the new total, so 10 gives 10. "c4" follows the same rule for _mikcash, and a value
		/// that does not parse as int leaves the field unchanged.
		/// </summary>
		private void UpdateCoins(object jsonDataObject)
		{
			var jsonData = jsonDataObject as JsonData;
			if (jsonData != null)
			{
				int coins;
				if (jsonData["c"] != null && int.TryParse(jsonData["c"].ToString(), out coins))
				{
					if (Player.Myself._guest)
						Player.Myself._coins += coins;
					else
						Player.Myself._coins = coins;
				}

				int mikcash;
				if (jsonData["c4"] != null && int.TryParse(jsonData["c4"].ToString(), out mikcash))
				{
					if (Player.Myself._guest)
						Player.Myself._mikcash += mikcash;
					else
						Player.Myself._mikcash = mikcash;
				}
			}
		}

		/// <summary>
		/// "pos" is either a number or "position,difference", and only the first part is stored, so
		/// "12,3" gives 12. A non-numeric value makes int.Parse throw; otherwise the leaderboard is
		/// then flagged for refresh.
		/// </summary>
		private void RefreshChartPosition(object jsonDataObject)
		{
			var jsonData = jsonDataObject as JsonData;
			if (jsonData != null && jsonData["pos"] != null)
			{
				string chartPosition = jsonData["pos"].ToString();
				string[] cPosition = null;

				if (chartPosition.Contains(","))
				{
					cPosition = chartPosition.Split(',');
				}

				// Here's the value that sets the player's chart position
				Player.Myself._chartPosition = int.Parse(cPosition != null ? cPosition[0] : jsonData["pos"].ToString());

				Object_Mapper.FindObjectOfType<Game_Manager>().RefreshLeaderboard = true;  
			}
		}

		private void UpdateAccumilatedKm(object jsonDataObject)
		{
			var jsonData = jsonDataObject as JsonData;
			if (jsonData != null && jsonData["st"] != null)
			{
				// Stars are stored in jsonData["st"]
				var starsToAdd = int.Parse(jsonData["st"].ToString());
				// Adds to the running total rather than replacing it, so each "sum" response
				// increases the count.
				Player.Myself._starsAccumilated += starsToAdd;
			}
		}
	}
}
