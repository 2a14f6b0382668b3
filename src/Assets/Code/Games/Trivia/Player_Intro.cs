/*
 * Shows one trivia player's name and dressed avatar, and works whether the avatar or the player
 * data arrives first. When the avatar raises its ready event, DressMyAvatar sets _ready and
 * dresses the avatar if a player is already stored. SetupUser stores the player, shows the avatar
 * and name, and dresses the avatar at once if it was already ready. ClearUser hides the display
 * but keeps the stored player and name.
 */
using RTLTMPro;
using TMPro;
using UnityEngine;
using SmartFoxClientAPI;
using SmartFoxClientAPI.Data;
using Assets.Code.Managers;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Games.trivia;

namespace Assets.Code.Games.Trivia
{
    public class Player_Intro : MonoBehaviour
    {
        [SerializeField]
        private RTLTextMeshPro _name;

        [SerializeField]
        private Player.Avatar_Equipp _avatar;

        private string _playerName;

        private trivia.Player _player;

        private bool _ready;

        public Player.Avatar_Equipp Avatar
        {
            get
            {
                return _avatar;
            }
        }

        public RTLTextMeshPro Name
        {
            get
            {
                return _name;
            }
        }

        public string PlayerName
        {
            get
            {
                return _playerName;
            }
        }

        public trivia.Player Player
        {
            get
            {
                return _player;
            }
        }

        /// <summary>
        /// Subscribes for the object's whole lifetime, so an avatar that becomes ready before
        /// SetupUser is still remembered through _ready.
        /// </summary>
        private void Awake()
        {
            // Paired with the unsubscribe in OnDestroy so the avatar holds no handler on a
            // destroyed object.
            _avatar.OnAvatarReadyEvent += DressMyAvatar;
        }

        private void OnDestroy()
        {
            _avatar.OnAvatarReadyEvent -= DressMyAvatar;
        }

        /// <summary>
        /// Called both by the avatar's ready event and directly by SetupUser, so it dresses only
        /// when both the avatar and a player are present.
        /// </summary>
        private void DressMyAvatar()
        {
            _ready = true;

            if(_player != null)
            {
                SetEquipped(_player.User);
            }
        }

        public void SetupUser(trivia.Player player, bool owner = false)
        {
            try
            {
                _player = player;
                _playerName = player.Name;

                _avatar.gameObject.SetActive(true);

                _name.text = player.Name;

                if (_ready)
                {
                    DressMyAvatar();
                }
            }

            catch (System.Exception)
            {
                // A setup failure is reported with the player's id and user name instead of being
                // thrown to the caller.
                Exceptions_Handler.Instance.SendInitiatedReportForObservation("Player_Intro", "SetupUser", "AddUser: UserId: " + player.UserId + " User: " + player.User.GetName(), this);
            }
        }

        private void SetEquipped(User user)
        {
            _avatar.SetAvatar(user, false);

            _avatar.Avatar.color = Color.white;
        }

        public void ClearUser()
        {
            _name.text = string.Empty;
            _avatar.gameObject.SetActive(false);
        }
    }
}
