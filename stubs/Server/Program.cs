// Stand-in for the game's server: a SmartFox Server 1.x with the game's zone ("AppTriviaYork") and
// its extensions, as the client code (src/Assets/Code/Network/Comm.cs and the login and lobby
// scripts) expects them. It speaks to the client API stand-in (stubs/Engine/SmartFox) over TCP and
// answers from the plain data files in Data/ (users with passwords, the zone and its rooms).
//
//   dotnet run --project stubs/Server -- --port 9339 [--data DIR]
//
// It listens on 127.0.0.1 (port 0: any free port) and prints "listening on 127.0.0.1:PORT" once
// ready; the game's web requests come to the same port as HTTP (Web.cs). Its input takes operator commands (Operator.cs): admin TEXT, kick USER, restart SECONDS,
// users, rooms, help, quit. When its input closes it keeps running until it is killed.
//
// Wire format: one JSON object per line (UTF-8, '\n'), its kind in "t".
// Client → server:
//   hello    {api}                                    version check → apiOK / apiKO {error}
//   rndK     {}                                       → rndK {key}
//   login    {zone, name, pass}                       → me {id, name}, xt answers, rmList (Login.cs)
//   logout   {}                                       → logout
//   xt       {ext, cmd, type, room, data}             extension request, routed by Extensions.cs
//   pubMsg   {room, msg}                              public message to the room (Chat.cs)
//   joinRoom {room | name, pass, leave, old}          → joinOK / joinKO {error}
//   setUvars {vars}                                   this user's variables (null deletes)
//   setRvars {room, vars}                             a room's variables (null deletes)
// Server → client:
//   apiOK, apiKO {error}, rndK {key}, me {id, name}
//   xt       {type:"json", data:{_cmd, ...}}          extension response
//   rmList   {rooms:[ROOM]}                           the zone's rooms
//   roomAdd  {room:ROOM}, roomDel {room:id}, uCount {room:id, u:count}
//   joinOK   {room:ROOM with users:[USER]}            this user joined the room
//   joinKO   {error}, roomLeft {room:id}
//   uER      {room:id, user:USER}                     a user entered a room this user is in
//   userGone {room:id, id, name}                      a user left a room this user is in
//   uVars    {user:{id, name}, vars}                  changed user variables (null: deleted)
//   rVars    {room:id, vars}                          changed room variables (null: deleted)
//   dmnMsg   {msg}                                    admin message
//   obj      {user:{id, name}, obj}                   an object sent to this user
//   logout   {}
//   ROOM = {id, name, game, limbo, priv, max, ucnt, vars}; USER = {id, name, vars}.
// Variable values are JSON numbers, strings or booleans (the client gives numbers as double).
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Server_Stand_In
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            int port = 9339;
            string data = Path.Combine(AppContext.BaseDirectory, "Data");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out var p)) { port = p; i++; }
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: Server [--port PORT] [--data DIR]");
                    return 2;
                }
            }

            Zone zone;
            try
            {
                zone = new Zone(Data_Files.ReadZone(Path.Combine(data, "zone.txt")), Data_Files.ReadUsers(Path.Combine(data, "users.txt")));
                zone.UsersFile = Path.Combine(data, "users.txt");
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("cannot read the data files in " + data + ": " + ex.Message);
                return 1;
            }

            var listener = new TcpListener(IPAddress.Loopback, port);
            try { listener.Start(); }
            catch (SocketException ex)
            {
                Console.Error.WriteLine("cannot listen on 127.0.0.1:" + port + ": " + ex.Message);
                return 1;
            }
            port = ((IPEndPoint)listener.LocalEndpoint).Port;

            new Thread(() => Accept(listener, zone)) { IsBackground = true, Name = "accept" }.Start();
            new Thread(() => Operator.Run(zone, Console.In)) { IsBackground = true, Name = "operator" }.Start();

            Log.Line("zone " + zone.Name + ", " + zone.Users.Count + " users, rooms: " + string.Join(", ", zone.RoomNames()));
            Log.Line("listening on 127.0.0.1:" + port);

            zone.Quit.Wait();
            listener.Stop();
            zone.CloseAll();
            Log.Line("stopped");
            return 0;
        }

        private static void Accept(TcpListener listener, Zone zone)
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() =>
                {
                    if (Web.IsHttp(tcp)) Web.Serve(zone, tcp);
                    else new Session(zone, tcp).Start();
                }) { IsBackground = true, Name = "connection" }.Start();
            }
        }
    }

    /// <summary>The console: one line at a time, flushed, from any thread.</summary>
    public static class Log
    {
        private static readonly object Sync = new object();

        public static void Line(string text)
        {
            lock (Sync)
            {
                Console.Out.WriteLine(text);
                Console.Out.Flush();
            }
        }
    }
}
