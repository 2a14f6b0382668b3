using System;
using System.Collections.Generic;
using Assets.Code.Player;

namespace Code.solnonia.Code.Cache.Users
{
    /// <summary>
    /// The logins kept on the device, newest first.
    /// </summary>
    [Serializable]
    public class Login_Details_List
    {
        public List<Login_Details> _logins;
    }
}
