/*
 * Plays one clip assigned in the editor as a 2D sound through the shared Sound_Manager whenever
 * ShowDetailSound is called.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using UnityEngine;

namespace Code.Games.Trivia
{
    public class End_Game_Details_Sound : MonoBehaviour
    {
        [SerializeField] private AudioClip _sound;

        public void ShowDetailSound()
        {
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_sound, is2d:true);
        }
    }
}
