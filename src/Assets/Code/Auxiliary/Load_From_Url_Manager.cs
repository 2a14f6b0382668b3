using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.Auxiliary
{
    /// <summary>
    /// Downloads pictures by URL. The caller runs the returned coroutine, and the callback gets
    /// the texture with the id that was asked for.
    /// </summary>
    public class Load_From_Url_Manager : MonoBehaviour
    {
        /// <summary>
        /// A failed request is reported and the callback is not called.
        /// </summary>
        public IEnumerator GetTexture(Action<Texture2D, int> onLoaded, string url, int id)
        {
            using UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Exceptions_Handler.Instance.SendInitiatedReportForObservation("Load_From_Url_Manager", "GetTexture",
                    "error loading picture with url: " + url + "; with error: " + www.error, this);
            }
            else
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(www.downloadHandler.data);
                onLoaded?.Invoke(texture, id);
            }
        }
    }
}
