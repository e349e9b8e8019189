// Stand-in for the game's server: the console program. It listens on 127.0.0.1:8000 until it is
// ended; its arguments are the turn time in seconds (default 10) and the regular bonus's
// countdown in seconds (default 3600).
using System;
using System.Globalization;
using System.Threading;

GameServer server = new GameServer();
if (args.Length > 0)
    server.turnSeconds = double.Parse(args[0], CultureInfo.InvariantCulture);
if (args.Length > 1)
    server.regularBonusSeconds = int.Parse(args[1]);
server.start();
Console.WriteLine("GameServer on 127.0.0.1:8000");
Thread.Sleep(Timeout.Infinite);
