using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Player;

namespace Game.Tests
{
    /// <summary>
    /// A job run from the player's start: the server stand-in (its own process), and the player in
    /// this process started against it; commands as the player takes them.
    /// </summary>
    public sealed class Game_Run : IDisposable
    {
        public readonly Server_Process Server;
        public readonly string Assets;
        /// <summary>The player's data folder: PlayerPrefs and the saved users.</summary>
        public readonly string Data;
        /// <summary>What the player printed: command errors, error logs, opened URLs.</summary>
        public readonly StringWriter Output = new StringWriter();
        private Player_Session _player;
        private readonly string[] _settings;

        /// <summary>Settings are the player's own beyond data, assets and web (--dev, --platform NAME, --verbose).</summary>
        public Game_Run(Server_Process server = null, params string[] settings)
        {
            _settings = settings;
            Server = server ?? Server_Process.Start();
            Assets = Server_Process.Assets(Server.Port);
            Data = Directory.CreateTempSubdirectory().FullName;
            Restart();
        }

        /// <summary>Starts the player anew (boot, splash, login) with the same data folder.</summary>
        public void Restart()
        {
            // A new process would start with a new player of its own, no game played (no feedback
            // prompt), no key of a connection and an executor that runs (a run that ended while a
            // scene loaded leaves it paused), and a client of its own.
            New_Client();
            global::Assets.Code.Auxiliary.Globals.Player.Myself = new global::Assets.Code.Player.Me();
            global::Assets.Code.Auxiliary.Globals.ShowGameFeedback = false;
            global::Assets.Code.Network.Comm.Get.RandomKey = null;
            global::Assets.Code.Managers.Executor.Clear();
            global::Assets.Code.Managers.Executor.Resume();
            _player = new Player_Session(Output);
            _player.Start(new[] { "--data", Data, "--assets", Assets, "--web", "127.0.0.1:" + Server.Port }.Concat(_settings));
        }

        /// <summary>
        /// The last run's objects gone (its Sfs_Cleaner disposes of the client), a client of its own,
        /// as a new process starts with.
        /// </summary>
        public static void New_Client()
        {
            UnityEngine.Engine_Loop.Reset();
            global::Assets.Code.Network.Comm.Get.Dispose();
            global::Assets.Code.Network.Comm.Get.CreateNewClient();
            global::Assets.Code.Network.Comm.Get.Client.debug = false;
        }

        /// <summary>From the start to the lobby: the login form, signed in as the user.</summary>
        public static string[] SignIn(string name, string password) => new[]
        {
            "wait 5", "call Login_Manager_View.StartLogin", "type Canvas/Login_View/Username " + name,
            "type Canvas/Login_View/Password " + password, "call Login_View.Connect", "wait 3",
        };

        /// <summary>Commands after commands.</summary>
        public static string[] Then(string[] first, params string[] more) => first.Concat(more).ToArray();

        /// <summary>Carries out the commands; returns what show prints after them.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands) _player.Execute(command);
            return Player_Session.Show();
        }

        public void Dispose() => Server.Dispose();
    }

    /// <summary>A second player, in a process of its own, running a script against the same server.</summary>
    public sealed class Player_Process : IDisposable
    {
        private readonly Process _process;
        private readonly System.Collections.Generic.List<string> _lines = new System.Collections.Generic.List<string>();

        /// <summary>What the player printed so far.</summary>
        public string Output { get { lock (_lines) return string.Join("\n", _lines); } }

        /// <summary>Whether the player ended within the seconds given (real time).</summary>
        public bool Ended(int seconds) => _process.WaitForExit(seconds * 1000);

        public Player_Process(Game_Run run, params string[] script)
        {
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, script);
            var player = Path.Combine(AppContext.BaseDirectory, "Player.dll");
            var data = Directory.CreateTempSubdirectory().FullName;
            _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{player}\" --data \"{data}\" --assets \"{run.Assets}\" --web 127.0.0.1:{run.Server.Port} --script \"{file}\"")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            });
            _process.OutputDataReceived += (sender, line) => { if (line.Data != null) lock (_lines) _lines.Add(line.Data); };
            _process.BeginOutputReadLine();
        }

        public void Dispose()
        {
            if (!_process.HasExited) _process.Kill();
            _process.WaitForExit();
            _process.Dispose();
        }
    }
}
