/*
 * Drives the player toolbar: username, rank text, rank wheel sprite and an up/down rank arrow. On
 * enable it registers a "chart" handler with Extension_Responder. That handler stores the new
 * chart position and, like OnUserJoinedLobby, queues CreateToolbar through Executor with the name,
 * the position and an optional difference. CreateToolbar picks the arrow animation from that
 * difference or from Game_Manager.ChartUp, and clears ChartUp after using it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using Assets.Code.Managers;
using Assets.Code.UI;
using LitJson;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Player
{
	using Player = Assets.Code.Auxiliary.Globals.Player;

	public class Toolbar_Manager : MonoBehaviour, IResponse_Handler
	{
		[SerializeField] private TextMeshProUGUI _rank;
		[SerializeField] private RTLTextMeshPro _username;
		[SerializeField] private Text _chartPosition;
		[SerializeField] private GameObject _topHunnid;
		[SerializeField] private GameObject _noRank;
		[SerializeField] private Toggle_Mode _mode;
		[SerializeField] Animator _rankArrow;
		[SerializeField] private Image _wheel;
		[SerializeField] private Animator _profileAnimator;
		[SerializeField] private Button _gameShowIcon;

		private Dictionary<string, Action<object>> _responseHandlers;
		public Dictionary<string, Action<object>> ResponseHandlers
		{
			get { return _responseHandlers; }
			set { _responseHandlers = value; }
		}
		
		public void InitializeHandlers()
		{
			ResponseHandlers = new Dictionary<string, Action<object>>
			{
				{ "chart", RefreshChartPosition }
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

		private void OnEnable()
		{
			InitializeHandlers();
			SubscribeToResponses();


		}

		private void OnDisable()
		{
			UnsubscribeFromResponses();
		}

		/// <summary>
		/// For "pos" = "5,-2" the position becomes 5 and userDif "-2"; for "5" userDif stays null.
		/// The toolbar is queued even when the payload has no "pos", using the stored position.
		/// </summary>
		private void RefreshChartPosition(object jsonDataObject)
		{
			var jsonData = jsonDataObject as JsonData;
			string userDif = null;

			if (jsonData != null && jsonData["pos"] != null)
			{
				string chartPosition = jsonData["pos"].ToString();
				string[] cPosition = null;

				if (chartPosition.Contains(","))
				{
					cPosition = chartPosition.Split(',');
					userDif = cPosition[1];
				}

				// Here's the value that sets the player's chart position
				Player.Myself._chartPosition = int.Parse(cPosition != null ? cPosition[0] : jsonData["pos"].ToString());

				Object_Mapper.FindObjectOfType<Game_Manager>().RefreshLeaderboard = true;
			}

			// Packed as the three-element array CreateToolbar checks for; CreateToolbar logs any
			// other shape and ignores it.
			Executor.QueueExecution(CreateToolbar,
				                    new object[] { Player.Myself.User.GetName(), Player.Myself._chartPosition, userDif });
		}

		public void OnUserJoinedLobby()
		{
			var username = Player.Myself.User.GetName();
			var chartPosition = Player.Myself._chartPosition;

			Executor.QueueExecution(CreateToolbar, new object[] {username, chartPosition, null});
		}

		/// <summary>
		/// Switches back to normal mode only when the toggle exists and is active in the hierarchy.
		/// </summary>
		public void ChangeModeAfterRelogin()
		{
			if (_mode != null &&
				_mode.gameObject.activeInHierarchy)
			{
				_mode.SwitchToNormal();
			}
		}

		private void ChartUpAnimation()
		{
			_rankArrow.SetTrigger("rank_up");
		}


		/// <summary>
		/// Plays the profile glow only for guest players.
		/// </summary>
		public void CheckGlows()
		{
			if (Player.Myself._guest)
			{
				_profileAnimator.SetTrigger("start");
			}
		}

		private void CreateToolbar(object parameters)
		{
			var data = parameters as object[];
			if (data == null || data.Length != 3)
			{
				Debug.LogError(DateTime.UtcNow + " >  Wrong parameter type!");
				return;
			}

			_username.text = (string)data[0];

			var dif = (int)data[1];

			// Trace: a difference of "-2" with ChartUp false triggers "rank_down", and "0" with
			// ChartUp false triggers nothing. With ChartUp true, "rank_up" is triggered whatever
			// the difference. A non-numeric difference makes int.Parse throw.
			if (data[2] != null || Object_Mapper.FindObjectOfType<Game_Manager>().ChartUp)
			{
				var userDif = data[2] != null ? int.Parse(data[2].ToString()) : 0;
				if (userDif != 0 || Object_Mapper.FindObjectOfType<Game_Manager>().ChartUp)
				{
					_rankArrow.SetTrigger(userDif > 0 || Object_Mapper.FindObjectOfType<Game_Manager>().ChartUp ? "rank_up" : "rank_down");
				}
				// ChartUp is consumed here: a leaderboard refresh is requested and the flag is
				// cleared, so the next rebuild does not replay the up arrow.
				if (Object_Mapper.FindObjectOfType<Game_Manager>().ChartUp)
				{
					Object_Mapper.FindObjectOfType<Game_Manager>().RefreshLeaderboard = true;
					Object_Mapper.FindObjectOfType<Game_Manager>().ChartUp = false;
				}
			}

			_rank.text = Player.Myself._rank.ToString();
			_wheel.SetSpriteToImage(Player.Myself._rank, Player.Myself._cabStatus == Me.CabType.Normal);
		}

		public void SetToolbar()
		{
			this._username.text = Player._myself.User.GetName();
		}
	}
}
