// Stand-in for the game server and the message server: console start.
// Server [--port 8089] [--message-file PATH --message-version N --message-command TEXT]
// Runs until standard input closes or Ctrl+C. A line `expire TOKEN` typed into it expires that
// token (the game's next request with it gets ERR 118), as the real server's tokens expire.
using System;
using System.IO;
using System.Threading;

static class Program
{
	static int Main(string[] args)
	{
		int port = 8089;
		string file = null;
		int version = 1;
		string command = "SwitchGame:160";
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--port": port = int.Parse(args[i + 1]); break;
				case "--message-file": file = args[i + 1]; break;
				case "--message-version": version = int.Parse(args[i + 1]); break;
				case "--message-command": command = args[i + 1]; break;
				default:
					Console.Error.WriteLine("unknown option " + args[i]);
					return 2;
			}
		}
		if (args.Length % 2 != 0)
		{
			Console.Error.WriteLine("usage: Server [--port N] [--message-file PATH --message-version N --message-command TEXT]");
			return 2;
		}

		ServerStandIn server = new ServerStandIn();
		server.Log = line => Console.WriteLine(line);
		if (file != null)
			server.SetMessage(version, Path.GetFileName(file), File.ReadAllBytes(file), command);
		server.Start(port);
		Console.WriteLine("server stand-in on 127.0.0.1:" + server.Port + (file != null
			? " (message " + Path.GetFileName(file) + " version " + version + ")" : " (no message)"));

		ManualResetEvent done = new ManualResetEvent(false);
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
		Thread stdin = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				if (!line.StartsWith("expire ", StringComparison.Ordinal)) continue;
				string token = line.Substring(7).Trim();
				server.ExpireToken(token);
				Console.WriteLine("token " + token + " expired");
			}
			done.Set();
		});
		stdin.IsBackground = true;
		stdin.Start();
		done.WaitOne();
		server.Stop();
		return 0;
	}
}
