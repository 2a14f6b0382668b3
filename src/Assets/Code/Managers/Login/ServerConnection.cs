/*
 * Picks a server environment at startup, then runs the connect sequence: check internet access,
 * load the servers XML, load settings, and then either demand an app update or start a connection
 * with retry. Connection success and failure arrive as events from Network.Comm, which this
 * component hears only while it is enabled. Success moves the scene to login. Failure shows a
 * retry prompt that restarts the sequence after a one-second wait.
 */
using Assets.Code.Auxiliary;
using Assets.Code.UI.Prompts;
using Code.Auxiliary;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Assets.Code.Auxiliary.Server_Request_Mediator;

namespace Assets.Code.Managers.Login {
    class ServerConnection : MonoBehaviour, UI_Behaviour {
        [SerializeField] Init _init;
        [SerializeField] bool _selmetoVersion;
        GameObject _splashObject;
        [SerializeField] Connection_Source _production;
        [SerializeField] GameObject _connections;
        bool _xmlLoaded;
        UI_Behaviour _uiImplementation;

        /// <summary>
        /// Release builds always use Production and hide the _connections panel. Debug builds
        /// either show that panel and start no connection here (when _selmetoVersion is set) or go
        /// straight to Development.
        /// </summary>
        void Start() {
            if (Debug.isDebugBuild) {
                if(_selmetoVersion) {
                    _connections.SetActive(true);
                } else {
                    SetDevelopment();
                }
            } else {
                _connections.SetActive(false);
                SetProduction();
            }          
        }        

        public void DestroySelf() {
            Destroy(gameObject);
        }

        /// <summary>
        /// Each Set method writes the global CONNECTION_SOURCE first and then runs the same connect
        /// sequence, so the source is already set before any loading starts.
        /// </summary>
        public void SetProduction() {
            Globals.General.CONNECTION_SOURCE = Connection_Source.Production;
            ConnectoToSFS();
        }
        public void SetDevelopment() {            
            Globals.General.CONNECTION_SOURCE = Connection_Source.Development;
            ConnectoToSFS();
        }

        public void SetSelmeto() {
            Globals.General.CONNECTION_SOURCE = Connection_Source.Selmeto;
            ConnectoToSFS();
        }
        #region Connection


        /// <summary>
        /// Subscribing in OnEnable and unsubscribing in OnDisable ties the handlers to the object's
        /// active state, so Hide, which deactivates the object, also stops it reacting to
        /// connection events.
        /// </summary>
        void OnEnable() {
            Network.Comm.Get.OnConnectionEvent += ConnectionSuccess;
            Network.Comm.Get.OnConnectionFailed += ConnectionFailed;
        }
        void OnDisable() {
            Network.Comm.Get.OnConnectionEvent -= ConnectionSuccess;
            Network.Comm.Get.OnConnectionFailed -= ConnectionFailed;
        }
        /// <summary>
        /// Defers the switch to the login scene through Executor's empty-queue hook instead of
        /// switching inside the event callback.
        /// </summary>
        void ConnectionSuccess() {
            Executor.ExecutionQueueEmpty.Enqueue(() => ShowLogin());
        }

        void ShowLogin() {
            Object_Mapper.FindObjectOfType<Scene_Traversal>().SwitchToLogin();
        }
        void ConnectionFailed() {
            Executor.QueueExecution(FailedLoginToServer);
        }
        #endregion

        IEnumerator MoveToLobby() {
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
            yield return new WaitForSeconds(0.5f);
            Object_Mapper.FindObjectOfType<Scene_Traversal>().GoTo("l", true, true, true, null);
        }

        IEnumerator ShowSplashScreen(int seconds) {
            yield return new WaitForSeconds(seconds);
        }


        IEnumerator Connect(int seconds) {
            yield return new WaitForSeconds(seconds);
            Executor.QueueExecution(Connect);
        }

        IEnumerator FakeLoading() {
            yield return new WaitForSeconds(1);
            ConnectoToSFS();
        }


        #region Connection to SFS    
        /// <summary>
        /// Every attempt starts here, retries included; with no internet access it skips loading
        /// and goes straight to the failure prompt.
        /// </summary>
        void ConnectoToSFS() {
            if(Object_Mapper.FindObjectOfType<Internet_Connectivity>().CheckInternetAvailability()) {
                _init.LoadServersXML(ServersLoaded);
            } else {
                Executor.QueueExecution(FailedLoginToServer);
            }
        }

        /// <summary>
        /// Loading is chained by callbacks: the servers XML first, then settings, then
        /// SettingsLoaded decides whether to connect.
        /// </summary>
        void ServersLoaded() {
            _init.LoadSettings(SettingsLoaded);
        }

        /// <summary>
        /// When Game_Manager reports ForceUpdate, no connection is attempted and only the update
        /// prompt is queued; otherwise Connect(0) waits zero seconds and then queues Connect
        /// through Executor.
        /// </summary>
        void SettingsLoaded() {
            if(Object_Mapper.FindObjectOfType<Game_Manager>().ForceUpdate) {
                Executor.QueueExecution(ForceToDownloadNewVersion);
            } else {
                StartCoroutine(Connect(0));
            }
        }
        /// <summary>
        /// Hands Network.Comm.Get.Connect to Server_Request_Mediator's retry wrapper; the outcome
        /// comes back through the events subscribed in OnEnable.
        /// </summary>
        void Connect() {
            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().InvokeMethodRetry(Network.Comm.Get.Connect, false);
        }

        IEnumerator ConnectionTimeout() {
            yield return new WaitForSeconds(6);
            Network.Comm.Get.Timeout();
            yield return new WaitForSeconds(16);
            Network.Comm.Get.CreateNewClient();
            Connect();
        }

        /// <summary>
        /// Retry path: it is queued on Executor's empty-queue hook, then FakeLoading waits one
        /// second and reruns ConnectoToSFS from the internet check.
        /// </summary>
        void ReconnectToSFS() {
            Executor.ExecutionQueueEmpty.Enqueue(() =>StartCoroutine(FakeLoading()));
        }

        /// <summary>
        /// Re-checks connectivity to choose the message: a server-problem text if internet is
        /// available, a check-your-WiFi text if not. The mediator's timeout is stopped before the
        /// prompt appears, and ReconnectToSFS is passed as both prompt callbacks, so either
        /// response retries.
        /// </summary>
        void FailedLoginToServer() {
            string message;
            if(Object_Mapper.FindObjectOfType<Internet_Connectivity>().CheckInternetAvailability() == true) {
                message = "ישנה בעיה בשרת, נסו שנית מאוחר יותר";
            } else {
                message = "או או.. לא קולטים אתכם \n בדקו את החיבור שלכם ל- WIFI ";
            }

            Object_Mapper.FindObjectOfType<Server_Request_Mediator>().StopTimeout();
           UI_Manager.Instance.GetPrompt<Prompt_Accept>((n) =>n.Setup(message, ReconnectToSFS, ReconnectToSFS, "נסו שוב", false, false));
        }

        /// <summary>
        /// Shows Prompt_Update_Version with no retry callback, so the connect sequence ends here.
        /// </summary>
        void ForceToDownloadNewVersion() {
            UI_Manager.Instance.GetPrompt<Prompt_Update_Version>((n) => n.Setup());            
        }
        #endregion

        public void Show() {
            gameObject.SetActive(true);
        }

        public void Hide() {
            gameObject.SetActive(false);
        }
    }
}
