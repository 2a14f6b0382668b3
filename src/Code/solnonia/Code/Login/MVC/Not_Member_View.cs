/*
 * Screen for players who are not members. CountdownEnded replaces the description and hides the
 * time-left container, BuySubscription calls Common.Subscribe with "preLaunch", and Show and Hide
 * switch this object on and off.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.solnonia.Code.Login.MVC
{
    public class Not_Member_View : MonoBehaviour, UI_Behaviour
    {
        [SerializeField] private RTLTextMeshPro _description;
        [SerializeField] private RTLTextMeshPro _openNonMembers;
        [SerializeField] private GameObject _timeLeftContainer;

        private int _days;

        public void SetupMemberName(string username, int seconds)
        {
        
        }

        public void CountdownEnded()
        {
            // Only the description and the time-left container change; _openNonMembers is left as
            // it was.
            _description.text = "האפליקציה פתוחה לכולם! התחברו שוב בכדי להשתמש במיקטוק";
            _timeLeftContainer.SetActive(false); 
        }

        public void BuySubscription()
        {
            Common.Subscribe("preLaunch");
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
