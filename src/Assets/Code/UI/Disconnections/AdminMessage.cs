/*
 * Recognises admin messages that mean the player was kicked and, for those, queues a kick popup
 * through Executor.QueueExecution. MessageReceived returns true only when the text exactly matches
 * one of the three entries in _adminKickMessages.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Code.Auxiliary;
using Code.Managers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.UI.Disconnections
{
    public class AdminMessage
    {
        private const string INACTIVE = "DISCONNECT_NO_ACTIVITY";
        private const string KICK = "Admin Kick";

        private List<string> _adminKickMessages;

        /// <summary>
        /// Overwritten on every MessageReceived call, even for unmatched texts. The popup reads it
        /// when it runs, so it uses the callback from the latest call before that moment, for both
        /// its accept and close actions.
        /// </summary>
        private UnityAction _actionAfterRestart;

        public bool MessageReceived(string message, UnityAction actionAfterRestart)
        {
            _actionAfterRestart = actionAfterRestart;

            if (_adminKickMessages.Contains(message))
            {
                Executor.QueueExecution(ShowKickedPopup);
                return true;
            }
            return false;
        }

        private void ShowKickedPopup()
        {
            UI_Manager.Instance.GetPrompt<UI.Prompts.Prompt_Accept>(n => n.Setup("נותקת מהשרת עקב התנהגות בלתי הולמת", _actionAfterRestart, _actionAfterRestart, "אוקיי"));
        }

        public AdminMessage()
        {
            _adminKickMessages = new List<string> { INACTIVE, KICK, "You are being kicked!" };
        }
    }
}
