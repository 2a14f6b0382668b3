/*
 * Turns uncaught exceptions from Unity's log stream, and reports raised explicitly by other code,
 * into one table of scene, build version, device details and error text, and sends it off.
 * HandleUnityLog and SendInitiatedReportForObservation each store a Custom_Exception in the shared
 * _exception field and then call SendReport, which reads that field and clears it at the end. When
 * a room is active the table goes out as a "multi_error" extension through Comm; otherwise it is
 * posted as an HTTP form. A two-second gate drops reports that arrive too soon after the last one,
 * and a per-connection list keeps each throwing method from being reported twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Assets.Code.Network;
using SmartFoxClientAPI.Data;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Code.Auxiliary;

namespace Assets.Code.Auxiliary
{
    public class Exceptions_Handler : Mono_Singleton<Exceptions_Handler> 
    {
        /// <summary>
        /// Set once a "download a sound file" error has gone out through the extension path. From
        /// then on such errors are dropped for the life of this component.
        /// </summary>
        private bool _oncePerSession;

        private string _lastRequest;
        private string _lastResponse;
        private Custom_Exception _exception;

        private const string APACHE_SERVER = "http://XXX/servlet/com.dic.vw.site.servletLogErrorApp";

        /// <summary>
        /// Method names already reported. Clean empties it when the connection is lost, so each
        /// method can report once more after reconnecting.
        /// </summary>
        private List<string>  _exceptionsList = new List<string>();

        /// <summary>
        /// False for two seconds after each report is sent. Reports arriving in that window are
        /// discarded, not queued.
        /// </summary>
        private bool _allow = true;
        void OnEnable()
        {
            Application.logMessageReceived += HandleUnityLog;
            Comm.Get.OnConnectionLostEvent += Clean;
        }

        void OnDisable()
        {
            Application.logMessageReceived -= HandleUnityLog;
            Comm.Get.OnConnectionLostEvent -= Clean;
        }

        private void Clean()
        {
            _exceptionsList.Clear();
        }
        
        private void HandleUnityLog(string condition, string stacktrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                var fullstack = stacktrace;
                // Cuts the trace at its first "UnityEngine" text, matched in any case. A match at
                // index 0, or no match at all, keeps the whole trace.
                var indexEnd = stacktrace.IndexOf("UnityEngine", StringComparison.OrdinalIgnoreCase);
                if (indexEnd > 0)
                    fullstack = stacktrace.Substring(0, indexEnd);
                
                // Takes the first space-separated token and keeps its last dotted part. For
                // example, "Game.Shop.Buy (System.Int32)" gives "Buy". An empty trace gives an
                // empty method name.
                string[] stack = fullstack.Split(new [] { ' ' })[0].Split(new []{'.'});
                string method = stack[stack.Length - 1];
                
                // Duplicates are judged by method name alone, so same-named methods in different
                // classes share one report.
                if(_exceptionsList.Find(n => Equals(n, method)) != null)return;
                _exceptionsList.Add(method);
                _exception = new Custom_Exception(fullstack, condition, method, Error_Type.Exception);
                // No error text is passed, so SendReport fills "err" from this exception's stack
                // trace.
                SendReport(_exception.Type,severityLevel: Exception_Severity_Level.Low);
            }   
        }

        public void SendInitiatedReportForObservation(string className,string methodName,string message,object classObject)
        {           
            _exception = new Custom_Exception(className, methodName, methodName,Error_Type.Initiated);
            // The built message becomes "err" and so replaces any stack trace. High severity adds
            // no "errLevel", because only Severe does.
            SendReport(Error_Type.Initiated, "class: " + classObject + ";  message:" + message+ "; current client room: " + SceneManager.GetActiveScene().name,
                severityLevel: Exception_Severity_Level.High);
        }
        
        public void SendReport(Error_Type type, string myError = null, Exception_Severity_Level severityLevel = Exception_Severity_Level.Low)
        {
            if (!_allow)return;
            if (myError != null && myError.Contains("download a sound file") && _oncePerSession) return;
            // The gate closes here but this call still goes through. Only later calls within two
            // seconds are dropped.
            StartCoroutine(DelayNextErrorSend());

            var vars = new Hashtable
            {
                {"request", _lastRequest ?? "Exception On Scene:" + SceneManager.GetActiveScene().name},
                {"response", _lastResponse ?? "Exception On Scene:" + SceneManager.GetActiveScene().name},
                {"ver", Application.version},
                {"type", GetErrorType(type)},
                {"platform", 3},
                {"device_model", SystemInfo.deviceModel},
                {"device_type", SystemInfo.deviceType},
                {"device_name", SystemInfo.deviceName},
                {"device_uid", SystemInfo.deviceUniqueIdentifier},
                {"device_os", SystemInfo.operatingSystem},
                {"device_ram", SystemInfo.systemMemorySize},
                {"device_processor", SystemInfo.processorCount + " Cores, " + SystemInfo.processorType},
                {"device_res", Screen.currentResolution.width + "X" + Screen.currentResolution.height},
                {
                    "device_graphics",
                    SystemInfo.graphicsDeviceName + "," + SystemInfo.graphicsDeviceVendor + "," +
                    SystemInfo.graphicsMemorySize + "," + SystemInfo.maxTextureSize
                }
            };
            if (severityLevel == Exception_Severity_Level.Severe)
                vars.Add("errLevel", "SEVERE");

            if (myError != null)
                vars.Add("err", SanitizeError(myError));

            // An explicit error text wins over the stored stack trace. Without a stored exception,
            // "method" and "condition" read "Initiated Exception".
            if (_exception != null)
            {
                if(!vars.ContainsKey("err"))vars.Add("err", _exception.Stacktrace);
                vars.Add("method", _exception.Method);
                vars.Add("condition", _exception.Condition);
            }
            else
            {
                vars.Add("method", "Initiated Exception");
                vars.Add("condition", "Initiated Exception");
            }
        
            // Having no connection, or having a connection but no active room, both send the
            // report over HTTP instead.
            if (!Comm.Get.IsConnected() || Comm.Get.Client.GetActiveRoom() == null)
            {
                // Replaces the whole-word XXX token, in any case, with the value of
                // Util.Internet.GetHost().
                var url = Regex.Replace(APACHE_SERVER, @"\bXXX\b", Util.Internet.GetHost(),
                    RegexOptions.IgnoreCase);
                StartCoroutine(SendExceptionToApache(url, vars));
            }
            else
            {
 
                Comm.Get.SendExtension("multi_error", vars);
              
                // The flag is set only on this path, so sound-download errors sent over HTTP can
                // still repeat.
                if (myError != null && myError.Contains("download a sound file"))
                    _oncePerSession = true;
            
            }
            // Clears the field so that a later call without a fresh exception falls to the
            // "Initiated Exception" branch.
            _exception = null;
        }

        private string SanitizeError(string myError)
        {
            // Keeps at most the first 1000 characters. For example, a 1500-character message is
            // cut to 1000.
            if (myError.Length > 1000)
            {
                return myError.Substring(0,1000);
            }

            return myError;
        }

        /// <summary>
        /// WaitForSeconds counts scaled game time, so the gate stays closed while Time.timeScale is
        /// zero.
        /// </summary>
        private IEnumerator DelayNextErrorSend()
        {
            _allow = false;
            yield return new WaitForSeconds(2);
            _allow = true;
        }

        public void SendEmail(string emails = "bugs@reports.example", string subject = "Bug Report", string content = null)
        {

        // Works only in debug builds. LogError is not LogType.Exception, so logging the content
        // does not loop back into HandleUnityLog.
        if (!Debug.isDebugBuild) return;
            Debug.LogError(content);
            

            var vars = new Hashtable{
                {"email", emails},
                {"subject", subject},
                {"content", content}
            };
        
            Comm.Get.SendExtension("us_sendEmail", vars);
        }

        private IEnumerator SendExceptionToApache(string url, Hashtable vars)
        {
            WWWForm form = new WWWForm();
            // Each key and value is sent as its ToString text.
            foreach (DictionaryEntry var in vars)
            {
                form.AddField(var.Key.ToString(), var.Value.ToString());
            }
            UnityWebRequest www = UnityWebRequest.Post(url, form);
            yield return www.SendWebRequest();
            // A failed post is only logged. It is not retried.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
        }

        private string GetErrorType(Error_Type type)
        {
            // Any enum value not listed here maps to "Unknown".
            switch (type)
            {
                case Error_Type.Exception:
                    return "Exception";
                case Error_Type.Low_Memory:
                    return "Low Memory";
                case Error_Type.Initiated:
                    return "Initiated";
                default:
                    return "Unknown";
            }
        }
    }

}
