// The player stand-in's start: `dotnet run --project stubs/Player -- [settings] [--script FILE]`.
// Commands come from the script file, else from standard input, one a line.
using System;
using System.IO;
using System.Linq;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var session = new Player_Session(Console.Out);
            session.Start(args);
            var i = Array.IndexOf(args, "--script");
            var input = i >= 0 && i + 1 < args.Length ? new StreamReader(args[i + 1]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!session.Execute(line)) break;
            }
            // As the engine's player quits: every object goes (OnDisable, OnDestroy).
            UnityEngine.Engine_Loop.Reset();
            return 0;
        }
    }
}
