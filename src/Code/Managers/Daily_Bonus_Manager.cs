/*
 * When enabled with a positive daily bonus, waits one second, shows Mikcash_Daily_Bonus_Prompt,
 * then zeroes the bonus.
 */
using System.Collections;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using Assets.Code.UI.Prompts;
using UnityEngine;

namespace Code.Managers
{
    public class Daily_Bonus_Manager : MonoBehaviour
    {
        private void OnEnable()
        {
            if (Globals.Player._myself._dailyBonus >0)
            {
                StartCoroutine(DelayBonusMessage());
            }
        }

        private IEnumerator DelayBonusMessage()
        {
            yield return new WaitForSeconds(1f);
            Mono_Singleton<UI_Manager>.Instance.GetPrompt<Mikcash_Daily_Bonus_Prompt>(n =>
            {
                n.Show();
            });
            // Cleared after the prompt request, so a later enable shows nothing until the bonus is
            // set again.
            Globals.Player._myself._dailyBonus = 0;
        }

        public void DoNothing()
        {
            
        }
    }
}
