/*
 * A button that shows one server-suggested username and, when pressed, passes it to the
 * Register_View found through Object_Mapper. Construct must set the name before SelectName is
 * used.
 */
using Assets.Code.Auxiliary;
using Code.solnonia.Code.Register.MVC;
using RTLTMPro;
using UnityEngine;

namespace Code.solnonia.Code.Register.MVC
{
    public class Suggested_Name_Button : MonoBehaviour
    {
        [SerializeField] private RTLTextMeshPro _name;

        private string _username;

        public void Construct(string username)
        {
            _username = username;
            _name.text = username;
        }

        public void SelectName()
        {
            Object_Mapper.FindObjectOfType<Register_View>().SelectName(_username);
        }
    }
}
