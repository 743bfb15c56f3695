/*
 * The start: the part of a Unity player that this project needs. It sets persistentDataPath, loads
 * the first scene (BOW_MainMenu, or the one given by --scene) and runs frames in real time,
 * printing the log, each scene load, the sounds and what OnGUI draws when it changes. Commands come
 * from standard input, one a line: wait SECONDS, contact OBJECT OBJECT, key NAME down|up,
 * press BUTTON, quit.
 * The end of the input ends the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		static string lastDrawn = string.Empty;

		public static int Main(string[] args)
		{
			string scene = "BOW_MainMenu";
			string data = Path.Combine(Environment.CurrentDirectory, "bowling-data");
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
				else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
				else if (args[i] == "--platform-port" && i + 1 < args.Length) BOW_GameFifo.Port = int.Parse(args[++i]);
				else if (args[i] == "--debug") Scenes.ShowDebug = true;
				else
				{
					Console.WriteLine("usage: dotnet run --project example [--scene NAME] [--data DIR] [--platform-port N] [--debug]");
					return 2;
				}
			}
			Directory.CreateDirectory(data);
			Host.PersistentDataPath = data;
			Host.Logged += (type, text) => Console.WriteLine("[" + type + "] " + text);
			Host.SceneLoaded += (name) => Console.WriteLine("[scene] " + name);
			Host.Audio += (what) => Console.WriteLine("[audio] " + what);
			Scenes.Register();
			if (!Host.HasScene(scene))
			{
				Console.WriteLine("unknown scene: " + scene);
				return 2;
			}

			Queue<string> commands = new Queue<string>();
			bool inputOver = false;
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					lock (commands) commands.Enqueue(line);
				}
				lock (commands) inputOver = true;
			});
			reader.IsBackground = true;
			reader.Start();

			Host.LoadScene(scene);
			DateTime last = DateTime.UtcNow;
			double waitUntil = 0;
			double clock = 0;
			while (!Host.QuitRequested)
			{
				Thread.Sleep(15);
				DateTime now = DateTime.UtcNow;
				float dt = (float)Math.Min((now - last).TotalSeconds, 0.1);
				last = now;
				clock += dt;
				Host.Step(dt);
				PrintDrawn();
				while (clock >= waitUntil)
				{
					string command = null;
					lock (commands)
					{
						if (commands.Count > 0) command = commands.Dequeue();
						else if (inputOver) return 0;
					}
					if (command == null) break;
					waitUntil = Run(command.Trim(), clock);
				}
			}
			return 0;
		}

		// Runs one command; returns the clock time until which the next command waits.
		static double Run(string command, double clock)
		{
			string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return clock;
			switch (words[0])
			{
			case "wait":
				return clock + double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
			case "contact":
				if (words.Length != 3 || !Host.Contact(words[1], words[2]))
					Console.WriteLine("contact: no such objects: " + command);
				break;
			case "key":
				KeyCode key;
				if (words.Length == 3 && Enum.TryParse(words[1], true, out key))
					Host.SetKey(key, words[2] == "down");
				else
					Console.WriteLine("key: NAME down|up");
				break;
			case "press":
				Host.PressButton(command.Substring(5).Trim());
				break;
			case "quit":
				Environment.Exit(0);
				break;
			default:
				Console.WriteLine("commands: wait SECONDS | contact OBJECT OBJECT | key NAME down|up | press BUTTON | quit");
				break;
			}
			return clock;
		}

		static void PrintDrawn()
		{
			List<string> items = new List<string>();
			foreach (GuiRecord record in Host.Drawn)
			{
				items.Add(record.Kind + " \"" + record.Text + "\"");
			}
			string drawn = string.Join(", ", items);
			if (drawn != lastDrawn)
			{
				lastDrawn = drawn;
				Console.WriteLine("[gui] " + (drawn == string.Empty ? "(nothing)" : drawn));
			}
		}
	}
}
