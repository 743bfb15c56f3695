// Stand-in for the servers' side of the game's request encoding: hex of the UTF-8 bytes, each
// XOR a random key RK and XOR (key % 127), then RK as two hex digits (as the game's
// EncryptString/DecryptString do it; key 560 game server, key 1682 message server).
using System;
using System.Text;

public static class ServerCodec
{
	public const int GameKey = 560;
	public const int MessageKey = 1682;

	static readonly Random rand = new Random();

	public static string Encode(int key, string text)
	{
		byte sk = (byte)(key % 127);
		byte rk;
		lock (rand) rk = (byte)rand.Next(125);
		byte[] bytes = Encoding.UTF8.GetBytes(text);
		StringBuilder sb = new StringBuilder(bytes.Length * 2 + 2);
		foreach (byte b in bytes)
			sb.Append(((byte)(b ^ rk ^ sk)).ToString("x2"));
		sb.Append(rk.ToString("x2"));
		return sb.ToString();
	}

	// null when the text is not an encoded string
	public static string Decode(int key, string hex)
	{
		if (hex == null || hex.Length < 2 || hex.Length % 2 != 0) return null;
		byte[] all;
		try { all = Convert.FromHexString(hex); }
		catch (FormatException) { return null; }
		byte sk = (byte)(key % 127);
		byte rk = all[all.Length - 1];
		byte[] bytes = new byte[all.Length - 1];
		for (int i = 0; i < bytes.Length; i++)
			bytes[i] = (byte)(all[i] ^ rk ^ sk);
		return Encoding.UTF8.GetString(bytes);
	}
}
