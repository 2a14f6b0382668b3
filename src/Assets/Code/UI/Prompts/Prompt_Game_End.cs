/*
 * Popup shown when a game ends; its exit button hides the popup and then tells the scene's trivia
 * game logic to exit with true and "l".
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Assets.Code.Games.trivia;
using Assets.Code.Managers;
using Code.solnonia.Code.Login;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI.Prompts
{
    public class Prompt_Game_End : Base_Popup
    {
        public void ExitGame()
        {
            Hide();
            Object_Mapper.FindObjectOfType<Game_Logic_Trivia>().ExitGame(true, "l");
        }
    }
}
