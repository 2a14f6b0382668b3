/*
 * Moves a player onto the driver's seat. ReplaceDriver hides the name, reparents the player under
 * _content while keeping its world position, marks it as Owner, resets its scale and starts Jump.
 * After 0.65 s, Jump plays the switch-driver face clip and a voice. One second later it plays the
 * landing sound, seats the player, shows the name and places the player at local (0, -6).
 */
using System.Collections;
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using UnityEngine;

namespace Assets.Code.Games.Trivia
{
    public class Driver_Excahnge_Manager : MonoBehaviour
    {
        [SerializeField] private RectTransform _content;
        [SerializeField] private Seat_Manager _seat;
        [SerializeField] private AudioClip _landingSound;

        public void ReplaceDriver(Player_Behaviour player)
        {
            player.HideName();
            player.gameObject.transform.SetParent(_content, true);
            player.Player.Owner = true;
            player.transform.localScale = Vector3.one;
            StartCoroutine(Jump(player));
        }

        private IEnumerator Jump(Player_Behaviour player)
        {
            yield return new WaitForSeconds(.65f);
            player.Face.PlayAnimation(Face_Manager.Face_Animations.SWITCH_DRIVER);
            Mono_Singleton<Solmevik_Sound_Player>.Instance.Hep();
            yield return new WaitForSeconds(1f);
            Mono_Singleton<Sound_Manager>.Instance.PlaySound(_landingSound);
            player.SetSeat(_seat);
            player.ShowName();
            player.gameObject.transform.localPosition = new Vector2(0, -6);
        }
    }
}
