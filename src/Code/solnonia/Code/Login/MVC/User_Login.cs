/*
 * One row in the saved-users list. User_Selection_View calls SetupUser right after instantiation,
 * which is before Start runs. Start waits a frame and then dresses the avatar from the saved
 * equipped string, loading an item prefab through Addressables and releasing it when the row is
 * destroyed. SignIn closes the selection view when this user is already connected, opens the
 * password form when no password is stored, or otherwise connects with the saved credentials.
 * DeleteUser asks for confirmation before removing the user from the cache and rebuilding the
 * list.
 */
using Assets.Code.Auxiliary;
using static Assets.Code.Auxiliary.Util;
using Code.solnonia.Code.Cache.Users;
using Assets.Code.Network;
using Assets.Code.Player;
using RTLTMPro;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Code.solnonia.Code.Login.MVC
{
    public class User_Login : MonoBehaviour
    {
        [SerializeField] private RTLTextMeshPro _username;
        [SerializeField] private SkeletonGraphic _solmevik;
        [SerializeField] private GameObject _loading;
        [SerializeField] private GameObject _xIcon;

        private Login_Details _user;
        /// <summary>
        /// Blocks repeated taps while a connection attempt is pending; HideLoading or OnDisable
        /// clears it.
        /// </summary>
        bool _connecting;
        [SerializeField] Avatar_Equipp _avatarEquipp;
        const string PATH_ITEMS = "Assets/Prefabs/UI/Items/";
        /// <summary>
        /// Stays default until an item load starts; ReleaseLastEquippedAssets checks IsValid before
        /// releasing it.
        /// </summary>
        UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> handler;

        public void SetupUser(Login_Details user)
        {
            _user = user;
            _username.text = user._username;
        }


        private void Start()
        {
            StartCoroutine(StartEquipping());
        }


        IEnumerator StartEquipping()
        {
            yield return new WaitForEndOfFrame();
            if (_user._equipped != null)
            {
                // With a comma, the first part is parsed as an integer for the avatar color and
                // the second names a prefab under PATH_ITEMS, and any further parts are ignored.
                // Example: "3,hat" loads Assets/Prefabs/UI/Items/hat.prefab and uses color index
                // 3.
                var equipped = _user._equipped.Split(',');
                // A single value with no comma is passed straight to ChangeSolmevikColor.
                if (equipped.Length > 1)
                {
                    handler = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(PATH_ITEMS + equipped[1] + ".prefab");
                    // The item and then the color are applied only after the asynchronous load
                    // completes.
                    handler.Completed += (handle) =>
                    {
                        _avatarEquipp.SetItem(handle.Result.GetComponent<Avatar_Item>(), false);
                        var color = Colors.GetSolmevikColor(int.Parse(equipped[0]));
                        _avatarEquipp.SetupAvatarColor(color);
                    };
                }
                else
                {
                    Colors.ChangeSolmevikColor(_solmevik, _user._equipped);
                }
            }
        }

        void OnDestroy()
        {
            ReleaseLastEquippedAssets();
        }

        /// <summary>
        /// Releases the Addressables handle so the loaded prefab can be unloaded along with this
        /// row.
        /// </summary>
        void ReleaseLastEquippedAssets()
        {
            if (handler.IsValid())
            {
                UnityEngine.AddressableAssets.Addressables.Release(handler);
            }
        }


        public void SignIn()
        {
            if (_connecting)
                return;

            // If the client is connected and the current player's name matches this row, ignoring
            // case, no new connection is made and the selection view just closes.
            if (Comm.Get.Client != null && Comm.Get.Client.IsConnected() && Globals.Player.Myself.User != null && Globals.Player.Myself.User.GetName().ToLower().Equals(_user._username.ToLower()))
            {
                Object_Mapper.FindObjectOfType<User_Selection_View>().BackToSolnoniaNoSettings();
                return;
            }

            // With no stored password, the login form opens with the username filled in instead of
            // connecting.
            if (string.IsNullOrEmpty(_user._password))
            {
                Object_Mapper.FindObjectOfType<Login_Manager_View>().UserWithNoPassword(_user._username);
                return;
            }
            var connectToServer = Object_Mapper.FindObjectOfType<Connect_To_Server>();
            connectToServer.ConnectToServer(_user._username, _user._password, false, true);
            // The flag and loading icon stay for a fixed 4 seconds, not until the server answers.
            _connecting = true;
            _loading.SetActive(true);
            _xIcon.SetActive(false);
            StartCoroutine(HideLoading());
        }

        IEnumerator HideLoading()
        {
            yield return new WaitForSeconds(4f);
            _loading.SetActive(false);
            _xIcon.SetActive(true);
            _connecting = false;
        }

        private void OnDisable()
        {
            // Disabling stops the HideLoading coroutine, so the loading state is reset here
            // instead.
            _loading.SetActive(false);
            _xIcon.SetActive(true);
            _connecting = false;
        }

        public void DeleteUser()
        {
            // Passes ActualDelete on as the confirm action, so nothing is removed here directly.
            Object_Mapper.FindObjectOfType<User_Selection_View>().DeleteUser(_user, ActualDelete);
            
        }

        void ActualDelete()
        {
            // Removes the user from the cache, then rebuilds the list through PopulateUsers.
            Object_Mapper.FindObjectOfType<Cached_User_Manager>().DeleteUser(_user);
            Object_Mapper.FindObjectOfType<User_Selection_View>().PopulateUsers();
        }
    }
}
