/*
 * Shows a pending-purchase popup that waits 30 seconds. Then it sets a "purchase_pending"
 * PlayerPrefs flag, shows an accept prompt with the timeout message and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI;
using Assets.Code.UI.Prompts;
using UnityEngine;

namespace Code.Store
{
    public class Purchase_Pending_Popup : MonoBehaviour
    {
        void Start()
        {
            StartCoroutine(Timeout());
        }

        public IEnumerator Timeout()
        {
            // If DestroyPopup runs before this, the coroutine stops with the object, so neither
            // the flag nor the prompt appears.
            yield return new WaitForSeconds(30f);
            PlayerPrefs.SetString("purchase_pending", "true");
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Prompt_Accept>(n =>
            {
                n.Setup(Globals.PURCHASE_TIMEOUT, null, null, "אישור", true, false);
            });
            DestroyPopup();
        }


        public void DestroyPopup()
        {
            Destroy(gameObject);
        }
    }
}
