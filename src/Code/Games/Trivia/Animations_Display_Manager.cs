using Assets.Code.Managers;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Code.Games.Trivia
{
    /// <summary>
    /// Plays the sounds that the players' avatar animations ask for through their events, as
    /// Emojies_Display_Manager does for the emojis.
    /// </summary>
    public class Animations_Display_Manager : MonoBehaviour
    {
        /// <summary>
        /// Loads a clip by the event's name from the Trivia animation sounds folder and plays it
        /// once the load completes.
        /// </summary>
        public void PlaySound(string soundName, bool unloadData)
        {
            var asyncHandle = Addressables.LoadAssetAsync<AudioClip>("Assets/Sounds/Trivia/Animations/" + soundName + ".ogg");

            asyncHandle.Completed += (handle) =>
            {
                Sound_Manager.Instance.PlaySound(handle.Result, unloadData: unloadData);
            };
        }
    }
}
