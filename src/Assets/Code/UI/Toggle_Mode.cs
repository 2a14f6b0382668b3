/*
 * Switches the lobby between regular and private-invite views. ChangeMode first sends guests, and
 * players whose cab status isn't Normal, to Lobby_Room_Manager prompts, then flips _currentMode,
 * swaps which panels are active and refreshes the matching user list. SwitchToNormal and
 * ClosePrivate force the regular view.
 */
using System.Linq;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using Assets.Code.UI;
using UnityEngine;

namespace Assets.Code.UI
{
    public class Toggle_Mode : MonoBehaviour
    {
        public enum Mode
        {
            Regular,
            Special
        }

        #region Serialized Fields
        [SerializeField]
        private GameObject[] _regularPanel;

        [SerializeField]
        private GameObject _privatePanel;

        [SerializeField]
        private Users_List_Panel privateList;

        [SerializeField]
        private Users_List_Panel regularList;
        #endregion

        #region Private Fields
        /// <summary>
        /// Starts as Regular in Start; only ChangeMode, SwitchToNormal and ClosePrivate change it.
        /// </summary>
        Mode _currentMode;
        #endregion

        #region Properties
        public Mode CurrentMode { get { return _currentMode; } }
        #endregion


        void Start()
        {
            _currentMode = Mode.Regular;
        }



        public void ChangeMode()
        {

            // Guests can't open a private game; the Hebrew message is passed to MemberRequired.
            if (Auxiliary.Globals.Player.Myself._guest)
            {
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().MemberRequired("כדי להזמין חברים למשחק פרטי עליך להתחבר לקידולנד");
                return;
            }

            // Any cab type other than Normal is refused via NoSubPrivateGame.
            if (Auxiliary.Globals.Player.Myself._cabStatus != Player.Me.CabType.Normal)
            {
                Object_Mapper.FindObjectOfType<Lobby_Room_Manager>().NoSubPrivateGame();
                return;
            }

            if (_currentMode == Mode.Regular)
            {
                _currentMode = Mode.Special;
                SwitchMode(true);
                privateList.ShowUsersInTheRoom();
            }
            else if (_currentMode == Mode.Special)
            {
                _currentMode = Mode.Regular;
                SwitchMode(false);
                regularList.ShowUsersInTheRoom();
            }
        }

        public void CreateAccountMessage()
        {
            Application.OpenURL("http://www.kidoland.example/");
        }

        public void SwitchToNormal()
        {
            _currentMode = Mode.Regular;
            SwitchMode(false);
            regularList.ShowUsersInTheRoom();
        }

        private void SwitchMode(bool isSpecial)
        {
            // Every regular panel gets the opposite state of the private panel, so only one view
            // shows at a time.
            _regularPanel.ToList().ForEach(n => n.SetActive(!isSpecial));
            _privatePanel.SetActive(isSpecial);
        }

        public void ClosePrivate()
        {
            // Skips the panel refresh when already regular.
            if (_currentMode != Mode.Regular)
                SwitchToNormal();
        }
    }
}
