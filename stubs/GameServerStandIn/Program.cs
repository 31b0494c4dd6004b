// A plain stand-in for the game's server, written for this project: run it as a program with
// `dotnet run --project stubs/GameServerStandIn -- [port]` (default 10443). It prints each request
// and reply and runs until killed.
using System;
using System.Threading;

namespace GameServerStandIn {

public static class Program {
	public static int Main(string[] args) {
		int port = Server.DefaultPort;
		if (args.Length > 0 && !int.TryParse(args[0], out port)) { Console.Error.WriteLine("usage: GameServerStandIn [port]"); return 2; }
		var server = new Server(port) { Verbose = true };
		server.Start();
		Console.WriteLine("[server] certificate " + Server.CertificatePath);
		var done = new ManualResetEventSlim();
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
		AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
		done.Wait();
		server.Stop();
		return 0;
	}
}

}
