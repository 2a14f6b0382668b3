using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI.Prompts;
using LitJson;
using UnityEngine;

namespace Assets.Code.UI
{
    public partial class Server_Error_Manager
    {
        /// <summary>
        /// A "popup" response from the server: its message ("msg") in the server error prompt.
        /// </summary>
        private void PopupRecieved(object jsonDataObject)
        {
            var jsonData = jsonDataObject as JsonData;
            if (jsonData == null || jsonData["msg"] == null)
            {
                Debug.LogError("Server_Error_Manager > PopupRecieved > no message");
                return;
            }
            var message = (string)jsonData["msg"];
            UI_Manager.Instance.GetPrompt<Prompt_Server_Exception>(n => n.Setup(message));
        }
    }
}
