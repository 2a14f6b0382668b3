/*
 * Asks the UI_Manager singleton for the exit prompt and passes a callback that calls Setup on it.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI.Prompts;
using UnityEngine;

namespace Assets.Code.UI
{
    public class Exit_App : MonoBehaviour
    {
        public void ExitApp() {
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Exit>(n => {
                n.Setup();
            });
        }
    }
}
