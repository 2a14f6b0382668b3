/*
 * Finds the Login_Manager_View through Object_Mapper and calls its UsersSelectionToLogin whenever
 * AddNewAccount is invoked.
 */
using Assets.Code.Auxiliary;
using Code.solnonia.Code.Login.MVC;
using UnityEngine;

namespace Code.solnonia.Code.Login.MVC
{
    public class Add_New_Account_Button : MonoBehaviour
    {
        public void AddNewAccount()
        {
            Object_Mapper.FindObjectOfType<Login_Manager_View>().UsersSelectionToLogin();
        }
    }
}
