// Stands in for Unity's object model: Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour and the coroutine yield types (Unity 3: each object has its own `active` flag).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objName = "";
		public virtual string name { get => objName; set => objName = value; }

		static bool IsNull(Object o) => o is null || o.destroyed;
		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object b ? this == b : o == null && IsNull(this);
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Destroy(obj, 0);
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.S.destroys.Add((obj, Engine.S.time + t)); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null) g.persistent = true;
		}
		public static Object Instantiate(Object original) => Engine.Instantiate(original, false, default, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Engine.Instantiate(original, true, position, rotation);
		internal Object CloneAsset() { Object o = (Object)MemberwiseClone(); o.name = name + "(Clone)"; return o; }
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> comps = new List<Component>();
		[NonSerialized] internal bool template, persistent, activeSelf = true;
		[NonSerialized] internal Action<GameObject> prefabBuild;
		public int layer;
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Engine.S.templateDepth > 0) { }
		internal GameObject(string name, bool template)
		{
			this.name = name;
			this.template = template;
			transform = new Transform { go = this };
			comps.Add(transform);
			if (!template) Engine.S.objects.Add(this);
		}

		public bool active
		{
			get => activeSelf;
			set { activeSelf = value; if (value) Engine.FlushAwake(); }
		}
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in transform.Walk()) t.go.activeSelf = state;
			if (state) Engine.FlushAwake();
		}

		/// <summary>
		/// When nothing matches, this stub makes and returns a new empty object with that name,
		/// where Unity returns null. Host.Find also falls back to an inactive object, which Unity's
		/// GameObject.Find never returns.
		/// </summary>
		public static GameObject Find(string name) => Host.Find(name) ?? new GameObject(name);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			if (!template) Engine.Register(c);
			return c;
		}

		internal Component Existing(Type type)
		{
			foreach (Component c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(Type type)
		{
			Component c = Existing(type);
			if (c != null) return c;
			// Built-in components exist on every object: the placeholders for missing art get them too.
			if (type == typeof(Renderer)) return AddComponent(typeof(MeshRenderer));
			if (type == typeof(Collider)) return AddComponent(typeof(MeshCollider));
			// Unity returns null for any of these built-in types when the object lacks one; this
			// stub adds one and returns it instead.
			if (type == typeof(Animation) || type == typeof(Camera) || type == typeof(Rigidbody) || type == typeof(ParticleEmitter))
				return AddComponent(type);
			return null;
		}
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			var list = new List<T>();
			foreach (Transform t in transform.Walk())
				foreach (Component c in t.go.comps) if (c is T x && !c.destroyed) list.Add(x);
			return list.ToArray();
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null);
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in comps.ToArray())
				if (c is MonoBehaviour b && !b.destroyed)
				{
					MethodInfo m = Engine.FindMethod(b.GetType(), methodName, value != null);
					// A name with no matching method is skipped silently here; Unity's default
					// SendMessage logs an error when no receiver is found.
					if (m != null) Engine.Call(b, m, m.GetParameters().Length == 1 ? new[] { value } : null);
				}
		}

		public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));
		public Collider collider => (Collider)GetComponent(typeof(Collider));
		public Rigidbody rigidbody => (Rigidbody)GetComponent(typeof(Rigidbody));
		public Camera camera => (Camera)GetComponent(typeof(Camera));
		public Animation animation => (Animation)GetComponent(typeof(Animation));
		public ParticleEmitter particleEmitter => (ParticleEmitter)GetComponent(typeof(ParticleEmitter));
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go?.name; set => go.name = value; }
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponent<T>() where T : Component => go.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() where T : Component => go.GetComponentsInChildren<T>();
		public void SendMessage(string methodName) => go.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
		public Renderer renderer => go.renderer;
		public Collider collider => go.collider;
		public Rigidbody rigidbody => go.rigidbody;
		public Camera camera => go.camera;
		public Animation animation => go.animation;
		public ParticleEmitter particleEmitter => go.particleEmitter;
	}

	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;
		[NonSerialized] internal Transform par;
		[NonSerialized] internal List<Transform> kids = new List<Transform>();

		internal IEnumerable<Transform> Walk()
		{
			yield return this;
			foreach (Transform k in kids.ToArray())
				foreach (Transform t in k.Walk()) yield return t;
		}
		public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
		public Transform root => par == null ? this : par.root;

		public Transform parent
		{
			get => par;
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParentRaw(value);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				ls = new Vector3(ps.x != 0 ? s.x / ps.x : s.x, ps.y != 0 ? s.y / ps.y : s.y, ps.z != 0 ? s.z / ps.z : s.z);
			}
		}
		internal void SetParentRaw(Transform value)
		{
			par?.kids.Remove(this);
			par = value;
			value?.kids.Add(this);
		}

		// Finds a child by relative path; a missing segment becomes an empty child (placeholder art).
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform k in t.kids) if (!k.destroyed && k.name == part) { next = k; break; }
				if (next == null)
				{
					next = new GameObject(part, t.go.template).transform;
					next.SetParentRaw(t);
				}
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 position
		{
			get => par == null ? lp : par.TransformPoint(lp);
			set => lp = par == null ? value : par.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => par == null ? lr : par.rotation * lr;
			set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		internal Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 w = lp + lr * Vector3.Scale(ls, p);
			return par == null ? w : par.TransformPoint(w);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = (par == null ? p : par.InverseTransformPoint(p)) - lp;
			l = Quaternion.Inverse(lr) * l;
			return new Vector3(ls.x != 0 ? l.x / ls.x : 0, ls.y != 0 ? l.y / ls.y : 0, ls.z != 0 ? l.z / ls.z : 0);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public void Translate(Vector3 v) => Translate(v, Space.Self);
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
		public void Translate(Vector3 v, Space relativeTo) => position += relativeTo == Space.Self ? TransformDirection(v) : v;
		public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) lr = lr * q;
			else rotation = q * rotation;
		}
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field in this stub: setting it runs no OnEnable or OnDisable, as setting Unity's
		/// enabled property does.
		/// </summary>
		public bool enabled = true;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction { internal bool done; }

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;
		[NonSerialized] internal Engine.Hooks hooks;
		public MonoBehaviour() { hooks = Engine.HooksOf(GetType()); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var r = new Engine.Routine { owner = this, it = routine, handle = new Coroutine() };
			Engine.S.routines.Add(r);
			Engine.Advance(r);
			return r.handle;
		}
		public void Invoke(string methodName, float time) => Engine.S.invokes.Add((this, methodName, Engine.S.time + time));
	}
}
