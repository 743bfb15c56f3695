// Stands in for the Unity player loop: the engine's global state, script lifecycle, coroutines,
// invokes, destruction, instantiation and scene loading, driven frame by frame through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		// Everything one run changes; Host.Reset replaces it whole.
		internal class State
		{
			public List<GameObject> objects = new List<GameObject>();
			public List<MonoBehaviour> behaviours = new List<MonoBehaviour>(), pendingAwake = new List<MonoBehaviour>();
			public List<Animation> animations = new List<Animation>();
			public List<(Object obj, float due)> destroys = new List<(Object, float)>();
			public List<Routine> routines = new List<Routine>();
			public List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
			public Dictionary<string, Object> resources = new Dictionary<string, Object>();
			public int buildDepth, templateDepth, frameCount;
			public string pendingLevel, levelName = "";
			public float time, deltaTime, realtime, sinceLevel, timeScale = 1, fixedAcc;
			public bool inFixed, quit;
			public HashSet<KeyCode> held = new HashSet<KeyCode>(), pendDown = new HashSet<KeyCode>(),
				pendUp = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
			public Vector3 mouse;
			public List<GuiRecord> records = new List<GuiRecord>(), drawn = new List<GuiRecord>();
			public List<string> presses = new List<string>();
			public float layoutX, layoutY;
			public int layoutRow;
			public Color guiColor = Color.white;
			public int guiDepth;
			public GUISkin guiSkin;
			public int screenW = 1280, screenH = 720, quality = 3;
			public bool fullScreen = true;
			public Color ambient = new Color(0.2f, 0.2f, 0.2f, 1);
		}
		internal static State S = new State();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>();
		internal static string dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "persistent");
		internal static SystemLanguage language = SystemLanguage.English;

		internal static void Log(LogType type, string text) => Host.RaiseLogged(type, text);

		// ---- scripts: message methods found by reflection (private ones too), cached per type

		internal class Hooks { public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnCollisionEnter, OnDestroy; }
		static readonly Dictionary<Type, Hooks> hooks = new Dictionary<Type, Hooks>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static Hooks HooksOf(Type t)
		{
			lock (hooks)
			{
				if (hooks.TryGetValue(t, out Hooks h)) return h;
				h = new Hooks();
				// Only these eight messages are looked up, so OnEnable, OnDisable and every other
				// message are never called in this stub, while Unity sends them.
				foreach (FieldInfo f in typeof(Hooks).GetFields()) f.SetValue(h, FindMethod(t, f.Name, f.Name == "OnCollisionEnter"));
				return hooks[t] = h;
			}
		}

		// A method of that name with no parameter or one, the one-parameter form preferred when withArg.
		internal static MethodInfo FindMethod(Type t, string name, bool withArg)
		{
			lock (methods)
			{
				if (methods.TryGetValue((t, name, withArg), out MethodInfo found)) return found;
				MethodInfo best = null;
				for (Type k = t; k != null && k != typeof(MonoBehaviour) && best == null; k = k.BaseType)
					foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						int n = m.GetParameters().Length;
						if (m.Name != name || n > 1) continue;
						if (best == null || (n == 1) == withArg) best = m;
					}
				return methods[(t, name, withArg)] = best;
			}
		}

		// Calls a script method; an exception is logged and the frame goes on, as in Unity.
		internal static void Call(MonoBehaviour target, MethodInfo m, object[] args = null)
		{
			if (m == null) return;
			try
			{
				if (m.Invoke(target, args) is IEnumerator e) target.StartCoroutine(e);
			}
			catch (Exception e)
			{
				Log(LogType.Exception, (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).ToString());
			}
		}

		internal static void Register(Component c)
		{
			if (c is Animation a) S.animations.Add(a);
			if (c is MonoBehaviour b)
			{
				S.behaviours.Add(b);
				S.pendingAwake.Add(b);
				FlushAwake();
			}
		}

		// Awake for every waiting behaviour whose object is active, unless a build is in progress.
		internal static void FlushAwake()
		{
			if (S.buildDepth > 0) return;
			List<MonoBehaviour> list = S.pendingAwake;
			for (int i = 0; i < list.Count;)
			{
				MonoBehaviour b = list[i];
				if (b.destroyed) { list.RemoveAt(i); continue; }
				if (!b.go.activeSelf) { i++; continue; }
				list.RemoveAt(i);
				b.awoken = true;
				Call(b, b.hooks.Awake);
				i = 0;  // Awake may have added or woken others
			}
		}

		// Runs host code that makes objects; their Awake comes after it, in creation order.
		internal static void Build(Action build)
		{
			S.buildDepth++;
			try { build(); }
			finally { S.buildDepth--; }
			FlushAwake();
		}

		// ---- coroutines

		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator it;
			public Coroutine handle;
			public object wait;
			public float until;
			public int frame;
		}

		internal static void Advance(Routine r)
		{
			try
			{
				if (!r.it.MoveNext()) { r.handle.done = true; return; }
			}
			catch (Exception e)
			{
				Log(LogType.Exception, e.ToString());
				r.handle.done = true;
				return;
			}
			object y = r.it.Current;
			r.frame = S.frameCount;
			if (y is WaitForSeconds w) r.until = S.time + w.seconds;
			if (y is IEnumerator nested) y = r.owner.StartCoroutine(nested);
			r.wait = y;
		}

		static bool Ready(Routine r)
		{
			if (r.wait is Coroutine c) return c.done;
			if (S.frameCount <= r.frame) return false;
			if (r.wait is WaitForSeconds) return S.time >= r.until;
			if (r.wait is WWW www) return www.isDone;
			return true;
		}

		// ---- objects

		internal static Object Instantiate(Object original, bool posed, Vector3 pos, Quaternion rot)
		{
			if (original is Component oc)
			{
				GameObject copy = (GameObject)Instantiate(oc.go, posed, pos, rot);
				return copy.comps[oc.go.comps.IndexOf(oc)];
			}
			if (!(original is GameObject g)) return original.CloneAsset();
			GameObject root = null;
			S.buildDepth++;
			try
			{
				if (g.prefabBuild != null)
				{
					root = new GameObject(g.name);
					g.prefabBuild(root);
				}
				else root = Copy(g);
				root.name = g.name + "(Clone)";
				if (posed) { root.transform.position = pos; root.transform.rotation = rot; }
			}
			finally { S.buildDepth--; }
			FlushAwake();
			return root;
		}

		// Copies a hierarchy with its components; references into the copied hierarchy are remapped.
		static GameObject Copy(GameObject source)
		{
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component from, Component to)>();
			GameObject CopyObject(GameObject src, Transform parent)
			{
				var dst = new GameObject(src.name) { layer = src.layer, activeSelf = src.activeSelf };
				map[src] = dst;
				map[src.transform] = dst.transform;
				dst.transform.SetParentRaw(parent);
				pairs.Add((src.transform, dst.transform));
				foreach (Component c in src.comps)
					if (!(c is Transform) && !c.destroyed)
					{
						Component n = (Component)Activator.CreateInstance(c.GetType(), true);
						n.go = dst;
						dst.comps.Add(n);
						map[c] = n;
						pairs.Add((c, n));
					}
				foreach (Transform k in src.transform.kids) CopyObject(k.go, dst.transform);
				return dst;
			}
			GameObject root = CopyObject(source, null);
			object Remap(object v)
			{
				if (v is Object o && map.TryGetValue(o, out Object m)) return m;
				if (v is Array arr && arr.Rank == 1)
				{
					var a = (Array)arr.Clone();
					for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i)), i);
					return a;
				}
				return v;
			}
			foreach ((Component from, Component to) in pairs)
			{
				for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						bool engineType = t.Assembly == typeof(Engine).Assembly;
						// Private fields of game scripts are never copied here, even with
						// SerializeField, which Unity's Instantiate does copy. A public field of a
						// type Unity does not serialize, such as a Dictionary, gets the very same
						// object here, where Unity leaves the copy with its own initial value.
						if (f.IsNotSerialized || (!engineType && !f.IsPublic)) continue;
						f.SetValue(to, Remap(f.GetValue(from)));
					}
				if (!(from is Transform) && !to.go.template) Register(to);
			}
			return root;
		}

		internal static void DestroyNow(Object o)
		{
			if (o is null || o.destroyed) return;
			if (o is GameObject g)
			{
				foreach (Transform k in g.transform.kids.ToArray()) DestroyNow(k.go);
				foreach (Component c in g.comps.ToArray()) Kill(c);
				g.destroyed = true;
				g.transform.SetParentRaw(null);
			}
			else if (o is Transform) Log(LogType.Error, "Destroying the transform component is not allowed.");
			else if (o is Component c)
			{
				Kill(c);
				c.go.comps.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour b && b.awoken) Call(b, b.hooks.OnDestroy);
			c.destroyed = true;
		}

		static void LoadLevel(string name)
		{
			if (!scenes.TryGetValue(name, out Action build))
			{
				Log(LogType.Error, "Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject g in S.objects.ToArray())
				if (!g.destroyed && g.transform.par == null && !g.persistent) DestroyNow(g);
			S.levelName = name;
			S.sinceLevel = 0;
			Build(build);
			Host.RaiseSceneLoaded(name);
		}

		static bool Live(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.go.activeSelf;

		static void Each(Func<MonoBehaviour, MethodInfo> hook, bool startFirst)
		{
			foreach (MonoBehaviour b in S.behaviours.ToArray())
			{
				if (!Live(b)) continue;
				if (!b.started)
				{
					if (!startFirst) continue;
					b.started = true;
					Call(b, b.hooks.Start);
					if (!Live(b)) continue;
				}
				Call(b, hook(b));
			}
		}

		// ---- one frame

		internal static void Step(float dt)
		{
			S.frameCount++;
			S.realtime += dt;
			S.deltaTime = dt * S.timeScale;
			S.time += S.deltaTime;
			S.sinceLevel += S.deltaTime;
			(S.down, S.pendDown) = (S.pendDown, S.down);
			(S.up, S.pendUp) = (S.pendUp, S.up);
			S.pendDown.Clear();
			S.pendUp.Clear();
			FlushAwake();

			Each(b => null, true);
			S.fixedAcc += S.deltaTime;
			while (S.fixedAcc >= Time.fixedDeltaTime - 1e-6f)
			{
				S.fixedAcc -= Time.fixedDeltaTime;
				S.inFixed = true;
				try { Each(b => b.hooks.FixedUpdate, false); }
				finally { S.inFixed = false; }
			}
			Each(b => b.hooks.Update, true);

			foreach (Routine r in S.routines.ToArray())
			{
				if (r.owner.destroyed) r.handle.done = true;
				if (!r.handle.done && Ready(r)) Advance(r);
			}
			S.routines.RemoveAll(r => r.handle.done);
			var dueInvokes = S.invokes.FindAll(i => i.owner.destroyed || S.time >= i.due);
			S.invokes.RemoveAll(i => i.owner.destroyed || S.time >= i.due);
			foreach (var inv in dueInvokes)
				if (!inv.owner.destroyed) Call(inv.owner, FindMethod(inv.owner.GetType(), inv.method, false));

			foreach (Animation a in S.animations.ToArray())
				if (!a.destroyed && a.go.activeSelf) a.Advance(S.deltaTime);
			Each(b => b.hooks.LateUpdate, false);

			S.records = new List<GuiRecord>();
			S.layoutX = S.layoutY = 0;
			S.layoutRow = 0;
			// OnGUI runs once per frame in this stub. Unity calls it several times a frame, at
			// least once for layout and once for repaint, plus once per input event.
			Each(b => b.hooks.OnGUI, false);
			S.drawn = S.records;
			S.presses.Clear();

			EndOfFrame();
		}

		internal static void EndOfFrame()
		{
			var dueDestroys = S.destroys.FindAll(d => d.due <= S.time);
			S.destroys.RemoveAll(d => d.due <= S.time);
			foreach (var d in dueDestroys) DestroyNow(d.obj);
			if (S.pendingLevel != null)
			{
				string name = S.pendingLevel;
				S.pendingLevel = null;
				LoadLevel(name);
			}
			S.objects.RemoveAll(g => g.destroyed);
			S.behaviours.RemoveAll(b => b.destroyed);
			S.animations.RemoveAll(a => a.destroyed);
		}

		internal static Object Template(string path, Type type)
		{
			string key = path + "|" + type;
			if (S.resources.TryGetValue(key, out Object cached)) return cached;
			string last = path.Substring(path.LastIndexOf('/') + 1);
			Object made;
			if (type == typeof(GameObject))
			{
				var root = new GameObject(last, true);
				if (prefabs.TryGetValue(path, out Action<GameObject> build))
				{
					root.prefabBuild = build;
					S.templateDepth++;
					S.buildDepth++;
					try { build(root); }
					finally { S.templateDepth--; S.buildDepth--; }
				}
				made = root;
			}
			else
			{
				made = (Object)Activator.CreateInstance(type, true);
				made.name = path;
			}
			return S.resources[key] = made;
		}

		internal static void Reset()
		{
			foreach (GameObject g in S.objects) Wipe(g);
			foreach (Object o in S.resources.Values) if (o is GameObject g) Wipe(g);
			S = new State();
		}

		static void Wipe(GameObject g)
		{
			foreach (Transform t in g.transform.Walk())
			{
				t.go.destroyed = true;
				foreach (Component c in t.go.comps) c.destroyed = true;
			}
		}
	}
}
