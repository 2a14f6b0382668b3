using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace Game.Tests
{
    /// <summary>
    /// The server stand-in run as its own process on a free port with a fresh copy of its data
    /// files, and a copy of the shipped StreamingAssets whose servers files point at that port.
    /// </summary>
    public sealed class Server_Process : IDisposable
    {
        private readonly Process _process;
        private readonly List<string> _lines = new List<string>();

        public int Port { get; }
        /// <summary>The server's data folder (users.txt, zone.txt), a copy of the shipped one.</summary>
        public string Data { get; } = Directory.CreateTempSubdirectory().FullName;

        private Server_Process(int port, Func<string, string> zone)
        {
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Data")))
                File.Copy(file, Path.Combine(Data, Path.GetFileName(file)));
            if (zone != null) File.WriteAllText(Path.Combine(Data, "zone.txt"), zone(File.ReadAllText(Path.Combine(Data, "zone.txt"))));
            var server = Path.Combine(AppContext.BaseDirectory, "Server.dll");
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" --port {port} --data \"{Data}\"")
            {
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                UseShellExecute = false,
            });
            string line;
            while ((line = _process.StandardOutput.ReadLine()) != null)
            {
                var listening = Regex.Match(line, @"listening on 127\.0\.0\.1:(\d+)");
                if (listening.Success)
                {
                    Port = int.Parse(listening.Groups[1].Value);
                    break;
                }
            }
            new Thread(() =>
            {
                string next;
                while ((next = _process.StandardOutput.ReadLine()) != null) lock (_lines) _lines.Add(next);
            }) { IsBackground = true }.Start();
        }

        /// <summary>Starts the server on the given port, 0 for any free one; zone changes its zone.txt.</summary>
        public static Server_Process Start(int port = 0, Func<string, string> zone = null) => new Server_Process(port, zone);

        public string Output
        {
            get { lock (_lines) return string.Join("\n", _lines); }
        }

        /// <summary>An operator's command on the server's console (admin, kick, restart...).</summary>
        public void Command(string line)
        {
            _process.StandardInput.WriteLine(line);
            _process.StandardInput.Flush();
        }

        /// <summary>Waits (real time, at most the seconds given) until the server has printed the text.</summary>
        public bool WaitFor(string text, int seconds = 30)
        {
            for (var until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; Thread.Sleep(50))
                if (Output.Contains(text)) return true;
            return false;
        }

        /// <summary>A copy of the shipped StreamingAssets, its servers files set to the port.</summary>
        public static string Assets(int port, Func<string, string> settings = null)
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(folder, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                var text = File.ReadAllText(file);
                if (Path.GetFileName(file).StartsWith("servers_")) text = Regex.Replace(text, @"<port>\d+</port>", $"<port>{port}</port>");
                if (settings != null && Path.GetFileName(file) == "settings.xml") text = settings(text);
                File.WriteAllText(target, text);
            }
            return folder;
        }

        /// <summary>Stops the server (a second call does nothing).</summary>
        public void Dispose()
        {
            if (_stopped) return;
            _stopped = true;
            if (!_process.HasExited) _process.Kill();
            _process.WaitForExit();
            _process.Dispose();
        }

        private bool _stopped;
    }
}
