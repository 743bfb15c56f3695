// Runs the game as the start does, for tests: a fresh engine, fresh saved data and fresh game
// statics for each test, the start's scene table, stepped frames, and the platform and server
// stand-ins in this process when a test needs them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using UnityEngine;

public sealed class Harness : IDisposable
{
	static bool registered;
	static readonly List<string> problems = new List<string>();

	public PlatformStandIn Platform;
	public ServerStandIn Server;
	public string DataPath;

	// A fresh start: nothing running, no saved data; the platform and the server only when asked.
	public Harness(bool platform = true, bool server = false, string dataPath = null)
	{
		Host.Reset();
		ResetGame();
		if (!registered)
		{
			registered = true;
			Example.Scenes.Register();
			Host.Logged += (type, text) =>
			{
				if (type == LogType.Exception)
				{
					lock (problems) problems.Add(text);
				}
			};
		}
		lock (problems) problems.Clear();
		DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "bowling-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		Host.PersistentDataPath = DataPath;
		Host.Language = SystemLanguage.English;
		BOW_GameFifo.Port = 1;
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1");
		if (platform)
		{
			Platform = new PlatformStandIn();
			Platform.Start(0);
			BOW_GameFifo.Port = Platform.Port;
		}
		if (server)
		{
			Server = new ServerStandIn();
			Server.Start(0);
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Server.Port);
		}
	}

	// Loads a scene; with the platform, waits until the link is up and device 0 is ready.
	public void Load(string scene)
	{
		Host.LoadScene(scene);
		if (Platform != null)
		{
			Until(() => BOW_GameFifo.Devices[0].Status == enumDeviceStatus.Ready);
		}
		Frames(1.5f);
	}

	public void Frames(float seconds)
	{
		Host.Run(seconds);
	}

	// Steps frames paced by the wall clock until the condition holds; fails after the timeout.
	public void Until(Func<bool> condition, float timeout = 10)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(timeout);
		while (!condition())
		{
			if (DateTime.UtcNow > end)
			{
				throw new TimeoutException("condition not met in " + timeout + " s");
			}
			Host.Step(0.02f);
			Thread.Sleep(5);
		}
	}

	// A line from the platform to the game (e.g. "1P\t1P_Dev:0:Enter:Down"); returns once the game
	// has it queued (no frame runs meanwhile), then lets a few frames run.
	public void Send(string line, float frames = 0.2f)
	{
		Platform.Send(line);
		DateTime end = DateTime.UtcNow.AddSeconds(5);
		while (DateTime.UtcNow < end)
		{
			if (line.StartsWith("1P\t") ? BOW_GameFifo.GetMsg1P(false) != string.Empty
				: line.StartsWith("2P\t") ? BOW_GameFifo.GetMsg2P(false) != string.Empty : true)
			{
				break;
			}
			Thread.Sleep(5);
		}
		if (!line.StartsWith("1P\t") && !line.StartsWith("2P\t"))
		{
			Thread.Sleep(100);
		}
		Frames(frames);
	}

	// A key on player 1's phone, e.g. Key("Enter").
	public void Key(string name, int device = 0)
	{
		Send("1P\t1P_Dev:" + device + ":" + name + ":Down");
	}

	public string Scene
	{
		get { return Application.loadedLevelName; }
	}

	public List<string> Drawn()
	{
		List<string> names = new List<string>();
		foreach (GuiRecord record in Host.Drawn)
		{
			names.Add(record.Text);
		}
		return names;
	}

	// The highlight state of a menu item (its BOW_MenuObject).
	public static BOW_MenuState MenuState(string item)
	{
		return Host.Find(item).GetComponent<BOW_MenuObject>().state;
	}

	// Exceptions the scripts threw since the start (the engine logs them and goes on).
	public static string[] Problems()
	{
		lock (problems) return problems.ToArray();
	}

	public void Dispose()
	{
		Host.Reset();
		if (Platform != null) Platform.Stop();
		if (Server != null) Server.Stop();
		try
		{
			Directory.Delete(DataPath, true);
		}
		catch (IOException)
		{
		}
	}

	// Closes the platform link, then sets the game's statics to their defaults and runs every static
	// initializer of the game's classes again, as a new process would have them.
	static void ResetGame()
	{
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
		object link = typeof(BOW_GameFifo).GetField("g_Link", flags).GetValue(null);
		typeof(BOW_GameFifo).GetMethod("CloseLink", flags).Invoke(null, new object[] { link });
		foreach (Type type in typeof(BOW_GameProcess).Assembly.GetTypes())
		{
			// statics without an initializer start at their default in a new process
			foreach (FieldInfo field in type.GetFields(flags | BindingFlags.Public | BindingFlags.DeclaredOnly))
			{
				if (!field.IsLiteral && !field.IsInitOnly && !type.IsGenericTypeDefinition)
				{
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				}
			}
			if (type.TypeInitializer != null && !type.IsGenericTypeDefinition)
			{
				// ConstructorInfo.Invoke does not run an initializer twice: call its body
				DynamicMethod init = new DynamicMethod("init", null, Type.EmptyTypes, typeof(Harness).Module, true);
				ILGenerator il = init.GetILGenerator();
				il.Emit(OpCodes.Call, type.TypeInitializer);
				il.Emit(OpCodes.Ret);
				((Action)init.CreateDelegate(typeof(Action)))();
			}
		}
	}
}

// Money reaches a user only from test code: the server stand-in answers as an account that was
// never paid.
static class ServerMoney
{
	public static void GiveMoney(this ServerStandIn server, string userId, int amount)
	{
		lock (server.sync) server.GetUser(userId).Money += amount;
	}
}
