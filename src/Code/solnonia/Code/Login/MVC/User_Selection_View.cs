/*
 * Screen that lists the accounts saved on this device. PopulateUsers shows the screen, clears the
 * content area and creates one User_Login row per cached user; when the cache returns null, it
 * sends the player to the login form instead. DeleteUser opens a confirmation popup that uses the
 * row's confirm action. RegisterNewUser hands control to Login_Manager_View, and the back methods
 * hide the screen.
 */
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using Code.solnonia.Code.Cache.Users;
using Assets.Code.Managers;
using Assets.Code.Player;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Code.solnonia.Code.Login.MVC
{
    public class User_Selection_View : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] private Transform _content;
        [SerializeField] private User_Login _userPrefab;
        [SerializeField] private Button _backButton;

        List<User_Login> _users = new List<User_Login>();

        private void OnEnable()
        {
            _backButton.transform.parent.parent.gameObject.SetActive(false);
        }

        public void PopulateUsers()
        {
            Show();
            var cache = Object_Mapper.FindObjectOfType<Cached_User_Manager>();
            var users = cache.GetCachedUsers();
            _content.DestroyChildren();
            if (users != null && users.Count > 0)
            {
                foreach (var user in users)
                {
                    var newUser = Instantiate(_userPrefab);
                    newUser.SetupUser(user);
                    // Passing false to SetParent keeps the prefab's local layout values instead of
                    // keeping its world position.
                    newUser.transform.SetParent(_content,false);
                    _users.Add(newUser);
                }
            }
            // Only null sends the player to the login form; an empty list leaves the screen shown
            // with no rows.
            if (users == null)
            {
                Object_Mapper.FindObjectOfType<Login_Manager_View>().LoginToAccountFromUsersLogin();
            }
        }

        public void DeleteUser(Login_Details user, UnityAction yesAction)
        {
            var message = "פרטי המיקמק יוסרו מהמכשיר";
            message = "פרטי המיקמק יוסרו מהמחשב";
            // The X in the title is replaced with the username, and when the game language is not
            // Hebrew both title and message are replaced with English text.
            message = message.Replace("X", user._username);
            var title = "להסיר את X?";
            title = title.Replace("X", user._username);

            if (!Util.IsGameHebrewLanguage())
                title = "Remove this account?";
            if (!Util.IsGameHebrewLanguage())
                message = "it will be removed from this device";

            // The popup comes from UI_Manager and is set up in the callback with the title, the
            // message and the caller's confirm action.
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Delete_User_Popup>(n =>
            {
                n.SetupPopup(title, message, yesAction);
            });
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
        
        public void RegisterNewUser()
        {
            Object_Mapper.FindObjectOfType<Login_Manager_View>().UsersSelectionToRegister();
        }

        public void BackToSolnonia()
        {
            Hide();
        }
        
        /// <summary>
        /// User_Login.SignIn calls this when the chosen user is already connected; it hides the
        /// screen just like BackToSolnonia.
        /// </summary>
        public void BackToSolnoniaNoSettings()
        {
            BackToSolnonia();
        }
    }
}
