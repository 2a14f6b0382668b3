/*
 * Button hook that ends the network session through the shared Comm instance.
 */
using Assets.Code.Network;
using UnityEngine;

namespace Assets.Code.UI
{
    public class Initiate_Disconnect_Button : MonoBehaviour
    {
        public void Disconnect()
        {
            Comm.Get.Disconnect();
        }
    }
}
