/*
 * Confirmation popup for quitting a game in progress: the exit button hides the popup and then
 * calls ExitMidGame on the scene's trivia game logic.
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
    public class Prompt_Game_Leave : Base_Popup
    {
        public void ExitGame()
        {
            Hide();
            Object_Mapper.FindObjectOfType<Game_Logic_Trivia>().ExitMidGame();
        }
    }
}
