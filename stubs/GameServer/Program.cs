// Stand-in for the game's server: the console program. It listens on 127.0.0.1:8000 until it is
// ended; its one argument is the turn time in seconds (default 10).
using System;
using System.Globalization;
using System.Threading;

GameServer server = new GameServer();
if (args.Length > 0)
    server.turnSeconds = double.Parse(args[0], CultureInfo.InvariantCulture);
server.start();
Console.WriteLine("GameServer on 127.0.0.1:8000");
Thread.Sleep(Timeout.Infinite);
