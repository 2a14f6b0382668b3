/*
 * Drives the two-step registration screen: a username panel, then a password panel, each checked
 * through Register_Controller. Construct must supply the login manager and the controller before
 * any input is handled. While enabled, the view subscribes to Extension_Responder and fills
 * ResponseHandlers with the four registration reply names, so asynchronous server answers return
 * here, are turned into Input_Availability results by the controller, and update status icons,
 * message panels and buttons. A result with a null message means a reply is still pending, so
 * loading states stay on until the matching handler runs. A successful registration saves the
 * login details, starts a server connection and hides the view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Managers;
using static Assets.Code.Network.Comm;
using Assets.Code.Player;
using Assets.Code.UI.Loading_Screen;
using Code.solnonia.Code.Cache.Users;
using Code.solnonia.Code.Login;
using Code.solnonia.Code.Login.MVC;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text.RegularExpressions;
using System;
using Code.solnonia.Code.Misc;

namespace Code.solnonia.Code.Register.MVC
{

    public class Register_View : MonoBehaviour, UI_Behaviour, IResponse_Handler
    {
        // Buttons
        [SerializeField] private Button _backButton;
        [SerializeField] private Button _nextButton;

        [SerializeField] private Messages_Panel_View _usernameMessagesView;
        [SerializeField] private Messages_Panel_View _passwordMessagesView;


        /// <summary>
        /// Instantiated once per name suggested in a "nameTaken" reply, under
        /// _namesSuggestionContent.
        /// </summary>
        [SerializeField] private Suggested_Name_Button _nameSuggestionPrefab;

        [SerializeField] private TMP_InputField _nameInput;
        [SerializeField] private TMP_InputField _passwordInput;

        [SerializeField] private Input_Status_View_Base _nameStatus;
        [SerializeField] private Input_Status_Password_View _passwordStatus;

        [SerializeField] GameObject _usernamePanel;
        [SerializeField] GameObject _passwordPanel;

        [SerializeField] private Transform _namesSuggestionContent;
        /// <summary>
        /// Tinted by Show and UsernameChanged, and made nearly transparent while suggestion buttons
        /// are shown.
        /// </summary>
        [SerializeField] private Image _fill;
        [SerializeField] private RTLTextMeshPro _passwordTitleText;

        /// <summary>
        /// Each loading/text pair is switched together by LoadingSuggestButton or
        /// LoadingContinueButton, so exactly one of the two is active.
        /// </summary>
        [SerializeField] private GameObject _suggestLoading;
        [SerializeField] private GameObject _suggestText;

        [SerializeField] private GameObject _continueLoading;
        [SerializeField] private GameObject _continueText;

        /// <summary>
        /// Activated only after a successful registration reply.
        /// </summary>
        [SerializeField] private GameObject _connectingText;

        [SerializeField] private Loading_Screen_Base _progressBarPrefab;

        private ILoginMain _loginManager;
        private Register_Controller _controller;

        /// <summary>
        /// Maps reply command names to handlers. The map is rebuilt on every OnEnable.
        /// </summary>
        private Dictionary<string, Action<object>> _responseHandlers;
        public Dictionary<string, Action<object>> ResponseHandlers
        {
            get { return _responseHandlers; }
            set { _responseHandlers = value; }
        }

        /// <summary>
        /// Set while a registration request is in flight, so CreateAccount ignores repeated
        /// presses.
        /// </summary>
        private bool _registering;

        public void SubscribeToResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Mono_Singleton<Extension_Responder>.Instance.Unsubscribe(this);
        }

        /// <summary>
        /// Replaces the map each time. Adding to an existing map would throw on the duplicate keys.
        /// </summary>
        public void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, Action<object>>();

            ResponseHandlers.Add("rg_chkName_res", RegisteredNameResponse);
            ResponseHandlers.Add("rg_details_res", RegisterUserResponse);
            ResponseHandlers.Add("rg_gPwd_res", PasswordGeneratorResponse);
            ResponseHandlers.Add("rg_gNames_res", UsernameGeneratorResponse);
        }

        #region initialization
        /// <summary>
        /// Pairs with OnEnable, so a hidden view receives no replies and back-button listeners do
        /// not pile up.
        /// </summary>
        public void OnDisable()
        {
            UnsubscribeFromResponses();
            _backButton.onClick.RemoveAllListeners();
        }

        public void OnEnable()
        {
            _backButton.transform.parent.parent.gameObject.SetActive(true);
            _registering = false;
            SubscribeToResponses();
            InitializeHandlers();
            SetNewBackEvent(ReturnToMainScreen);
            // Focuses the username field one frame later, through the coroutine.
            StartCoroutine(FocusOnUsernameInputfield());
        }

        public void Construct(ILoginMain loginManager, Register_Controller controller)
        {
            _loginManager = loginManager;
            _controller = controller;
        }

        private void SetNewBackEvent(UnityAction action)
        {
            _backButton.onClick.RemoveAllListeners();
            _backButton.onClick.AddListener(action);
        }

        #endregion

        #region view functions

        /// <summary>
        /// Waits for the end of the frame before focusing. MoveToEndOfLine with its second argument
        /// true puts the caret after all existing text.
        /// </summary>
        private IEnumerator FocusOnUsernameInputfield()
        {
            yield return new WaitForEndOfFrame();
            _nameInput.ActivateInputField();
            _nameInput.Select();
            _nameInput.MoveToEndOfLine(false, true);
        }

        private IEnumerator FocusOnPasswordInputfield()
        {
            yield return new WaitForEndOfFrame();
            _passwordInput.ActivateInputField();
            _passwordInput.Select();
            _passwordInput.MoveToEndOfLine(false, true);
        }

        #endregion

        #region usernameInput functions

        /// <summary>
        /// Continue on the username panel. An available name moves on at once, and a message means
        /// the name was refused locally. A null message means a server check was sent, so the
        /// loading state stays on until RegisteredNameResponse clears it.
        /// </summary>
        public void CreatePassword()
        {
            LoadingContinueButton(true);

            Input_Availability availabilityObject = _controller.CheckUsername(_nameInput.text);

            if (availabilityObject.Available)
            {
                LoadingContinueButton(false);
                MoveToPasswordScreen();
            }
            else if (availabilityObject.Message != null)
            {
                LoadingContinueButton(false);
                _nameStatus.InputError();
                _usernameMessagesView.ShowMessage((availabilityObject.Message));
            }
        }

        /// <summary>
        /// The title is built from the controller's current name. Back now returns to the username
        /// panel instead of the main screen.
        /// </summary>
        private void MoveToPasswordScreen()
        {
            _passwordTitleText.text = _controller.GetHelloMessage();

            _usernamePanel.SetActive(false);
            _passwordPanel.SetActive(true);

            StartCoroutine(FocusOnPasswordInputfield());

            SetNewBackEvent(ReturnToUsername);
        }

        public void ReturnToUsername()
        {
            _passwordMessagesView.Hide();

            _usernamePanel.SetActive(true);
            _passwordPanel.SetActive(false);
            
            SetNewBackEvent(ReturnToMainScreen);

            StartCoroutine(FocusOnUsernameInputfield());
        }

        private void ResetParams()
        {
            _nameStatus.InputReset();
            _passwordStatus.InputReset();
        }

        /// <summary>
        /// The regex keeps only ASCII letters, digits and the Hebrew letter block, so "mik mak!7"
        /// becomes "mikmak7". Any edit clears the controller's approval and removes any suggestion
        /// buttons along with their reduced font and faint fill.
        /// </summary>
        public void UsernameChanged()
        {
            _nameInput.text = Regex.Replace(_nameInput.text, @"[^a-z\u05D0-\u05EAA-Z0-9]+", "", RegexOptions.Compiled);

            _controller.UsernameChanged();

            if (_namesSuggestionContent.childCount > 0)
            {
                _namesSuggestionContent.DestroyChildren();
                _namesSuggestionContent.gameObject.SetActive(false);
                _usernameMessagesView.SetFontSize(30);
                _fill.color = Colors.HexToColor("990100");
                _fill.color = new Color(_fill.color.r, _fill.color.g, _fill.color.b, 0.5f);
            }

            _usernameMessagesView.Hide();
        }

        public void PasswordChanged()
        {
            _controller.PasswordChanged();
            _passwordMessagesView.Hide();
        }

        /// <summary>
        /// _registering blocks double submits until a failed reply, or a password the server already
        /// refused, clears it; on success the view hides instead.
        /// </summary>
        public void CreateAccount()
        {
            if (_registering)
            {
                return;
            }

            bool passed = false;
            // PickPassword runs again only if approval was cleared by a password edit. A failing
            // rule shows its message and stops here.
            if (!_controller.IsPasswordApproved())
            {
                passed = PickPassword();
            }
            else
            {
                passed = true;
            }

            if (!passed) return;

            _registering = true;
            Input_Availability availabilityObject = _controller.RegisterNewUser(_passwordInput.text);
            // A null message means the request went out, so _registering stays set until
            // RegisterUserResponse answers. Otherwise the password was already refused and the
            // press is unblocked at once.
            if (availabilityObject.Message == null) return;

            _registering = false;
            _passwordMessagesView.ShowMessage(availabilityObject.Message);
        }

        public void ReturnToMainScreen()
        {
            Hide();
            _loginManager.ReturnToMainScreen();
        }

        /// <summary>
        /// The loading state is shown only when a temporary connection must be made first. A null
        /// suggestion leaves the field unchanged until UsernameGeneratorResponse fills it.
        /// </summary>
        public void SuggestUsername()
        {
            if(!Object_Mapper.FindObjectOfType<Temp_Connection_Handler>().IsLoggedIn())
            {
                LoadingSuggestButton(true);
            }

            ShowSuggestName(_controller.SuggestUsername());

        }

        public void LoadingSuggestButton(bool loading)
        {
            _suggestLoading.SetActive(loading);
            _suggestText.SetActive(!loading);
        }

        public void LoadingContinueButton(bool loading)
        {
            _continueLoading.SetActive(loading);
            _continueText.SetActive(!loading);
        }

        #endregion

        #region passwordInput functions

        public void SuggestPassword()
        {
            ShowSuggestPassword(_controller.SuggestPassword());
        }

        #endregion

        #region responses from server

        private void UsernameGeneratorResponse(object obj)
        {
            ShowSuggestName(_controller.SuggestedNameResponse(obj));
        }

        private void PasswordGeneratorResponse(object obj)
        {
            ShowSuggestPassword(_controller.SuggestedPasswordResponse(obj));
        }

        /// <summary>
        /// Clears the continue loading state and old suggestion buttons before reading the reply.
        /// On a refusal with suggestions, the message font shrinks to 25 and one button is built
        /// per name.
        /// </summary>
        private void RegisteredNameResponse(object obj)
        {
            LoadingContinueButton(false);
            _namesSuggestionContent.DestroyChildren();
            _usernameMessagesView.SetFontSize(30);

            Input_Availability availabilityObject = _controller.RegisteredNameResponse(obj);
            
            if (availabilityObject.Available)
            {
                _nameStatus.InputSuccess();
                MoveToPasswordScreen();
            }
            else
            {
                _nameStatus.InputError();
                _usernameMessagesView.ShowMessage(availabilityObject.Message);

                if (availabilityObject.Suggested != null)
                {
                    _usernameMessagesView.SetFontSize(25);
                    _fill.color = new Color(1f, 1f, 1f, 0.03f);

                    foreach (string suggestedName in availabilityObject.Suggested)
                    {
                        Suggested_Name_Button suggestedNameButton = Instantiate(_nameSuggestionPrefab);
                        suggestedNameButton.Construct(suggestedName);

                        // Passing false keeps the prefab's local layout values under the new
                        // parent.
                        suggestedNameButton.transform.SetParent(_namesSuggestionContent, false);

                    }

                    _namesSuggestionContent.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// On success, the entered name and password are saved through Cached_User_Manager and used
        /// to connect, and the view hides and spawns a progress bar. _registering stays set until
        /// the next OnEnable resets it. On failure it is cleared so the user can retry.
        /// </summary>
        private void RegisterUserResponse(object obj)
        {
            Input_Availability availabilityObject = _controller.RegisterUserResponse(obj);

            if (availabilityObject.Available)
            {
                Object_Mapper.FindObjectOfType<Cached_User_Manager>().SaveUser(new Login_Details(_nameInput.text, _passwordInput.text));

                _passwordStatus.ResetPassword();
                Object_Mapper.FindObjectOfType<Connect_To_Server>().ConnectToServer(_nameInput.text, _passwordInput.text, false, true);
                _connectingText.SetActive(true);
                Hide();

                Instantiate(_progressBarPrefab);
                return;
            }

            _registering = false;
            _passwordMessagesView.ShowMessage(availabilityObject.Message);
        }

        /// <summary>
        /// A null name means the suggestion request is still pending. The reply handler calls this
        /// method again once names arrive.
        /// </summary>
        private void ShowSuggestName(string username)
        {
            if (username == null) return;
            LoadingContinueButton(false);
            LoadingSuggestButton(false);

            _nameInput.text = username;

            _nameStatus.InputSuccess();
        }

        /// <summary>
        /// A null password means a request is pending. When the field is in a masked password mode,
        /// the status view's ChangeVisibility is called. The suggestion then goes through
        /// PickPassword, so an accepted one becomes approved.
        /// </summary>
        private void ShowSuggestPassword(string password)
        {
            if (password == null) return;

            _passwordInput.text = password;

            if (_passwordInput.contentType == TMP_InputField.ContentType.Password ||
                (_passwordInput.contentType == TMP_InputField.ContentType.Custom && _passwordInput.inputType == TMP_InputField.InputType.Password))
            {
                _passwordStatus.ChangeVisibility();
            }
            PickPassword();
        }

        /// <summary>
        /// Called by Suggested_Name_Button. Suggested names sit in the controller's accepted list,
        /// so PickName approves them without a server request unless they are also occupied.
        /// </summary>
        public void SelectName(string nameText)
        {
            _nameInput.text = nameText;
            PickName();

            _usernameMessagesView.Hide();
        }

        #endregion

        /// <summary>
        /// Applies the controller's name checks to the field text. A refusal shows its message in
        /// the username panel.
        /// </summary>
        public void PickName()
        {
            Input_Availability availabilityObject = _controller.PickName(_nameInput.text);

            if (availabilityObject == null) return;

            if (availabilityObject.Available)
            {
                _nameStatus.InputSuccess();
                return;
            }

            _nameStatus.InputError();
            _usernameMessagesView.ShowMessage(availabilityObject.Message);
        }

        /// <summary>
        /// Returns whether the controller accepted the password, which CreateAccount uses to decide
        /// whether to send the registration.
        /// </summary>
        public bool PickPassword()
        {
            Input_Availability availabilityObject = _controller.PickPassword(_passwordInput.text);

            if (availabilityObject.Available)
            {
                _passwordStatus.InputSuccess();
                return true;
            }
            else
            {
                _passwordStatus.InputError();
                _passwordMessagesView.ShowMessage(availabilityObject.Message);
                return false;
            }
        }

        /// <summary>
        /// Opens the terms page in the external browser.
        /// </summary>
        public void TermsOfUse()
        {
            Application.OpenURL("http://www.kidsgame.example/html/terms.html");
        }

        #region initialization

        /// <summary>
        /// Disconnects through Get.Disconnect, clears both fields and resets the name status before
        /// activating, which also runs OnEnable.
        /// </summary>
        public void Show()
        {
            _fill.color = Colors.HexToColor("990100");
            _fill.color = new Color(_fill.color.r, _fill.color.g, _fill.color.b, 0.5f);
            Get.Disconnect();
            _passwordInput.text = string.Empty;
            _nameInput.text = string.Empty;
            gameObject.SetActive(true);
            _nameStatus.InputReset();
        }

        /// <summary>
        /// Returns to the username panel so the next Show starts at step one. Deactivating runs
        /// OnDisable, which unsubscribes from replies.
        /// </summary>
        public void Hide()
        {
            ResetParams();
            _usernamePanel.SetActive(true);
            _passwordPanel.SetActive(false);
            gameObject.SetActive(false);
        }

        private IEnumerator HideNow()
        {
            // Wait till the end of frame before disabling the view.
            yield return new WaitForEndOfFrame();
            gameObject.SetActive(false);
        }

        #endregion
    }

}
