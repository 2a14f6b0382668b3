/*
 * Lets the number keys 1 to 4, on the top row or the keypad, send answer clicks to the
 * Trivia_Board with the ids 80 to 83.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Games.trivia;
using UnityEngine;

namespace Code.Games.Trivia
{
    public class London_Keyboard_Answe_Buttons : MonoBehaviour
    {
        /// <summary>
        /// The else-if chain sends at most one click per frame: if several keys go down together,
        /// the lowest number wins. The board is looked up again on each press, not cached.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
            {
                Object_Mapper.FindObjectOfType<Trivia_Board>().SendAnswerButtonClick(80);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
            {
                Object_Mapper.FindObjectOfType<Trivia_Board>().SendAnswerButtonClick(81);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
            {
                Object_Mapper.FindObjectOfType<Trivia_Board>().SendAnswerButtonClick(82);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
            {
                Object_Mapper.FindObjectOfType<Trivia_Board>().SendAnswerButtonClick(83);
            }
        }
    }
}
