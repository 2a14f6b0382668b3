/*
 * Handles a logout response by showing a Hebrew prompt whose accept and close actions both run the
 * supplied callback.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI.Prompts;
using Code.Auxiliary;
using Code.Managers;
using LitJson;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.UI.Disconnections
{
    public class Logged_Out
    {
        public void UserLoggedOut(object jsonDataObject, UnityAction actionAfterLogout)
        {
            // Any parameter that is not JsonData is logged as an error, and the method returns.
            if (!(jsonDataObject is JsonData message))
            {
                Debug.LogError(" >> Internet_Connection_Agent >> ServerRestart >> Wrong parameter type!");
                return;
            }

            // The prompt appears only when the "platform" entry is non-null. Otherwise
            // actionAfterLogout is never called.
            if (message["platform"] != null)
            {
                UI_Manager.Instance.GetPrompt<Prompt_Accept>(n => n.Setup("נותקת מהמשחק עקב חיבור ממכשיר אחר", actionAfterLogout, actionAfterLogout, "אישור"));
            }
        }
    }
}
