// Stand-in for the TV box's controller platform: the game (BOW_GameFifo) connects by TCP;
// UTF-8 text lines ending '\n', fields separated by TAB. It sends the phones' device states
// and controller text, and answers the user-info, token, switch-game and top-up requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class PlatformStandIn : IDisposable
{
	readonly object sync = new object();
	readonly List<string> received = new List<string>();
	readonly bool[] ready = { true, false };
	readonly string[] address = new string[2];
	TcpListener listener;
	TcpClient client;
	StreamWriter writer;

	public int Port { get; private set; }
	public string UserId = "user01";
	public string Token { get; private set; }
	public int SwitchResult;
	// what happens, one line each; null = silent
	public Action<string> Log;

	public PlatformStandIn()
	{
		for (int n = 0; n < 2; n++)
			address[n] = "http://platform.example/attend?dev=" + n + "&code=" + NewCode(6);
		Token = "tok" + NewCode(10);
	}

	public string[] Received
	{
		get { lock (received) return received.ToArray(); }
	}

	public void Start(int port = 0)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Thread t = new Thread(AcceptLoop);
		t.IsBackground = true;
		t.Start();
	}

	public void Stop()
	{
		TcpListener l = listener;
		listener = null;
		if (l != null) l.Stop();
		lock (sync)
		{
			if (client != null) client.Close();
			client = null;
			writer = null;
		}
	}

	public void Dispose()
	{
		Stop();
	}

	// a line to the game as it is; a Dev line also updates the device state kept here
	public bool Send(string line)
	{
		string[] f = line.Split('\t');
		if (f.Length >= 3 && f[0] == "Dev" && int.TryParse(f[1], out int n) && n >= 0 && n < 2)
		{
			lock (sync)
			{
				ready[n] = f[2] == "Ready";
				if (f.Length >= 4 && f[3] != string.Empty) address[n] = f[3];
			}
		}
		return Write(line);
	}

	// a phone becomes ready or stops being ready; the game is told
	public void SetDevice(int n, bool isReady)
	{
		lock (sync) ready[n] = isReady;
		Write(DeviceLine(n));
	}

	// the first line from the game (already received or arriving within ms) that matches; else null
	public string WaitFor(Func<string, bool> match, int ms)
	{
		DateTime end = DateTime.UtcNow.AddMilliseconds(ms);
		lock (received)
		{
			int seen = 0;
			while (true)
			{
				for (; seen < received.Count; seen++)
					if (match(received[seen])) return received[seen];
				int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
				if (left <= 0) return null;
				Monitor.Wait(received, left);
			}
		}
	}

	string DeviceLine(int n)
	{
		lock (sync)
			return ready[n] ? "Dev\t" + n + "\tReady" : "Dev\t" + n + "\tAttending\t" + address[n];
	}

	void SendDevices()
	{
		Write(DeviceLine(0));
		Write(DeviceLine(1));
	}

	bool Write(string line)
	{
		lock (sync)
		{
			if (writer == null)
			{
				Say("(no game connected) not sent: " + Show(line));
				return false;
			}
			try
			{
				writer.Write(line + "\n");
				writer.Flush();
			}
			catch (Exception e)
			{
				Say("send failed: " + e.Message);
				return false;
			}
		}
		Say("to game: " + Show(line));
		return true;
	}

	void AcceptLoop()
	{
		while (true)
		{
			TcpListener l = listener;
			if (l == null) return;
			TcpClient c;
			try { c = l.AcceptTcpClient(); }
			catch (Exception) { return; }
			lock (sync)
			{
				// one game connection at a time: a new one replaces the old
				if (client != null)
				{
					Say("a new game connection replaces the old one");
					client.Close();
				}
				client = c;
				writer = new StreamWriter(c.GetStream(), new UTF8Encoding(false));
			}
			Say("game connected");
			SendDevices();
			Thread t = new Thread(() => ReadLoop(c));
			t.IsBackground = true;
			t.Start();
		}
	}

	void ReadLoop(TcpClient c)
	{
		try
		{
			StreamReader reader = new StreamReader(c.GetStream(), new UTF8Encoding(false));
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				lock (received)
				{
					received.Add(line);
					Monitor.PulseAll(received);
				}
				Say("from game: " + Show(line));
				Handle(line);
			}
		}
		catch (Exception) { }
		lock (sync)
		{
			if (client != c) return;
			client = null;
			writer = null;
		}
		c.Close();
		Say("game disconnected");
	}

	void Handle(string line)
	{
		if (line == "GetDeviceState")
		{
			SendDevices();
			return;
		}
		int tab = line.IndexOf('\t');
		if (tab < 0 || line.StartsWith("Scene\t", StringComparison.Ordinal)) return;
		string msg = line.Substring(tab + 1);
		if (msg == "UserInfo2")
			Write("UserInfo\t" + UserId + "\t" + Token);
		else if (msg == "RefreshToken")
		{
			Token = "tok" + NewCode(10);
			Write("UserInfo\t" + UserId + "\t" + Token);
		}
		else if (msg.StartsWith("SwitchGame", StringComparison.Ordinal))
			Write("SwitchGame\t" + SwitchResult);
		else if (msg.StartsWith("Recharge", StringComparison.Ordinal))
			Say("top-up asked: billing answers unpaid, nothing sent");
	}

	static string Show(string line)
	{
		return line.Replace("\t", "<TAB>");
	}

	void Say(string text)
	{
		Action<string> log = Log;
		if (log != null) log(text);
	}

	static readonly Random rand = new Random();

	static string NewCode(int length)
	{
		const string chars = "abcdefghjkmnpqrstuvwxyz23456789";
		StringBuilder sb = new StringBuilder();
		lock (rand)
			for (int i = 0; i < length; i++) sb.Append(chars[rand.Next(chars.Length)]);
		return sb.ToString();
	}
}
