// Part of the game's server stand-in (see Program.cs): the web requests that the game makes (question
// audio and pictures, reports) come to the same port as HTTP/1.1, one request a connection. Each is
// logged ("http METHOD PATH" and a POST's form fields) and answered by the route whose path prefix
// matches (Routes), else with a blank placeholder: an empty 200 answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Server_Stand_In
{
    public static class Web
    {
        /// <summary>A route: the path and the form fields (query and POST body) → the answer's body.</summary>
        public delegate byte[] Route(Zone zone, string path, Dictionary<string, string> form);

        /// <summary>Routes by path prefix; the longest prefix that matches answers.</summary>
        public static readonly Dictionary<string, Route> Routes = new Dictionary<string, Route>();

        /// <summary>Whether the first bytes that a connection sent start an HTTP request.</summary>
        public static bool IsHttp(TcpClient tcp)
        {
            var start = new byte[4];
            int read;
            try { read = tcp.Client.Receive(start, 4, SocketFlags.Peek); }
            catch (SocketException) { return false; }
            var text = Encoding.ASCII.GetString(start, 0, read);
            return text == "GET " || text == "POST" || text == "HEAD";
        }

        public static void Serve(Zone zone, TcpClient tcp)
        {
            using (tcp)
            {
                try
                {
                    var stream = tcp.GetStream();
                    var request = ReadLine(stream).Split(' ');
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string line;
                    while ((line = ReadLine(stream)).Length > 0)
                    {
                        var colon = line.IndexOf(':');
                        if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    var length = headers.TryGetValue("Content-Length", out var l) ? int.Parse(l) : 0;
                    var body = new byte[length];
                    for (int got = 0; got < length;)
                    {
                        var n = stream.Read(body, got, length - got);
                        if (n <= 0) break;
                        got += n;
                    }
                    var target = request.Length > 1 ? request[1] : "/";
                    var query = target.IndexOf('?');
                    var path = query < 0 ? target : target.Substring(0, query);
                    var form = Form(query < 0 ? "" : target.Substring(query + 1));
                    foreach (var pair in Form(Encoding.UTF8.GetString(body))) form[pair.Key] = pair.Value;
                    Log.Line("http " + request[0] + " " + path + (form.Count > 0 ? " " + string.Join(" ", form.Select(f => f.Key + "=" + f.Value)) : ""));
                    var route = Routes.Where(r => path.StartsWith(r.Key, StringComparison.Ordinal)).OrderByDescending(r => r.Key.Length).FirstOrDefault();
                    byte[] answer;
                    lock (zone.Sync) answer = route.Value?.Invoke(zone, path, form) ?? new byte[0];
                    var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    if (request[0] != "HEAD") stream.Write(answer, 0, answer.Length);
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is FormatException) { }
            }
        }

        private static Dictionary<string, string> Form(string text)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        private static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n') bytes.Add((byte)b);
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
        }
    }
}
