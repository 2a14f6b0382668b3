/*
 * Opens an inspector-set URL through a shared helper, for wiring to a UI event.
 */
using static Assets.Code.Auxiliary.Util;
using UnityEngine;

namespace Code.Auxiliary
{
    public class Redirect_URL : MonoBehaviour
    {
        [SerializeField] private string _url;

        public void OpenURL()
        {
            Common.OpenURL(_url);
        }
    }
}
