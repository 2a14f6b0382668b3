/*
 * Clears this canvas's children through two transform extension methods, one for messages and one
 * for notifications.
 */
using Assets.Code.Auxiliary;
using UnityEngine;

namespace Assets.Code.UI
{
    public class Main_Canvas : MonoBehaviour
    {
        public void RemoveAllMessages()
        {
            gameObject.transform.DestroyChildren();
        }
        
        public void RemoveAllInvites()
        {
            gameObject.transform.DestroyChildrenNotifications();
        }
    }
}
