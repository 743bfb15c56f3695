// Stands in for Unity's player services (Time, Input, Screen, Application, QualitySettings,
// RenderSettings, Debug, Resources, PlayerPrefs) and holds Host, the hooks the host program
// (example/ and the tests) plays Unity's part through.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public struct GuiRecord { public string Kind; public string Text; public Rect Rect; public Texture Texture; }

	public static class Host
	{
		public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
		public static void RegisterPrefab(string path, Action<GameObject> build) => Engine.prefabs[path] = build;
		public static bool HasScene(string name) => Engine.scenes.ContainsKey(name);
		public static void Reset() => Engine.Reset();
		public static void LoadScene(string name) { Engine.S.pendingLevel = name; Engine.EndOfFrame(); }
		public static void Step(float dt = 0.02f) => Engine.Step(dt);
		public static void Run(float seconds, float dt = 0.02f)
		{
			for (int n = (int)Math.Ceiling(seconds / dt - 1e-4); n > 0; n--) Step(dt);
		}

		// The physics engine's report that a and b touched: each gets OnCollisionEnter about the other.
		public static bool Contact(string a, string b)
		{
			GameObject ga = Find(a), gb = Find(b);
			if (ga == null || gb == null) return false;
			Deliver(ga, gb);
			Deliver(gb, ga);
			return true;
		}
		static void Deliver(GameObject self, GameObject other)
		{
			var own = (Rigidbody)self.Existing(typeof(Rigidbody));
			var theirs = (Rigidbody)other.Existing(typeof(Rigidbody));
			Vector3 ps = self.transform.position, po = other.transform.position;
			var hit = new Collision
			{
				collider = other.collider, gameObject = other, transform = other.transform, rigidbody = theirs,
				relativeVelocity = (own != null ? own.velocity : Vector3.zero) - (theirs != null ? theirs.velocity : Vector3.zero),
			};
			hit.contacts = new[] { new ContactPoint { point = (ps + po) * 0.5f, normal = (ps - po).normalized,
				thisCollider = self.collider, otherCollider = hit.collider } };
			if (!self.activeSelf) return;
			foreach (Component c in self.comps.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Engine.Call(mb, mb.hooks.OnCollisionEnter, new object[] { hit });
		}

		public static void SetKey(KeyCode key, bool down)
		{
			var s = Engine.S;
			if (down && s.held.Add(key)) s.pendDown.Add(key);
			if (!down && s.held.Remove(key)) s.pendUp.Add(key);
		}
		public static void PressButton(string text) => Engine.S.presses.Add(text);
		public static IReadOnlyList<GuiRecord> Drawn => Engine.S.drawn;

		public static event Action<LogType, string> Logged;
		public static event Action<string> SceneLoaded;
		public static event Action<string> Audio;
		internal static void RaiseLogged(LogType type, string text) => Logged?.Invoke(type, text);
		internal static void RaiseSceneLoaded(string name) => SceneLoaded?.Invoke(name);
		internal static void RaiseAudio(string text) => Audio?.Invoke(text);

		public static bool QuitRequested => Engine.S.quit;
		public static string PersistentDataPath { get => Engine.dataPath; set => Engine.dataPath = value; }
		public static SystemLanguage Language { get => Engine.language; set => Engine.language = value; }

		public static GameObject Find(string name)
		{
			GameObject inactive = null;
			foreach (GameObject g in Engine.S.objects)
				if (!g.destroyed && g.name == name)
				{
					if (g.activeSelf) return g;
					inactive ??= g;
				}
			return inactive;
		}
	}

	public static class Time
	{
		public static float time => Engine.S.time;
		public static float deltaTime => Engine.S.inFixed ? fixedDeltaTime : Engine.S.deltaTime;
		public static float timeScale { get => Engine.S.timeScale; set => Engine.S.timeScale = value; }
		public static float realtimeSinceStartup => Engine.S.realtime;
		public static float timeSinceLevelLoad => Engine.S.sinceLevel;
		/// <summary>
		/// Fixed at 0.02 and read-only in this stub; in Unity it defaults to 0.02 but can be set.
		/// </summary>
		public static float fixedDeltaTime => 0.02f;
		public static int frameCount => Engine.S.frameCount;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319, Mouse0 = 323, Mouse1, Mouse2,
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) => Engine.S.held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => Engine.S.down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => Engine.S.up.Contains(key);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static Vector3 mousePosition => Engine.S.mouse;
	}

	public static class Screen
	{
		public static int width => Engine.S.screenW;
		public static int height => Engine.S.screenH;
		public static bool fullScreen { get => Engine.S.fullScreen; set => Engine.S.fullScreen = value; }
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Engine.S.screenW = width;
			Engine.S.screenH = height;
			Engine.S.fullScreen = fullscreen;
		}
	}

	public static class QualitySettings
	{
		/// <summary>
		/// Only stores the index; Unity switches its rendering settings to that level.
		/// </summary>
		public static void SetQualityLevel(int index) => Engine.S.quality = index;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get => Engine.S.ambient; set => Engine.S.ambient = value; }
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
		Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
		ChineseTraditional, Unknown,
	}

	public static class Application
	{
		public static string persistentDataPath => Engine.dataPath;
		public static SystemLanguage systemLanguage => Engine.language;
		public static string loadedLevelName => Engine.S.levelName;
		public static void LoadLevel(string name) => Engine.S.pendingLevel = name;
		/// <summary>
		/// Unity ignores Quit in the editor and closes the player otherwise; this stub logs a line
		/// and only sets the flag that Host.QuitRequested reports.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); Engine.S.quit = true; }
		/// <summary>
		/// Only writes a log line; Unity opens the link in a browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL " + url);
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static void Log(object message) => Engine.Log(LogType.Log, message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Engine.Log(LogType.Warning, message?.ToString() ?? "Null");
		public static void LogError(object message) => Engine.Log(LogType.Error, message?.ToString() ?? "Null");
	}

	public static class Gizmos
	{
		/// <summary>
		/// Empty body: nothing is drawn, where Unity draws the line among the scene view gizmos.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	// A prefab the host registered under the path, else a blank asset of the asked type named path.
	public static class Resources
	{
		public static Object Load(string path) =>
			Engine.Template(path, Engine.prefabs.ContainsKey(path) ? typeof(GameObject) : typeof(Texture2D));
		public static Object Load(string path, Type type) => Engine.Template(path, type);
	}

	// Kept in playerprefs.txt under persistentDataPath: one escaped key, type and value per line.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, (char type, string value)> prefs = new Dictionary<string, (char, string)>();
		static string loadedFrom;
		static string FilePath => Path.Combine(Engine.dataPath, "playerprefs.txt");

		static Dictionary<string, (char type, string value)> Prefs
		{
			get
			{
				if (loadedFrom == Engine.dataPath) return prefs;
				loadedFrom = Engine.dataPath;
				prefs.Clear();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length == 3 && p[1].Length == 1) prefs[Unescape(p[0])] = (p[1][0], Unescape(p[2]));
					}
				return prefs;
			}
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		public static void Save()
		{
			var lines = new List<string>();
			foreach (var kv in Prefs) lines.Add(Escape(kv.Key) + "\t" + kv.Value.type + "\t" + Escape(kv.Value.value));
			Directory.CreateDirectory(Engine.dataPath);
			File.WriteAllLines(FilePath, lines);
		}
		/// <summary>
		/// Every Set writes the whole file at once; Unity keeps changes in memory until Save is
		/// called or the application quits.
		/// </summary>
		static void Set(string key, char type, string value) { Prefs[key] = (type, value); Save(); }
		static string Get(string key, char type) => Prefs.TryGetValue(key, out var v) && v.type == type ? v.value : null;

		public static void SetInt(string key, int value) => Set(key, 'i', value.ToString());
		public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => Set(key, 's', value ?? "");
		public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) =>
			Get(key, 'f') is string s ? float.Parse(s, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
	}
}
