// Stand-in for UnityEngine.Networking (UnityWebRequest, WWWForm, WWW) and UnityEngine.Ping: real HTTP
// through HttpClient and a real ping, but only to this machine: every address is sent to
// Engine_Settings.WebHost (the server stand-in), HTTP with its path kept; with no WebHost set, the
// request fails as with no network.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
        /// <summary>Headers sent with the form (Host and Content-Type are the client's own).</summary>
        public Dictionary<string, string> headers = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) => Fields[fieldName] = value;
        public void AddField(string fieldName, int i) => Fields[fieldName] = i.ToString();
    }

    /// <summary>Pings Engine_Settings.WebHost in place of the address given; done once it answers.</summary>
    public class Ping
    {
        private readonly Task<System.Net.NetworkInformation.PingReply> _reply;
        public Ping(string address)
        {
            _reply = string.IsNullOrEmpty(Engine_Settings.WebHost) ? Task.FromResult<System.Net.NetworkInformation.PingReply>(null)
                : new System.Net.NetworkInformation.Ping().SendPingAsync(Engine_Settings.WebHost);
        }
        public bool isDone => _reply.IsCompletedSuccessfully && _reply.Result?.Status == System.Net.NetworkInformation.IPStatus.Success;
    }

    /// <summary>The older request type: starts on creation, done when isDone.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Networking.UnityWebRequest _request;
        public WWW(string url) { _request = Networking.UnityWebRequest.Get(url); _request.SendWebRequest(); }
        public bool isDone => _request.isDone;
        public string error => _request.error;
        public string text => _request.downloadHandler.text;
        public override bool keepWaiting => !isDone;
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        /// <summary>
        /// Unlike Unity, which decodes the downloaded audio, this stub makes an empty clip named
        /// after the URL path, with a fixed length of 1, whenever the request has no error.
        /// </summary>
        public static AudioClip GetContent(UnityWebRequest www) =>
            www.error == null ? new AudioClip { name = new Uri(www.url).AbsolutePath.Trim('/'), length = 1f } : null;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly HttpMethod _method;
        private readonly WWWForm _form;

        public string url { get; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        private UnityWebRequest(string url, HttpMethod method, WWWForm form)
        {
            this.url = url;
            _method = method;
            _form = form;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, HttpMethod.Get, null);
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, HttpMethod.Post, formData);

        /// <summary>Sends in the background; the answer is handed over on the main thread.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Engine_Loop.AwaitReply();
            Task.Run(async () =>
            {
                byte[] body = null;
                long code = 0;
                string failure = null;
                try
                {
                    if (string.IsNullOrEmpty(Engine_Settings.WebHost)) throw new HttpRequestException("Cannot resolve destination host");
                    var target = new UriBuilder(url) { Host = Engine_Settings.WebHost, Port = Engine_Settings.WebPort, Scheme = "http" }.Uri;
                    var message = new HttpRequestMessage(_method, target);
                    if (_form != null)
                    {
                        message.Content = new FormUrlEncodedContent(_form.Fields);
                        foreach (var header in _form.headers)
                            if (header.Key != "Host" && header.Key != "Content-Type") message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    // A timeout of 0 means no timeout in Unity; here 0 or less gives 30 seconds.
                    var timeoutSeconds = timeout > 0 ? timeout : 30;
                    using (var cancel = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
                    {
                        var response = await Http.SendAsync(message, cancel.Token);
                        code = (long)response.StatusCode;
                        body = await response.Content.ReadAsByteArrayAsync();
                        if (code >= 400) failure = "HTTP/1.1 " + code;
                    }
                }
                catch (Exception ex) { failure = ex.Message; }
                Engine_Loop.Post(() =>
                {
                    responseCode = code;
                    error = failure;
                    isNetworkError = failure != null && code == 0;
                    if (body != null) downloadHandler.data = body;
                    isDone = true;
                    op.Complete();
                });
            });
            return op;
        }

        public UnityWebRequestAsyncOperation Send() => SendWebRequest();
        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// The audio type is ignored and a plain GET request is returned, unlike Unity, which
        /// attaches a DownloadHandlerAudioClip; GetContent above still works on it, as it reads
        /// only the error and the URL.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => UnityWebRequest.Get(uri);
    }
}
