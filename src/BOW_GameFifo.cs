/*
 * The link to the TV box's platform (the phone controllers reach
 * the game through it): one TCP connection to Address:Port, UTF-8 text lines with TAB-separated
 * fields, read on a background thread. It keeps a FIFO of controller text per channel (1P, 2P),
 * the two devices' status and attend address (shown as a QR code), and the user id and token.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using QRCoder;

public enum enumDeviceStatus
{
	enDSAttending,
	Ready
}

public static class BOW_GameFifo
{
	public class DeviceInfo
	{
		public enumDeviceStatus Status = enumDeviceStatus.enDSAttending;
		public string AttendAddress = string.Empty;

		private string textureAddress = string.Empty;
		private Texture2D qrTexture;

		// 主线程读取时按需生成
		public Texture2D QREncodeTexture
		{
			// Reads the address under the lock and builds the texture outside it, and only when
			// the address differs from the last one built; an empty address gives null.
			get
			{
				string address;
				lock (g_Lock)
				{
					address = AttendAddress;
				}
				if (address != textureAddress)
				{
					textureAddress = address;
					qrTexture = string.IsNullOrEmpty(address) ? null : CreateQRTexture(address);
				}
				return qrTexture;
			}
		}
	}

	/// <summary>
	/// Connect replaces the link, and its closed flag tells the old link's thread to stop and to
	/// leave the shared state alone.
	/// </summary>
	private class Link
	{
		public bool closed;
		public TcpClient client;
		public StreamWriter writer;
	}

	static public string Address = "localhost";
	static public int Port = 7010;

	/// <summary>
	/// LoadGameLevel treats index 0 as the 1P device and index 1 as the 2P device.
	/// </summary>
	static public DeviceInfo[] Devices = { new DeviceInfo(), new DeviceInfo() };
	static public string UserID = string.Empty;
	static public string Token = string.Empty;
	static public bool disconnect = false;
	static public string sSwitchGameResultMessage = string.Empty;

	/// <summary>
	/// Guards both queues, the Devices fields, UserID, Token, sSwitchGameResultMessage and each
	/// link's client and writer, all of which the network thread and the main thread share.
	/// </summary>
	static object g_Lock = new object();
	static Queue<string> g_Queue1P = new Queue<string>();
	static Queue<string> g_Queue2P = new Queue<string>();
	static Link g_Link;

	//------------------------------------------------------------
	static public void Connect()
	{
		Link link = new Link();
		lock (g_Lock)
		{
			// Closing the old link before the new thread starts leaves a single reader feeding the
			// queues, and the state from the old connection is cleared.
			CloseLink(g_Link);
			g_Link = link;
			g_Queue1P.Clear();
			g_Queue2P.Clear();
			for (int i = 0; i < Devices.Length; i++)
			{
				Devices[i].Status = enumDeviceStatus.enDSAttending;
				Devices[i].AttendAddress = string.Empty;
			}
			UserID = string.Empty;
			Token = string.Empty;
		}

		Thread thread = new Thread(() => RunLink(link, Address, Port));
		thread.IsBackground = true;
		thread.Name = "BOW_GameFifo";
		thread.Start();
	}

	static void CloseLink(Link link)
	{
		if (link == null)
			return;
		link.closed = true;
		link.writer = null;
		if (link.client != null)
		{
			// Closing the client makes a read blocked in the old thread fail, so that thread
			// leaves its loop and, seeing closed, exits.
			link.client.Close();
			link.client = null;
		}
	}

	static void RunLink(Link link, string address, int port)
	{
		// Reconnects until the link is closed, waiting one second after each failed or dropped
		// connection.
		while (!link.closed)
		{
			TcpClient client = new TcpClient();
			try
			{
				client.Connect(address, port);
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
				lock (g_Lock)
				{
					// Connect may have replaced this link while it was connecting, and in that
					// case the new socket is dropped.
					if (link.closed)
					{
						client.Close();
						return;
					}
					link.client = client;
					link.writer = new StreamWriter(stream, new UTF8Encoding(false));
					link.writer.NewLine = "\n";
					link.writer.AutoFlush = true;
				}
				string line;
				while (!link.closed && (line = reader.ReadLine()) != null)
				{
					OnLine(link, line);
				}
			}
			catch (System.Exception)
			{
			}

			// Errors from connecting or reading are swallowed, so control reaches here either way.
			// Only a live link resets the devices to attending (their addresses are kept), so the
			// thread of a replaced link cannot overwrite the new link's state.
			lock (g_Lock)
			{
				if (!link.closed)
				{
					link.client = null;
					link.writer = null;
					for (int i = 0; i < Devices.Length; i++)
						Devices[i].Status = enumDeviceStatus.enDSAttending;
				}
			}
			client.Close();

			if (!link.closed)
				Thread.Sleep(1000);
		}
	}

	static void OnLine(Link link, string line)
	{
		line = line.TrimEnd('\r');
		string[] parts = line.Split('\t');

		lock (g_Lock)
		{
			if (link.closed)
				return;

			// Tags are checked in order, and a line with an unknown tag or too few fields is
			// dropped.
			if (parts[0] == "1P" && parts.Length > 1)
			{
				// Substring(3) drops the tag and its tab, e.g. 1P\tEnter:Down queues Enter:Down;
				// the rest of the line, tabs included, stays whole.
				g_Queue1P.Enqueue(line.Substring(3));
			}
			else if (parts[0] == "2P" && parts.Length > 1)
			{
				g_Queue2P.Enqueue(line.Substring(3));
			}
			else if (parts[0] == "Dev" && parts.Length > 2)
			{
				int n;
				// e.g. Dev\t1\tReady\tabc sets Devices[1] to Ready with address abc; an index that
				// is unparsable or out of range is ignored.
				if (int.TryParse(parts[1], out n) && n >= 0 && n < Devices.Length)
				{
					Devices[n].Status = parts[2] == "Ready" ? enumDeviceStatus.Ready : enumDeviceStatus.enDSAttending;
					if (parts.Length > 3)
						Devices[n].AttendAddress = parts[3];
				}
			}
			else if (parts[0] == "UserInfo" && parts.Length > 2)
			{
				UserID = parts[1];
				Token = parts[2];
			}
			else if (parts[0] == "SwitchGame")
			{
				sSwitchGameResultMessage = parts.Length > 1 ? parts[1] : string.Empty;
			}
		}
	}

	static void Write(string line)
	{
		lock (g_Lock)
		{
			// Before a connection exists, or after it drops, the line is discarded rather than
			// queued; write errors are also swallowed.
			if (g_Link == null || g_Link.writer == null)
				return;
			try
			{
				g_Link.writer.WriteLine(line);
			}
			catch (System.Exception)
			{
			}
		}
	}

	//------------------------------------------------------------
	static public void SendMsg(string msg, string channel)
	{
		// e.g. SendMsg("Recharge", "1P") sends 1P, a tab, then Recharge.
		Write(channel + "\t" + msg);
	}

	static public void SetScene(int channel, int scene)
	{
		Write("Scene\t" + channel + "\t" + scene);
	}

	static public void GetDeviceState()
	{
		Write("GetDeviceState");
	}

	//------------------------------------------------------------
	static string ReadQueue(Queue<string> queue, bool clear)
	{
		if (queue.Count == 0)
			return string.Empty;
		// clear pops the oldest message; otherwise the message stays for the next read.
		return clear ? queue.Dequeue() : queue.Peek();
	}

	static public string GetMsg1P(bool clear)
	{
		lock (g_Lock)
		{
			return ReadQueue(g_Queue1P, clear);
		}
	}

	static public string GetMsg2P(bool clear)
	{
		lock (g_Lock)
		{
			return ReadQueue(g_Queue2P, clear);
		}
	}

	static public string GetMsg(bool clear)
	{
		lock (g_Lock)
		{
			// Joins the oldest message of each channel, so either half may be empty; with clear,
			// one message leaves each queue.
			return ReadQueue(g_Queue1P, clear) + ReadQueue(g_Queue2P, clear);
		}
	}

	static public void ClearMsg()
	{
		lock (g_Lock)
		{
			g_Queue1P.Clear();
			g_Queue2P.Clear();
		}
	}

	// 任一通道有 Enter:Down 时返回 true (clear 时清空队列)
	static public bool DetectEnter(bool clear)
	{
		lock (g_Lock)
		{
			bool found = false;
			// Scans every queued message, not only the oldest.
			foreach (string msg in g_Queue1P)
			{
				if (msg.IndexOf("Enter:Down") >= 0)
					found = true;
			}
			foreach (string msg in g_Queue2P)
			{
				if (msg.IndexOf("Enter:Down") >= 0)
					found = true;
			}
			// Clearing drops all messages in both queues, not only the Enter ones.
			if (found && clear)
			{
				g_Queue1P.Clear();
				g_Queue2P.Clear();
			}
			return found;
		}
	}

	//------------------------------------------------------------
	static Texture2D CreateQRTexture(string text)
	{
		const int scale = 4;
		using (QRCodeGenerator generator = new QRCodeGenerator())
		using (QRCodeData data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q))
		{
			// ModuleMatrix 已含四格空白边
			int modules = data.ModuleMatrix.Count;
			// Each module becomes a 4 by 4 pixel block, e.g. 29 modules give a 116-pixel square.
			int size = modules * scale;
			Texture2D texture = new Texture2D(size, size);
			for (int y = 0; y < modules; y++)
			{
				for (int x = 0; x < modules; x++)
				{
					Color color = data.ModuleMatrix[y][x] ? Color.black : Color.white;
					for (int j = 0; j < scale; j++)
					{
						for (int i = 0; i < scale; i++)
						{
							// 贴图原点在左下
							texture.SetPixel(x * scale + i, size - 1 - (y * scale + j), color);
						}
					}
				}
			}
			// Apply uploads the SetPixel changes; without it the texture would not show them.
			texture.Apply();
			texture.name = "QR " + text;
			return texture;
		}
	}
}
