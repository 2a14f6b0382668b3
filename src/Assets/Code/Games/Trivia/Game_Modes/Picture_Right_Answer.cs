/*
 * Forwards SetRightAnswer to the Picture_Mode_Manager that Object_Mapper finds.
 */
using Assets.Code.Auxiliary;
using UnityEngine;

namespace Assets.Code.Games.Trivia.Game_Modes
{
    public class Picture_Right_Answer : MonoBehaviour
    {
        public void SetRightAnswer()
        {
            Object_Mapper.FindObjectOfType<Picture_Mode_Manager>().SetRightAnswer();
        }
    }
}
