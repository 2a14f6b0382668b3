/*
 * Finds the Login_Manager_View through Object_Mapper and calls its UsersSelectionToRegister
 * whenever AddNewAccount is invoked.
 */
using Assets.Code.Auxiliary;
using UnityEngine;

namespace Code.solnonia.Code.Login.MVC
{
    public class Create_New_Account : MonoBehaviour
    {
        public void AddNewAccount()
        {
            Object_Mapper.FindObjectOfType<Login_Manager_View>().UsersSelectionToRegister();
        }
    }
}
