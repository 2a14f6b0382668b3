/*
 * Draws a developer overlay with Unity's immediate-mode GUI, rebuilt on every OnGUI call, where
 * two buttons toggle a diagnostics panel and a log viewer. The panel shows screen size, a RAM
 * figure sampled on a timer, the active scene, the connection host and port, SmartFox client and
 * room details, and a switch that forwards a deny-requests flag to Comm. The log viewer lists
 * General.LOG newest first and can pause logging, clear the list or copy it to the clipboard.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Assets.Code.Auxiliary.Globals;
using Assets.Code.Network;

namespace Assets.Code.UI
{
    public class Debug_UI : MonoBehaviour
    {
        [SerializeField] private float _pollInterval = 1.0f;
        long _ram;
        bool _display;
        bool _log;
        bool _denyRequests;

        [SerializeField] GUIStyle _myStyle;
        public Vector2 scrollPosition;
        
        // Use this for initialization
        void Start()
        {
            // Samples memory every _pollInterval seconds, first after one interval, rather than on
            // every frame.
            InvokeRepeating("UpdateRAM", _pollInterval, _pollInterval);
        }

        void UpdateRAM()
        {
            // Managed heap size in bytes, read without forcing a collection.
            _ram = GC.GetTotalMemory(false);
        }

        void OnGUI()
        {
            if (GUILayout.Button("toggle"))
                _display = !_display;

            if (GUILayout.Button("Log"))
                _log = !_log;

            if (_display)
            {
                GUILayout.Box("Resolution: " + Screen.width + "x" + Screen.height + "");
                // Integer division truncates, so 5,767,168 bytes shows as 5MB.
                GUILayout.Box("RAM: " + (_ram / 1024 / 1024) + "MB");
                GUILayout.Box("Level: " + SceneManager.GetActiveScene().name);

                GUILayout.Box("Host: " + Comm.InitialHost);
                GUILayout.Box("Port: " + Comm.InitialPort);

                var sock = Comm.Get.Client;
                if (sock != null)
                {
                    GUILayout.Box("SFS connected = " + sock.IsConnected());
                    GUILayout.Box("SFS version = " + sock.GetVersion());
                }

                var room = Comm.Get.CurrentRoom;
                if (room != null)
                {
                    GUILayout.Box(room.GetName() + " (" + room.GetId() + ")");
                    GUILayout.Box("Users = " + room.GetUserCount() + "");
                    GUILayout.Box("Game? " + room.IsGame());
                    GUILayout.Box("Limbo? " + room.IsLimbo());
                }

                // The local flag starts false whatever Comm holds, so the first press sets
                // Comm.Get.DenyRequests to true.
                if (GUILayout.Button("Deny Requests"))
                {
                    _denyRequests = !_denyRequests;
                    Comm.Get.DenyRequests = _denyRequests;
                }

                GUILayout.Box("Denied Requests =" + _denyRequests.ToString());
            }

            if (_log)
            {
                GUI.skin.scrollView = _myStyle;
                // The height leaves 130 pixels of screen height for the buttons drawn after the
                // scroll view.
                scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(Screen.width), GUILayout.Height(Screen.height - 130));

                // Walks the list backwards so the newest entry is drawn first.
                for (int i = General.LOG.Count - 1; i >= 0; i--)
                {
                    GUILayout.Label(General.LOG[i]);
                }
                GUILayout.EndScrollView();

                if (GUILayout.Button(General.ENABLE_LOG ? "Stop" : "Start"))
                {
                    General.ENABLE_LOG = !General.ENABLE_LOG;
                }

                if (GUILayout.Button("Clear"))
                {
                    General.LOG.Clear();
                }

                if (GUILayout.Button("Copy To Clipboard"))
                {
                    GUIUtility.systemCopyBuffer = CopyToClipboard();
                }
            }
        }

        /// <summary>
        /// Builds the text in the same newest-first order, one entry per line. It starts from null,
        /// which string concatenation treats as empty, so an empty log returns null.
        /// </summary>
        private string CopyToClipboard()
        {
            string log = null;
            for (int i = General.LOG.Count - 1; i >= 0; i--)
            {
                log += General.LOG[i] + "\n";
            }

            return log;
        }
    }
}
