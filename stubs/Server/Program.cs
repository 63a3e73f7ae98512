// Stand-in for the game's server (entry point): starts GameServer on 127.0.0.1 and waits.
using System;
using System.Threading;

public static class ServerProgram {
	public static void Main(string[] args) {
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		using GameServer server = GameServer.Start(port);
		Console.WriteLine("game server stand-in on http://127.0.0.1:" + server.Port + "/ (api " + server.ApiAddr + ")");
		Thread.Sleep(Timeout.Infinite);
	}
}
