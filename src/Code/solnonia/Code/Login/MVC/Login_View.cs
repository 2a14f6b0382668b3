/*
 * Unity view for the username and password form, driving Login_Controller and reporting to an
 * ILoginMain owner. Construct must be called before Connect runs or a reply arrives, because both
 * use these references directly. Connect asks the controller to check and send, then shows a
 * spinner, disables the button and starts a 7-second timeout. While the view is enabled,
 * Extension_Responder routes the "login_res" reply here, which restores the button and either
 * shows an error or plays the success sound, unloads the owner and hides the form.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.Network;
using Code.solnonia.Code.Login;
using Code.solnonia.Code.Network;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Code.solnonia.Code.Login.MVC
{
    public class Login_View : MonoBehaviour, UI_Behaviour, IResponse_Handler
    {
        [SerializeField] private Button _backButton;
        [SerializeField] private TMP_InputField _usernameInput;
        [SerializeField] private TMP_InputField _passwordInput;
        [SerializeField] private Input_Status_View_Base _usernameStatus;
        [SerializeField] private Input_Status_Password_View _passwordStatus;
        [SerializeField] private Messages_Panel_View _messagesView;
        [SerializeField] private GameObject _loginContainer;
        [SerializeField] private Button _connectButton;
        [SerializeField] private GameObject _connectLoading;
        [SerializeField] private GameObject _connectText;
        [SerializeField] private AudioClip _success;
        [SerializeField] private AudioClip _failure;
        /// <summary>
        /// Set by Construct; receives the Loading, Unload and ReturnToMainScreen calls.
        /// </summary>
        ILoginMain _loginManager;
        Login_Controller _controller;
        public Login_Controller Controller { get => _controller; }

        private Dictionary<string, System.Action<object>> _responseHandlers;
        public Dictionary<string, System.Action<object>> ResponseHandlers
        {
            get { return _responseHandlers; }
            set { _responseHandlers = value; }
        }

        public void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, System.Action<object>>()
            {
                {"login_res", LoginResolutionCommand},
            };
        }

        /// <summary>
        /// Restores the connect button after 7 seconds even if no reply comes; a reply restores it
        /// sooner and does not stop this coroutine.
        /// </summary>
        IEnumerator ButtonTimeOut()
        {
            yield return new WaitForSeconds(7);
            _connectButton.interactable = true;
            _connectLoading.SetActive(false);
            _connectText.SetActive(true);
        }

        private void LoginResolutionCommand(System.Object obj)
        {
            // The button is restored first, whatever the outcome.
            _connectButton.interactable = true;
            _connectLoading.SetActive(false);
            _connectText.SetActive(true);

            var connection = _controller.LoginResolutionCommand(obj);
            if (connection.Status != Connection_Status.Success)
            {
                // On failure the owner is unloaded after a 3-second delay, while the message,
                // field highlighting and failure sound happen at once.
                StartCoroutine(DelayLoadingUnload());
                _messagesView.ShowMessage(connection.Message);
                // Only Incorrect marks both fields; other failures just show the message.
                if (connection.Status == Connection_Status.Incorrect)
                {
                    _usernameStatus.InputError();
                    _passwordStatus.InputError();
                }

                Mono_Singleton<Sound_Manager>.Instance.PlaySound(_failure);
                return;
            }
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_success);
            // Success: the owner unloads at once, both fields show success, then the form hides.
            _loginManager.Unload();
            _usernameStatus.InputSuccess();
            _passwordStatus.InputSuccess();
            Hide();
        }

        IEnumerator DelayLoadingUnload()
        {
            yield return new WaitForSeconds(3);
            _loginManager.Unload();
        }

        public void SubscribeToResponses()
        {
            Extension_Responder.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Extension_Responder.Instance.Unsubscribe(this);
        }
        
        public void OnEnable()
        {
            // Activates the grandparent of the back button, registers the login_res handler and
            // points the back button at ReturnToMainScreen.
            _backButton.transform.parent.parent.gameObject.SetActive(true);
            InitializeHandlers();
            SubscribeToResponses();
            SetNewBackEvent(ReturnToMainScreen);
            // Focus waits until the end of the frame, after the object has become active.
            StartCoroutine(FocusOnUsernameInputfield());

        }

        public void OnDisable()
        {
            UnsubscribeFromResponses();
        }

        public void Construct(ILoginMain loginManager, Login_Controller controller)
        {
            _loginManager = loginManager;
            _controller = controller;
            
        }

        /// <summary>
        /// Clears both fields and the message before handing control back to the owner.
        /// </summary>
        public void ReturnToMainScreen()
        {
            _usernameInput.text = string.Empty;
            _passwordInput.text = string.Empty;
            _messagesView.Hide();
            _loginManager.ReturnToMainScreen();
            Hide();
        }

        IEnumerator FocusOnUsernameInputfield()
        {
            yield return new WaitForEndOfFrame();
            _usernameInput.ActivateInputField();
            _usernameInput.Select();
            // Puts the caret after any text already there, such as a name filled in by
            // SavedUserNoPassword.
            _usernameInput.MoveToEndOfLine(false, true);
        }

        public void ReturnToConnectScreen()
        {
            _loginContainer.SetActive(true);
        }

        /// <summary>
        /// Gives the password field its normal look and the username field its unselected look.
        /// </summary>
        public void ChangeFocusToPasswordInput()
        {
            _passwordStatus.InputNormal();
            _usernameStatus.InputUnselected();
        }

        public void RequestRecoveryMethods()
        {
            Application.OpenURL("https://www.playworld.example/jsp/users/recoverPWD.jsp?source=app_york_pwd");
        }

        private void ResetParams()
        {
            HideMessages();
        }

        public void ContantCustomerService()
        {
            // Opens the support page in the browser with the current username added to the query
            // string.
            Application.OpenURL("https://www.playworld.example/jsp/help/contact_techincal.jsp?tem=pwd&userName=" + _usernameInput.text);
        }

        public void Connect()
        {
            // A null result means both fields were empty, so nothing is shown.
            var success = _controller.Connect(_usernameInput, _passwordInput);
            if (success == null)
                return;
            //Do nothing cause username and password are empty
            if (success.Status == Connection_Status.Password_Error)
                _passwordStatus.InputError();
            else if (success.Status == Connection_Status.Username_Error)
                _usernameStatus.InputError();

            // Only Success starts the loading state; every other status, including field errors
            // already highlighted above, shows its message.
            if (success.Status == Connection_Status.Success)
            {
                _connectLoading.SetActive(true);
                _connectText.SetActive(false);
                _connectButton.interactable = false;
                StartCoroutine(ButtonTimeOut());
                _loginManager.Loading();
            }
            else
            {
                _messagesView.ShowMessage(success.Message);
            }
        }

        public void SetNewBackEvent(UnityAction action)
        {
            // All listeners are removed first, so the back button runs only the latest action.
            _backButton.onClick.RemoveAllListeners();
            _backButton.onClick.AddListener(action);
        }

        /// <summary>
        /// Fills in a saved username with an empty password and shows the form; unlike Show, it
        /// keeps the username.
        /// </summary>
        public void SavedUserNoPassword(string username)
        {
            _usernameInput.text = username;
            _passwordInput.text = string.Empty;
            ShowAndSaveUsername();
        }

        /// <summary>
        /// Clears both fields before activation, so OnEnable focuses an empty username field.
        /// </summary>
        public void Show()
        {
            _passwordInput.text = string.Empty;
            _usernameInput.text = string.Empty;
            gameObject.SetActive(true);
        }

        public void HideMessages()
        {
            _messagesView.Hide();
        }

        /// <summary>
        /// Hides messages at once but deactivates the object only at the end of the frame, and only
        /// when it is active in the hierarchy, since a coroutine cannot start on an inactive
        /// object.
        /// </summary>
        public void Hide()
        {
            ResetParams();
            if (gameObject.activeInHierarchy)
                StartCoroutine(HideNow());
        }

        IEnumerator HideNow()
        {
            yield return new WaitForEndOfFrame();
            gameObject.SetActive(false);
        }

        public void ShowAndSaveUsername()
        {
            _passwordInput.text = string.Empty;
            gameObject.SetActive(true);
        }
    }
}
