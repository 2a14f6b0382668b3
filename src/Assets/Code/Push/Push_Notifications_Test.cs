/*
 * Sends one JSON push-notification request to the OneSignal notifications endpoint by POST, then
 * reads the reply body into a local string. A WebException thrown while sending or reading is
 * caught and ignored.
 */
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;

namespace Assets.Code.Push
{
    public class Push_Notifications_Test : MonoBehaviour
    {
        public void Test()
        {
            var request = WebRequest.Create("https://onesignal.com/api/v1/notifications") as HttpWebRequest;
 
            request.KeepAlive = true;
            request.Method = "POST";
            request.ContentType = "application/json; charset=utf-8";
 
            // The body is a literal string, so the app id, message text and recipient list are
            // fixed here. It is encoded as UTF-8 to match the charset declared in ContentType.
            byte[] byteArray = Encoding.UTF8.GetBytes("{\"app_id\": \"YOUR_ONESIGNAL_APP_ID\",\"contents\": {\"en\": \"English Message\"},\"include_player_ids\": [\"PLAYER_ID_1\",\"PLAYER_ID_2\",\"PLAYER_ID_3\"]}");
 
            try
            {
                using (Stream requestStream = request.GetRequestStream())
                    requestStream.Write(byteArray, 0, byteArray.Length);
 
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    using (StreamReader httpWebStreamReader = new StreamReader(response.GetResponseStream()))
                    {
                        string responseContent = httpWebStreamReader.ReadToEnd();
                    }
                }
            }
            catch (WebException)
            {
                
            }
        }
    }
}
