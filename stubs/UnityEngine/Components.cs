// Stands in for Unity's built-in components and assets: renderers, materials, meshes, textures,
// rigidbodies, colliders and collisions, cameras and ray casts, animations, audio and particles.
// Nothing is rendered and no physics is simulated; each keeps the state the scripts set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int w, h;
		public int width => w;
		public int height => h;
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	// Keeps the bytes it was given (LoadImage) and the pixels set on it.
	public class Texture2D : Texture
	{
		Color[] pixels;
		byte[] bytes;
		internal Texture2D() { w = h = 2; }
		public Texture2D(int width, int height) { w = width; h = height; }
		/// <summary>
		/// The format and mipmap arguments are ignored here. In Unity they set the pixel format and
		/// whether a mip chain is made.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		Color[] Pixels => pixels ??= new Color[w * h];
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) Pixels[y * w + x] = color; }
		public Color GetPixel(int x, int y) => Pixels[Math.Clamp(y, 0, h - 1) * w + Math.Clamp(x, 0, w - 1)];
		public void Apply() { }

		/// <summary>
		/// Only a PNG's width and height are read from its header. The pixels are not decoded and
		/// read back as clear black, and true is returned for any data. Unity decodes PNG or JPG
		/// pixels and returns false for data it cannot load.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			bytes = data;
			pixels = null;
			if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
				h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			}
			return true;
		}

		// The kept bytes, else the pixels as an 8-bit RGBA PNG (rows bottom-up in Unity, top-down in PNG).
		public byte[] EncodeToPNG()
		{
			// Pixels set after LoadImage are left out of the result here, whereas Unity encodes
			// the texture's current pixels.
			if (bytes != null) return bytes;
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					Color32 c = GetPixel(x, y);
					raw.Write(new[] { c.r, c.g, c.b, c.a });
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			void Chunk(string type, byte[] data)
			{
				byte[] head = { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length };
				byte[] body = new byte[4 + data.Length];
				System.Text.Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
				data.CopyTo(body, 4);
				uint crc = 0xFFFFFFFF;
				foreach (byte b in body)
				{
					crc ^= b;
					for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
				}
				crc = ~crc;
				png.Write(head);
				png.Write(body);
				png.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
			}
			Chunk("IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w,
				(byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 6, 0, 0, 0 });
			Chunk("IDAT", z.ToArray());
			Chunk("IEND", new byte[0]);
			return png.ToArray();
		}
	}

	public class Material : Object
	{
		public Texture mainTexture;
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material() { }
		public Material(Material source)
		{
			if (source == null) return;
			name = source.name;
			mainTexture = source.mainTexture;
			offsets = new Dictionary<string, Vector2>(source.offsets);
			colors = new Dictionary<string, Color>(source.colors);
		}
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public void SetColor(string propertyName, Color color) => colors[propertyName] = color;
		public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : Color.white;
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
		public void SetTextureOffset(string propertyName, Vector2 offset) => offsets[propertyName] = offset;
		public Vector2 GetTextureOffset(string propertyName) => offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero;
	}

	public class Renderer : Component
	{
		public bool enabled = true, castShadows = true, receiveShadows = true;
		public Material sharedMaterial = new Material { name = "Default-Diffuse" };
		[NonSerialized] bool instanced;
		// One instance per renderer, made from the shared material on first use, as in Unity.
		public Material material
		{
			get
			{
				if (!instanced) { sharedMaterial = new Material(sharedMaterial); sharedMaterial.name += " (Instance)"; instanced = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; instanced = true; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }
	public class TrailRenderer : Renderer { public float time = 5; }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public void Clear()
		{
			vertices = normals = new Vector3[0];
			colors = new Color[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[NonSerialized] bool instanced;
		public Mesh mesh
		{
			get
			{
				if (!instanced) { sharedMesh = sharedMesh == null ? new Mesh() : (Mesh)sharedMesh.CloneAsset(); instanced = true; }
				return sharedMesh;
			}
			set { sharedMesh = value; instanced = true; }
		}
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	// Keeps its fields; forces change velocities; nothing is integrated.
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool isKinematic;
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		static Vector3 Change(Vector3 v, ForceMode mode, float mass) =>
			mode == ForceMode.Force ? v * Time.fixedDeltaTime / mass : mode == ForceMode.Impulse ? v / mass
			: mode == ForceMode.Acceleration ? v * Time.fixedDeltaTime : v;
		public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
		public void AddForce(Vector3 force, ForceMode mode) => velocity += Change(force, mode, mass);
		public void AddTorque(Vector3 torque) => AddTorque(torque, ForceMode.Force);
		public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += Change(torque, mode, mass);
		public void MoveRotation(Quaternion rot) => rotation = rot;
	}

	public class Collider : Component { public bool enabled = true; }
	public class MeshCollider : Collider { }
	public class BoxCollider : Collider { }

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject;
		public Transform transform;
		public Rigidbody rigidbody;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60, depth;
		public float fov { get => fieldOfView; set => fieldOfView = value; }
		public static Camera main
		{
			get
			{
				// Takes the first enabled camera on an active object, whatever its tag. Unity's
				// Camera.main is the first enabled camera tagged MainCamera.
				foreach (GameObject g in Engine.S.objects)
					if (!g.destroyed && g.activeSelf && g.Existing(typeof(Camera)) is Camera c && c.enabled) return c;
				return null;
			}
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			float t = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float x = (2 * position.x / Screen.width - 1) * t * Screen.width / Screen.height, y = (2 * position.y / Screen.height - 1) * t;
			return new Ray(transform.position, transform.TransformDirection(new Vector3(x, y, 1)));
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider?.transform;
	}

	// Nothing is there to hit: no physics world is simulated.
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = default; return false; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public void ClearParticles() { }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Fixed at 1 s and writable here. In Unity, length is read-only and is the clip's real
		/// duration.
		/// </summary>
		public float length = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		[NonSerialized] float startedAt = float.NaN;
		public bool isPlaying => !float.IsNaN(startedAt) && clip != null && (loop || Time.realtimeSinceStartup < startedAt + clip.length);
		public void Play()
		{
			if (clip == null) return;
			startedAt = Time.realtimeSinceStartup;
			Host.RaiseAudio("play " + clip.name);
		}
		public void Stop()
		{
			if (float.IsNaN(startedAt)) return;
			startedAt = float.NaN;
			Host.RaiseAudio("stop " + clip?.name);
		}
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

	// A clip of a fixed length of 1 s that plays by time; no pose is sampled.
	public class AnimationState
	{
		public string name;
		public float time, speed = 1, length = 1, weight;
		public bool enabled;
		public int layer;
		public WrapMode wrapMode;
		internal bool queued;
		public static implicit operator bool(AnimationState s) => s != null;
	}

	public class Animation : Behaviour, IEnumerable
	{
		public WrapMode wrapMode;
		[NonSerialized] internal Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			// Any name gets a state made on first use, so the lookup never gives null. Unity
			// returns null for a name the Animation has no clip for.
			get
			{
				if (!states.TryGetValue(name, out AnimationState s))
					states[name] = s = new AnimationState { name = name, wrapMode = wrapMode };
				return s;
			}
		}
		public IEnumerator GetEnumerator() => new List<AnimationState>(states.Values).GetEnumerator();
		public bool isPlaying { get { foreach (var s in states.Values) if (s.enabled) return true; return false; } }
		public bool IsPlaying(string name) => states.TryGetValue(name, out AnimationState s) && s.enabled;

		// Without a name, the first clip the object has (a blank one when it has none).
		public bool Play() => Play(states.Count > 0 ? new List<string>(states.Keys)[0] : "Default");
		public bool Play(string name) => Play(name, PlayMode.StopSameLayer);
		/// <summary>
		/// Always returns true here. Unity returns false when no clip by that name exists.
		/// </summary>
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			foreach (AnimationState o in states.Values)
				if (o != s && !o.queued && (mode == PlayMode.StopAll || o.layer == s.layer)) Halt(o);
			s.enabled = true;
			s.weight = 1;
			return true;
		}
		/// <summary>
		/// The fade length is ignored: the clip switches at once with full weight, where Unity
		/// blends the weights over fadeLength.
		/// </summary>
		public void CrossFade(string name) => Play(name);
		public void CrossFade(string name, float fadeLength) => Play(name);
		public void CrossFade(string name, float fadeLength, PlayMode mode) => Play(name, mode);

		// The queued copy starts once the other clips of its layer have stopped (or at once with PlayNow).
		public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode queue, PlayMode mode)
		{
			// fadeLength is not used and mode is never read in this stub, where Unity uses both
			// for the queued fade.
			AnimationState src = this[name];
			var s = new AnimationState { name = name + " - Queued Clone", queued = true, wrapMode = src.wrapMode,
				speed = src.speed, layer = src.layer, length = src.length };
			states[s.name] = s;
			if (queue == QueueMode.PlayNow) Begin(s);
			return s;
		}
		void Begin(AnimationState s)
		{
			s.queued = false;
			Play(s.name);
		}

		static void Halt(AnimationState s) { s.enabled = false; s.time = 0; }
		public void Stop() { foreach (var s in states.Values) Halt(s); }
		public void Stop(string name) { if (states.TryGetValue(name, out AnimationState s)) Halt(s); }
		/// <summary>
		/// Empty here. Unity applies the current pose of the playing states to the object.
		/// </summary>
		public void Sample() { }

		internal void Advance(float dt)
		{
			foreach (AnimationState s in new List<AnimationState>(states.Values))
			{
				if (s.queued)
				{
					bool busy = false;
					foreach (var o in states.Values) busy |= o.enabled && !o.queued && o.layer == s.layer;
					if (!busy) Begin(s);
					continue;
				}
				if (!s.enabled) continue;
				s.time += s.speed * dt;
				bool once = s.wrapMode == WrapMode.Default || s.wrapMode == WrapMode.Once;
				bool ended = s.speed >= 0 ? s.time >= s.length : s.time <= 0;
				if (s.wrapMode == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0, s.length);
				else if (once && ended)
				{
					Halt(s);
					if (s.name.EndsWith(" - Queued Clone")) states.Remove(s.name);
				}
			}
		}
	}
}
