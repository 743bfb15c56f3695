// Stand-in for the TV box's controller platform: console start.
// Platform [--port 7010] [--user ID] [--switch-result N]
// Each line typed goes to the game (the two characters \t become a TAB); end of input ends it.
using System;

static class Program
{
	static int Main(string[] args)
	{
		PlatformStandIn platform = new PlatformStandIn();
		int port = 7010;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--port": port = int.Parse(args[i + 1]); break;
				case "--user": platform.UserId = args[i + 1]; break;
				case "--switch-result": platform.SwitchResult = int.Parse(args[i + 1]); break;
				default:
					Console.Error.WriteLine("unknown option " + args[i]);
					return 2;
			}
		}
		if (args.Length % 2 != 0)
		{
			Console.Error.WriteLine("usage: Platform [--port N] [--user ID] [--switch-result N]");
			return 2;
		}

		platform.Log = line => Console.WriteLine(line);
		platform.Start(port);
		Console.WriteLine("platform stand-in on 127.0.0.1:" + platform.Port + ", user " + platform.UserId);
		string input;
		while ((input = Console.In.ReadLine()) != null)
		{
			input = input.TrimEnd('\r').Replace("\\t", "\t");
			if (input != string.Empty) platform.Send(input);
		}
		platform.Stop();
		return 0;
	}
}
