/*
 * Sets the network layer's starting host and port, taken either from method arguments or from
 * inspector input fields. It also fills in the login fields to match.
 */
using Assets.Code.Network;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class Set_Connection_Details : MonoBehaviour
    {
        [SerializeField] private InputField ipInputField;
        [SerializeField] private InputField portInputField;
        [SerializeField] private InputField usernameInputField;
        [SerializeField] private InputField passwordInputField;

        public void SetHost([NotNull] string host)
        {
            if (ipInputField == null)
            {
                // In the editor, one fixed host is replaced by a different host and also sets the
                // port to 446.
                if (host == "203.0.113.10" && Application.isEditor)
                {
                    Comm.InitialHost = "192.168.100.2";
                    Comm.InitialPort = 446;
                }
                else
                {
                    Comm.InitialHost = host;
                }
            }
            else
            {
                Comm.InitialHost = ipInputField.text;
            }

            // The login pair is chosen by matching the host argument or the typed IP against fixed
            // addresses; any other host gets the second pair.
            if (host.Equals("192.168.100.2") || (ipInputField != null && ipInputField.text.Equals("203.0.113.10")))
            {
                usernameInputField.text = "user_one";
                passwordInputField.text = "<PASSWORD_1>";
            }
            else
            {
                usernameInputField.text = "user_two";
                passwordInputField.text = "<PASSWORD_2>";
            }
        }

        public void SetPort(int port)
        {
            // When a port field exists, its text is parsed, and non-numeric text makes int.Parse
            // throw a FormatException.
            Comm.InitialPort = portInputField == null ? port : int.Parse(portInputField.text);
        }
    }
}
