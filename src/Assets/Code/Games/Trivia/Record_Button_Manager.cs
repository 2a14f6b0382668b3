/*
 * When this object is disabled, it finds every Recording_Button in the scene and removes each
 * one's recognition-failure handler through Unregister.
 */
using UnityEngine;

namespace Assets.Code.Games.Trivia
{
    public class Record_Button_Manager : MonoBehaviour
    {
        private void OnDisable()
        {
            var recordButtons = FindObjectsOfType<Recording_Button>();

            foreach (var recordButton in recordButtons)
            {
                recordButton.Unregister();
            }
        }
    }
}
