/*
 * Destroys this component's own game object when DestroyMe is called.
 */
using UnityEngine;


namespace Code.UI.Chats
{
    public class Chat_Explanation_View : MonoBehaviour
    {
        public void DestroyMe()
        {
            Destroy(gameObject);
        }
    }
}
