/*
 * Keeps registered VW_User views in step with server changes to user variables. Each Comm update
 * is packed into an object array and passed to Executor.QueueExecution. UpdateUserVariables later
 * unpacks it, applies any rank change to the local player and forwards the variables to the
 * matching view. The class also registers with Extension_Responder with an empty handler table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Globals;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Network;
using Assets.Code.Player;
using Assets.Code.Tweens;
using SmartFoxClientAPI.Data;
using UnityEngine;

namespace Assets.Code.Managers
{
    [DisallowMultipleComponent]
    public class User_Variables_Updater : MonoBehaviour, IResponse_Handler
    {
        /// <summary>
        /// Holds the views added through AddUser, each at most once; only these views receive
        /// variable updates.
        /// </summary>
        private readonly List<VW_User> _users = new List<VW_User>();

        public Dictionary<string, Action<object>> ResponseHandlers { get; set; }

        private void OnEnable()
        {
            // InitializeHandlers runs before SubscribeToResponses, so ResponseHandlers is set
            // before the instance is passed to Extension_Responder. Each enable replaces the table
            // with a new empty dictionary.
            Comm.Get.OnUserVariablesUpdateEvent += QueueVariablesUpdate;
            InitializeHandlers();
            SubscribeToResponses();
        }

        private void OnDisable()
        {
            Comm.Get.OnUserVariablesUpdateEvent -= QueueVariablesUpdate;
            UnsubscribeFromResponses();
        }

        private void QueueVariablesUpdate(User user, Hashtable variables)
        {
            // UpdateUserVariables expects the user at index 0 and the variables at index 1 of this
            // two-element array.
            object[] parameters = { user, variables };
            Executor.QueueExecution(UpdateUserVariables, parameters);
        }

        private void UpdateUserVariables(object parameters)
        {
            // Unpack the parameters
            var paramArray = parameters as object[];

            // Validate the parameters
            if (paramArray == null || paramArray.Length != 2)
            {
                Debug.LogError($"{DateTime.UtcNow} > User Variables Updater > UpdateUserVariables > Wrong parameter type!");
                return;
            }

            var user = paramArray[0] as User;
            var variables = paramArray[1] as Hashtable;

            // Validate the unpacked values
            if (user == null || variables == null)
            {
                Debug.LogError($"Parameter mismatch! User = {user} | Variables = {variables}");
                return;
            }

            // Handle rank change before anything else
            if (variables["r"] != null)
            {
                // Update own rank to display
                if (Text.IsThisMe(user.GetName()))
                {
                    Assets.Code.Auxiliary.Globals.Player.Myself.SetNewRank(user.GetVariable("r"));
                }
            }

            // Rendering of the user variables
            foreach (var user2 in _users)
            {
                // Only the first view bound to this User receives the variables. A user without a
                // registered view gets only the rank step above.
                if (user2.SfsUser == user)
                {
                    user2.UserVariablesUpdated(variables);
                    break;
                }
            }
        }

        public void InitializeHandlers()
        {
            ResponseHandlers = new Dictionary<string, Action<object>>();
        }

        public void SubscribeToResponses()
        {
            Extension_Responder.Instance.Subscribe(this);
        }

        public void UnsubscribeFromResponses()
        {
            Extension_Responder.Instance.Unsubscribe(this);
        }

        public void AddUser(VW_User user)
        {
            if (_users.Contains(user))
            {
                return;
            }

            _users.Add(user);
        }
    }
}
