/*
 * Loading screen that creates a separate instance from _prefabLoader on first use. The first
 * Loading call instantiates it, later calls show the same instance again, and Unload hides it
 * without destroying it.
 */
using Assets.Code.Auxiliary;
using Assets.Code.Managers;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Assets.Code.UI.Loading_Screen
{
    [DisallowMultipleComponent]
    public class Loading_Screen_Infinite : Loading_Screen_Base
    {
        [SerializeField]
        private Loading_Screen_Infinite _prefabLoader;

        Loading_Screen_Base loader;

        public void Loading()
        {
            if(loader== null)
                loader = GameObject.Instantiate<Loading_Screen_Infinite>(_prefabLoader);
            else
                loader.Show();
        }

        public void Unload()
        {
            if(loader!= null)
                loader.Hide();
        }

    }
}
