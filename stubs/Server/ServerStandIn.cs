// Stand-in for the game server (manager.aspx, key 560: user info and item buying) and the
// message server (Manager.aspx, key 1682: message check; /data/<file>: the message picture).
// One HTTP listener on 127.0.0.1; runs reach it through http_proxy, so requests come in
// absolute-form; routing is by the decoded request, not by host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Each accepted connection is served on its own task, which reads one request head and answers by
/// its target: a path ending in /data/NAME gets the stored picture. Otherwise, the query's data
/// value is decoded with the game key first (text starting Cmd=), then with the message key
/// (properties with CMD), and the reply is encoded with the same key. Users' money and owned items,
/// expired tokens and the message settings are shared by all connections and read or changed under
/// sync.
/// </summary>
public class ServerStandIn : IDisposable
{
	internal class User
	{
		public int Money;
		public List<string> Owned = new List<string>();
	}

	// item key -> price, in the order GetUserInfo lists them
	static readonly List<KeyValuePair<string, int>> Prices = MakePrices();

	static List<KeyValuePair<string, int>> MakePrices()
	{
		int[] ball = { 0, 0, 100, 100, 150, 150, 200, 200, 250, 250, 300, 300, 400, 400, 500, 0, 0, 0 };
		List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
		list.Add(new KeyValuePair<string, int>("A01", 300));
		list.Add(new KeyValuePair<string, int>("A02", 300));
		for (int i = 0; i < ball.Length; i++)
			list.Add(new KeyValuePair<string, int>("B" + i.ToString("00"), ball[i]));
		return list;
	}

	internal readonly object sync = new object();
	readonly Dictionary<string, User> users = new Dictionary<string, User>();
	readonly HashSet<string> expired = new HashSet<string>();
	int msgVersion;
	string msgFile;
	byte[] msgPicture;
	string msgCommand;
	TcpListener listener;

	public int Port { get; private set; }
	// one line per request; null = silent
	public Action<string> Log;

