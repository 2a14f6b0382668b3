/*
 * Disposes the shared Comm client and detaches its event handlers when this singleton component is
 * disabled.
 */
using Assets.Code.Auxiliary;

namespace Assets.Code.Network
{
    public class Sfs_Cleaner : Mono_Singleton<Sfs_Cleaner>
    {
        private void OnDisable()
        {
            Comm.Get.Dispose();
        }
    }
}
