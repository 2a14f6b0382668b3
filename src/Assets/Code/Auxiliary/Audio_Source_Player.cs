/*
 * Lets UI events or other scripts play an Inspector-assigned AudioSource through one public
 * method.
 */
using UnityEngine;

namespace Assets.Code.Auxiliary
{
    public class Audio_Source_Player : MonoBehaviour
    {
        [SerializeField] private AudioSource _source;

        public void PlayAudio()
        {
            _source.Play();
        }
    }
}