	public void Start(int port = 0)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		Task.Run(AcceptLoop);
	}

	public void Stop()
	{
		TcpListener l = listener;
		listener = null;
		if (l != null) l.Stop();
	}

	public void Dispose()
	{
		Stop();
	}

	public void ExpireToken(string token)
	{
		lock (sync) expired.Add(token);
	}

	public void SetMessage(int version, string fileName, byte[] picture, string command)
	{
		lock (sync)
		{
			msgVersion = version;
			msgFile = fileName;
			msgPicture = picture;
			msgCommand = command ?? string.Empty;
		}
	}

	public bool Owns(string userId, string item)
	{
		lock (sync) return users.TryGetValue(userId, out User u) && u.Owned.Contains(item);
	}

	internal User GetUser(string userId)
	{
		if (!users.TryGetValue(userId, out User u))
		{
			u = new User();
			users[userId] = u;
		}
		return u;
	}

	async Task AcceptLoop()
	{
		while (true)
		{
			TcpListener l = listener;
			if (l == null) return;
			TcpClient client;
			try { client = await l.AcceptTcpClientAsync(); }
			catch (Exception) { return; }
			_ = Task.Run(() => Serve(client));
		}
	}

	void Serve(TcpClient client)
	{
		using (client)
		{
			try
			{
				NetworkStream stream = client.GetStream();
				stream.ReadTimeout = 10000;
				string head = ReadHead(stream);
				if (head == null) return;
				string[] lines = head.Split("\r\n");
				string[] parts = lines[0].Split(' ');
				if (parts.Length < 3)
				{
					Answer(stream, 400, "Bad Request", "text/plain", Encoding.UTF8.GetBytes("bad request"));
					return;
				}
				if (parts[0] != "GET")
				{
					Answer(stream, 405, "Method Not Allowed", "text/plain", Encoding.UTF8.GetBytes("GET only"));
					return;
				}
				Route(stream, parts[1]);
			}
			catch (Exception e)
			{
				Write("error: " + e.Message);
			}
		}
	}

	// request line and headers, up to the empty line (no body is needed)
	static string ReadHead(Stream stream)
	{
		MemoryStream buf = new MemoryStream();
		int b;
		while ((b = stream.ReadByte()) >= 0)
		{
			buf.WriteByte((byte)b);
			long n = buf.Length;
			byte[] a = buf.GetBuffer();
			if (n >= 4 && a[n - 4] == '\r' && a[n - 3] == '\n' && a[n - 2] == '\r' && a[n - 1] == '\n')
				return Encoding.ASCII.GetString(a, 0, (int)n - 4);
			if (n > 65536) return null;
		}
		return null;
	}

	void Route(Stream stream, string target)
	{
		// absolute-form (through a proxy) or origin-form
		string path = target;
		int scheme = target.IndexOf("://", StringComparison.Ordinal);
		if (scheme > 0)
		{
			int slash = target.IndexOf('/', scheme + 3);
			path = slash < 0 ? "/" : target.Substring(slash);
		}
		string query = string.Empty;
		int q = path.IndexOf('?');
		if (q >= 0)
		{
			query = path.Substring(q + 1);
			path = path.Substring(0, q);
		}

		int d = path.LastIndexOf("/data/", StringComparison.OrdinalIgnoreCase);
		if (d >= 0 && path.IndexOf('/', d + 6) < 0)
		{
			ServePicture(stream, Uri.UnescapeDataString(path.Substring(d + 6)));
			return;
		}

		string data = null;
		foreach (string pair in query.Split('&'))
			if (pair.StartsWith("data=", StringComparison.Ordinal))
				data = Uri.UnescapeDataString(pair.Substring(5));
		if (data == null)
		{
			Write("GET " + path + " -> 404");
			Answer(stream, 404, "Not Found", "text/plain", Encoding.UTF8.GetBytes("not found"));
			return;
		}

		string game = ServerCodec.Decode(ServerCodec.GameKey, data);
		if (game != null && game.StartsWith("Cmd=", StringComparison.Ordinal))
		{
			string answer = GameServer(game);
			Write("game: " + game.Replace("\r\n", " ") + " -> " + answer);
			AnswerText(stream, ServerCodec.Encode(ServerCodec.GameKey, answer));
			return;
		}
		string msg = ServerCodec.Decode(ServerCodec.MessageKey, data);
		Dictionary<string, string> props = msg == null ? null : Properties(msg);
		if (props == null || !props.ContainsKey("CMD"))
		{
			Write("GET " + path + " data not understood -> 400");
			Answer(stream, 400, "Bad Request", "text/plain", Encoding.UTF8.GetBytes("bad data"));
			return;
		}
		string reply = MessageServer(props);
		Write("message: " + msg.Replace("\n", " ") + " -> " + reply.Replace("\n", " "));
		AnswerText(stream, ServerCodec.Encode(ServerCodec.MessageKey, reply));
	}

	static Dictionary<string, string> Properties(string text)
	{
		Dictionary<string, string> props = new Dictionary<string, string>();
		foreach (string line in text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq > 0)
				props[line.Substring(0, eq).Trim().ToUpperInvariant()] = line.Substring(eq + 1).Trim();
		}
		return props;
	}

	string GameServer(string request)
	{
		Dictionary<string, string> f = new Dictionary<string, string>();
		foreach (string line in request.Split("\r\n"))
		{
			int eq = line.IndexOf('=');
			if (eq > 0) f[line.Substring(0, eq)] = line.Substring(eq + 1);
		}
		f.TryGetValue("Cmd", out string cmd);
		f.TryGetValue("UserID", out string userId);
		f.TryGetValue("Token", out string token);
		f.TryGetValue("ItemKey", out string item);

		lock (sync)
		{
			User user = GetUser(userId ?? string.Empty);
			if (token != null && expired.Contains(token))
				return "ERR 118 " + user.Money;
			if (cmd == "GetUserInfo")
			{
				StringBuilder prices = new StringBuilder();
				foreach (KeyValuePair<string, int> p in Prices)
				{
					if (prices.Length > 0) prices.Append(',');
					prices.Append(p.Key).Append('|').Append(p.Value);
				}
				string answer = "OK " + user.Money + " " + prices;
				if (user.Owned.Count > 0)
					answer += " " + string.Join(",", user.Owned);
				return answer;
			}
			if (cmd == "BuyItem")
			{
				int price = -1;
				foreach (KeyValuePair<string, int> p in Prices)
					if (p.Key == item) price = p.Value;
				if (price < 0)
					return "ERR 1 " + user.Money;
				if (user.Owned.Contains(item))
					return "OK " + user.Money;
				if (user.Money < price)
					return "ERR 113 " + user.Money;
				user.Money -= price;
				user.Owned.Add(item);
				return "OK " + user.Money;
			}
			return "ERR 1 0";
		}
	}

	string MessageServer(Dictionary<string, string> props)
	{
		lock (sync)
		{
			if (!string.Equals(props["CMD"], "Check", StringComparison.OrdinalIgnoreCase) || msgFile == null)
				return "Status=0";
			return "Status=1\nVersion=" + msgVersion + "\nFileName=" + msgFile + "\nCommand=" + msgCommand;
		}
	}

	void ServePicture(Stream stream, string name)
	{
		byte[] bytes = null;
		lock (sync)
			if (msgFile != null && name == msgFile) bytes = msgPicture;
		if (bytes == null)
		{
			Write("picture " + name + " -> 404");
			Answer(stream, 404, "Not Found", "text/plain", Encoding.UTF8.GetBytes("not found"));
			return;
		}
		Write("picture " + name + " -> " + bytes.Length + " bytes");
		Answer(stream, 200, "OK", "image/png", bytes);
	}

	static void AnswerText(Stream stream, string text)
	{
		Answer(stream, 200, "OK", "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
	}

	static void Answer(Stream stream, int code, string reason, string type, byte[] body)
	{
		string head = "HTTP/1.1 " + code + " " + reason + "\r\n" +
			"Content-Type: " + type + "\r\n" +
			"Content-Length: " + body.Length + "\r\n" +
			"Connection: close\r\n\r\n";
		byte[] h = Encoding.ASCII.GetBytes(head);
		stream.Write(h, 0, h.Length);
		stream.Write(body, 0, body.Length);
		stream.Flush();
	}

	void Write(string line)
	{
		Action<string> log = Log;
		if (log != null) log(line);
	}
}
