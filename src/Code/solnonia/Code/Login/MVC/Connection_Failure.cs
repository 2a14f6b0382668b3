/*
 * Result object that pairs a Connection_Status with a message for the player. The status is fixed
 * when it is built, but Message stays writable so Login_Controller can replace it afterwards.
 */
using UnityEngine;

namespace Code.solnonia.Code.Login.MVC
{
    public class Connection_Failure
    {
        
        Connection_Status _status;
        string _message;

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public Connection_Failure(Connection_Status status, string message)
        {
            _status = status;
            _message = message;
        }

        public Connection_Status Status { get => _status; }
    }
}
