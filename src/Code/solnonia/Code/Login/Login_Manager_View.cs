/*
 * Drives the login scene's screens: the option screen, the login form, the registration form and
 * the cached-user list. On Awake it wires the login and register views to this object and their
 * controllers. DisplayFirstPage then picks the first screen from a one-shot fast-login state, the
 * cached users and the auto-connect setting, and may start a login through Connect_To_Server. The
 * navigation methods hide one view and show another, often giving the login form a back action to
 * the user list. LoginRes handles "login_res" replies that arrive while the login form is
 * inactive.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.Network;
using Assets.Code.Player;
using Assets.Code.UI.Prompts;
using Code.Managers.Login;
using Code.solnonia.Code.Cache.Users;
using Code.solnonia.Code.Login.MVC;
using Code.solnonia.Code.Register.MVC;
using UnityEngine;

namespace Code.solnonia.Code.Login
{
    public class Login_Manager_View : MonoBehaviour, ILoginMain, IResponse_Handler
    {
        [SerializeField] private Login_View _loginView;
        [SerializeField] private Register_View _registerView;
        [SerializeField] private Select_Option_View _selectView;
        [SerializeField] private User_Selection_View _usersView;

        [SerializeField] private AudioClip _success;
        [SerializeField] private AudioClip _failure;
        
        private Dictionary<string, Action<object>> _responseHandlers;
        /// <summary>
        /// The same controller instance is given to the login view and used by LoginRes to read
        /// login replies.
        /// </summary>
        private Login_Controller _loginController = new Login_Controller();

        private void Awake()
        {
            Register_Controller registerController = new Register_Controller();
            _loginView.Construct(this, _loginController);
            _registerView.Construct(this, registerController);
            
            DisplayFirstPage();
            
            // Sound is unmuted every time this object awakes.
            Assets.Code.Auxiliary.Globals.General.MUTE = false;
        }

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

        public void OnEnable()
        {
            InitializeHandlers();
            SubscribeToResponses();
        }

        public void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        public void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, Action<object>>()
            {
                {"login_res", LoginRes },
            };
        }

        public void SignAsGuest()
        {
            Globals.General.SIGN_AS_GUEST = true;

            Object_Mapper.FindObjectOfType<Scene_Traversal>().LastScene = null; // for user_selection screen, keep looping back

            Comm.Get.Disconnect();

            Object_Mapper.FindObjectOfType<Scene_Traversal>().GoTo("l", true, true, true);
        }

        public void DisplayFirstPage()
        {
            // All three views are hidden first, so only the screen chosen below is visible.
            _selectView.Hide();
            _loginView.Hide();
            _registerView.Hide();

            // Without the user cache in the scene, no screen is shown at all.
            if (Object_Mapper.FindObjectOfType<Cached_User_Manager>() == null)
            {
                Debug.LogError("Are we in splash scene???");
                return;
            }

            var loginState = Globals.LoginState;
            
            if (Globals.LoginState != Fast_Login.None)
            {
                if (loginState == Fast_Login.Login)
                {
                    StartLogin();
                }
                else if (loginState == Fast_Login.Register)
                {
                    StartRegister();
                }
                
                // The fast-login request is consumed here, so it applies to a single visit of this
                // scene.
                Globals.LoginState = Fast_Login.None;
            }
            else
            {
                try
                {
                    var settingsCachedUsers = Object_Mapper.FindObjectOfType<Cached_User_Manager>().GetCachedUsers();
                    // When there is no cached user list, the player goes to the option screen
                    // instead of the user list.
                    if (settingsCachedUsers == null)
                    {
                        _selectView.Show();
                    }
                    else
                    {
                        if (!Globals.General.AUTO_CONNECT_USER_ON_STARTUP)
                        {
                            // With auto-connect off, the cached users are listed for a manual
                            // choice.
                            PopulateUsers();
                        }
                        else
                        {
                            // Only the first cached user is tried automatically, and only when a
                            // password was saved; otherwise the user list is shown.
                            var first = settingsCachedUsers[0];

                            if (string.IsNullOrEmpty(first._password))
                            {
                                PopulateUsers();
                                return;
                            }

                            // ConnectToServer trims and stores these credentials and logs in; its
                            // reply handler saves them to the cache again on success.
                            Object_Mapper.FindObjectOfType<Connect_To_Server>().ConnectToServer(first._username, first._password);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading or using the cache is reported as a corrupted
                    // users file. Every cached user is then deleted and the emptied list is shown.
                    Mono_Singleton<Exceptions_Handler>.Instance.SendInitiatedReportForObservation(nameof(Login_Manager_View), nameof(DisplayFirstPage), "users file corrupted", this);
                    Object_Mapper.FindObjectOfType<Cached_User_Manager>().DeleteAllUsers();
                    PopulateUsers();
                }
            }
        }

        /// <summary>
        /// This is used for a cached user saved without a password: the login form opens for that
        /// username, with a back action to the user list.
        /// </summary>
        public void UserWithNoPassword(string username)
        {
            _usersView.Hide();
            _loginView.SavedUserNoPassword(username);
            // The login form's back button now returns to the user list.
            _loginView.SetNewBackEvent(BackToUsersList);
        }

        public void PopulateUsers()
        {
            _usersView.PopulateUsers();
        }

        public void ShowUsersLogin()
        {
            _usersView.Show();
        }

        public void ShowUsersLoginWithBackIcon()
        {
            List<Login_Details> users = Object_Mapper.FindObjectOfType<Cached_User_Manager>().GetCachedUsers();
            // The list is shown only when at least one cached user exists.
            if (users == null || users.Count == 0)
                return;

            _usersView.Show();
        }

        public void CreateNewAccountFromUsersLogin()
        {
            _usersView.Hide();
            _registerView.Show();
        }

        public void LoginToAccountFromUsersLogin()
        {
            _usersView.Hide();
            _loginView.ShowAndSaveUsername();
            _loginView.SetNewBackEvent(BackToUsersList);
        }

        public void UsersSelectionToLogin()
        {
            _usersView.Hide();
            _loginView.Show();
            _loginView.SetNewBackEvent(BackToUsersList);
        }

        public void UsersSelectionToRegister()
        {
            _usersView.Hide();
            _registerView.Show();
            _loginView.SetNewBackEvent(BackToUsersList);
        }

        /// <summary>
        /// This is the target of the back actions set on the login form; it hides both forms and
        /// shows the user list.
        /// </summary>
        public void BackToUsersList()
        {
            _usersView.Show();
            _registerView.Hide();
            _loginView.Hide();
        }

        public void BackToUsersListFromMain()
        {
            _selectView.Hide();
            _usersView.Show();
        }

        public void StartLogin()
        {
            _selectView.Hide();
            _loginView.Show();
        }

        public void StartRegister()
        {
            _selectView.Hide();
            _registerView.Show();
        }

        public void ReturnToMainScreen()
        {
            _selectView.Show();
        }

        private void LoginRes(object obj)
        {
            // Replies that arrive while the login form is active are ignored here.
            if (_loginView != null && _loginView.gameObject.activeInHierarchy)
                return;

            // Any status other than Success plays the failure sound. Incorrect also opens the
            // login form over the user list, and Banned or Banned_Forever opens the agent prompt
            // when a User_Selection_View exists.
            Connection_Failure res = _loginController.LoginResolutionCommand(obj);

            if (res.Status != Connection_Status.Success)
            {
                if (res.Status == Connection_Status.Incorrect)
                    LoginToAccountFromUsersLogin();

                if (Object_Mapper.FindObjectOfType<User_Selection_View>() != null)
                {
                    if (res.Status == Connection_Status.Banned || res.Status == Connection_Status.Banned_Forever)
                    {
                        Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Agent>(n => n.SetupAgent(15));
                    }
                }

                Mono_Singleton<Sound_Manager>.Instance.PlaySound(_failure);
            }
            else
            {
                Mono_Singleton<Sound_Manager>.Instance.PlaySound(_success, .5f);
            }
                        
            Unload();
        }

        public void Loading()
        {
        }

        public void Unload()
        {
        }
    }
}
