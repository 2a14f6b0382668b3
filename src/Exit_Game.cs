/*
 * Asks the scene's Game_Logic_Base to exit to a given room, then disables the button against
 * repeat presses; Show and Hide toggle the object.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Games._Common;
using UnityEngine;
using UnityEngine.UI;

public class Exit_Game : MonoBehaviour, UI_Behaviour
{
    #region Custom Functions

    public void Quit(string room)
    {
        Object_Mapper.FindObjectOfType<Game_Logic_Base>().ExitGame(true, room);
        GetComponent<Button>().interactable = false;
    }

    #endregion
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
}
