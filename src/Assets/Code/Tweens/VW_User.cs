using System;
using System.Collections;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using SmartFoxClientAPI.Data;
using UnityEngine;

namespace Assets.Code.Tweens
{
    /// <summary>
    /// A user shown on screen. While enabled it is registered with User_Variables_Updater, which
    /// tells it when the server changes its user's variables.
    /// </summary>
    public class VW_User : MonoBehaviour
    {
        public User SfsUser { get; set; }

        /// <summary>
        /// The changed variables, for whatever on the view shows them.
        /// </summary>
        public event Action<Hashtable> OnUserVariablesUpdated;

        private void OnEnable()
        {
            Object_Mapper.FindObjectOfType<User_Variables_Updater>()?.AddUser(this);
        }

        public void UserVariablesUpdated(Hashtable variables)
        {
            OnUserVariablesUpdated?.Invoke(variables);
        }
    }
}
