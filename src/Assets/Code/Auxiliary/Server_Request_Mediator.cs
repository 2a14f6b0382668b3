using System.Collections;
using Assets.Code.Managers;
using Assets.Code.Managers.Login;
using Assets.Code.UI.Prompts;
using UnityEngine;

namespace Assets.Code.Auxiliary
{
    /// <summary>
    /// Sends a request to the server and waits for its answer: the caller stops the wait with
    /// StopTimeout once the answer arrives. A request that times out is sent again while it has
    /// tries left; a retried request that runs out of tries may open a prompt to try again.
    /// </summary>
    [DisallowMultipleComponent]
    public class Server_Request_Mediator : MonoBehaviour, IResponse_Timeout
    {
        public delegate void Request(params object[] args);

        private const int TIMEOUT_SECONDS = 10;
        private const int RETRY_TRIES = 3;
        private const string TIMEOUT_MESSAGE = "ישנה בעיה בשרת, נסו שנית מאוחר יותר";

        private Request _request;
        private object[] _args;
        private int _triesLeft;
        private bool _showPrompt;
        private Coroutine _timeout;

        /// <summary>
        /// The login page that is open, set by the page itself when it opens.
        /// </summary>
        [System.NonSerialized]
        public Login_Page _login;

        /// <summary>
        /// Sends once; a timeout neither sends again nor opens a prompt.
        /// </summary>
        public void InvokeMethod(Request request, params object[] args)
        {
            Send(request, args, 1, false);
        }

        public void InvokeMethodRetry(Request request, bool showPrompt, params object[] args)
        {
            Send(request, args, RETRY_TRIES, showPrompt);
        }

        /// <summary>
        /// For requests the game cannot go on without, such as login: sent again after every
        /// timeout until an answer stops it.
        /// </summary>
        public void InvokeMethodRetryKardinal(Request request, params object[] args)
        {
            Send(request, args, int.MaxValue, false);
        }

        public void StopTimeout()
        {
            if (_timeout != null)
            {
                StopCoroutine(_timeout);
                _timeout = null;
            }
        }

        private void Send(Request request, object[] args, int tries, bool showPrompt)
        {
            StopTimeout();
            _request = request;
            _args = args;
            _triesLeft = tries;
            _showPrompt = showPrompt;
            SendAgain();
        }

        /// <summary>
        /// The wait starts before the request is sent, so a request that is answered at once can
        /// stop it.
        /// </summary>
        private void SendAgain()
        {
            _triesLeft--;
            _timeout = StartCoroutine(ResponseTimeout(TIMEOUT_SECONDS));
            _request(_args);
        }

        public IEnumerator ResponseTimeout(int seconds)
        {
            yield return new WaitForSeconds(seconds);
            _timeout = null;

            if (_triesLeft > 0)
            {
                SendAgain();
            }
            else if (_showPrompt)
            {
                var request = _request;
                var args = _args;
                UI_Manager.Instance.GetPrompt<Prompt_Accept>(n => n.Setup(TIMEOUT_MESSAGE, () => InvokeMethodRetry(request, true, args), null, "נסו שוב", false, false));
            }
        }
    }
}
