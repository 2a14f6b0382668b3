/*
 * Turns a server-restart message into a countdown prompt. The payload must be a LitJson JsonData
 * whose "info" field holds the seconds as a string; these go to Prompt_Restart.Setup along with
 * the follow-up action.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI.Prompts;
using Code.Auxiliary;
using LitJson;
using System;
using UnityEngine;

namespace Code.Managers
{
    public class Server_Restart
    {
        public void ServerRestart(object jsonDataObject, Action actionAfterRestart)
        {
            JsonData data = jsonDataObject as JsonData;

            // Any payload that is not JsonData is logged and ignored.
            if (data == null)
            {
                Debug.LogError(" >> Internet_Connection_Agent >> ServerRestart >> Wrong parameter type!");
                return;
            }

            if (data["info"] != null)
            {
                int seconds = int.Parse((string)data["info"]);
                Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Restart>(n => n.Setup(seconds, actionAfterRestart));
            }
        }
    }
}
