// Stand-in for the Unity engine (UnityEngine, Unity 4 API), which no registry serves: only the members
// that the project's scripts call, plus Engine, the host's entry that runs one frame. No renderer, no
// physics simulation, no audio: device calls are recorded in Engine.log for the host to show. The camera
// is orthographic and looks along +z; box colliders are axis-aligned boxes around their object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public static float Distance(Vector3 a, Vector3 b) { return (float)Math.Sqrt((a - b).sqrMagnitude); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public override string ToString() { return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Degrees, turned about z, then x, then y.
		public static Quaternion Euler(Vector3 euler) {
			double h = Math.PI / 360.0;
			Quaternion qx = new Quaternion((float)Math.Sin(euler.x * h), 0f, 0f, (float)Math.Cos(euler.x * h));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(euler.y * h), 0f, (float)Math.Cos(euler.y * h));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(euler.z * h), (float)Math.Cos(euler.z * h));
			return qy * qx * qz;
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0f) * new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Time {
		public static float deltaTime;
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static int seed { set { random = new System.Random(value); } }
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public class Object {
		public string name;

		public static Object Instantiate(Object original) {
			GameObject source = (GameObject)original;
			return Instantiate(original, source.transform.position, source.transform.rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.SetActive(source.activeSelf);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.transform.localScale = source.transform.localScale;
			// Only the components are copied; child objects are not cloned, unlike Unity, which
			// copies the whole hierarchy.
			foreach (Component component in source.components) {
				copy.components.Add(component.CloneTo(copy));
			}
			Engine.Log("spawn " + copy.name);
			return copy;
		}

		/// <summary>
		/// Removal happens at once, in the middle of the frame; Unity only destroys the object
		/// after the current Update loop.
		/// </summary>
		public static void Destroy(Object obj) {
			GameObject go = obj as GameObject;
			if (go != null && Engine.objects.Remove(go)) {
				go.destroyed = true;
				Engine.Log("destroy " + go.name);
			}
			if (obj is Component) {
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public sealed class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		public Transform transform;
		internal List<Component> components = new List<Component>();
		internal bool destroyed;
		bool active = true;

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			Engine.objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { active = value; }
		public Animation animation { get { return (Animation)GetComponent(typeof(Animation)); } }
		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }

		public Component GetComponent(Type type) {
			return components.Find(type.IsInstanceOfType);
		}

		public Component AddComponent(Type type) {
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(required.type) == null) AddComponent(required.type);
			}
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		// Calls the method of that name, public or not, on each script of this object.
		public void SendMessage(string methodName, object value) {
			foreach (Component component in components.ToArray()) {
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				// A name no script has is skipped without a word here, whereas Unity by default
				// logs an error when a message finds no receiver.
				if (method != null) method.Invoke(component, new object[] { value });
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Animation animation { get { return gameObject.animation; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

		internal Component CloneTo(GameObject owner) {
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Transform : Component {
		/// <summary>
		/// Position is stored per object and never follows the parent, unlike Unity, where moving a
		/// parent carries its children along.
		/// </summary>
		public Vector3 position;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		public Quaternion rotation = Quaternion.identity;
		public Transform parent;
		Vector3 euler;

		public Vector3 eulerAngles {
			get { return euler; }
			set { euler = value; rotation = Quaternion.Euler(value); }
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public void StartCoroutine(IEnumerator routine) { Engine.Resume(routine); }
		public static void print(object message) { Engine.Log("print " + message); }
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Play and CrossFade start a clip at once; it plays for its length: clipLength[name], else one second.
	// An infinite length loops.
	public class Animation : Component {
		public Dictionary<string, float> clipLength = new Dictionary<string, float>();
		string clip;
		double start;

		public void Play(string name) {
			clip = name;
			start = Engine.time;
			Engine.Log("anim " + gameObject.name + " " + name);
		}

		public void CrossFade(string name) { Play(name); }
		public void Stop() { clip = null; }
		public bool IsPlaying(string name) { return clip == name && isPlaying; }

		public bool isPlaying {
			get {
				float length;
				if (clip == null || !clipLength.TryGetValue(clip, out length)) length = 1f;
				return clip != null && Engine.time - start < length - 1e-4;
			}
		}
	}

	public class Material : Object {
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Component {
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Engine.Log("sound " + clip.name); }
	}

	public class ParticleSystem : Component {
		public void Play() { Engine.Log("effect " + gameObject.name); }
	}

	public static class Handheld {
		public static void Vibrate() { Engine.Log("vibrate"); }
	}

	public static class Application {
		public static void Quit() {
			Engine.quit = true;
			Engine.Log("quit");
		}
	}

	public class CharacterController : Component {
		public void Move(Vector3 motion) { transform.position = transform.position + motion; }
	}

	// GetInt and SetInt on a key=value file: the one that Use names, written at each SetInt.
	public static class PlayerPrefs {
		static string path;
		static Dictionary<string, int> values = new Dictionary<string, int>();

		public static void Use(string file) {
			path = file;
			values.Clear();
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file)) {
				string[] pair = line.Split('=');
				if (pair.Length == 2) values[pair[0].Trim()] = int.Parse(pair[1]);
			}
		}

		public static int GetInt(string key) {
			int value;
			values.TryGetValue(key, out value);
			return value;
		}

		/// <summary>
		/// The whole file is rewritten on every SetInt, whereas Unity writes prefs to disk only on
		/// PlayerPrefs.Save or on quit.
		/// </summary>
		public static void SetInt(string key, int value) {
			values[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in values) lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(path, lines);
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public enum KeyCode { Escape, Home }

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	// Fed by the host, frame by frame.
	public static class Input {
		public static List<Touch> touches = new List<Touch>();
		public static List<KeyCode> keys = new List<KeyCode>();
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit {
		public Vector3 point;
		public Collider collider;
	}

	public class Collider : Component {
	}

	public class BoxCollider : Collider {
		public Vector3 size = new Vector3(1f, 1f, 1f);
	}

	public class Camera : Component {
		/// <summary>
		/// The camera is always orthographic with a fixed 640 × 960 pixel view; Unity takes the
		/// size from the screen.
		/// </summary>
		public float orthographicSize = 5f, pixelWidth = 640f, pixelHeight = 960f;

		public static Camera main {
			get {
				GameObject go = Engine.objects.Find(o => o.tag == "MainCamera" && o.activeInHierarchy);
				return go == null ? null : (Camera)go.GetComponent(typeof(Camera));
			}
		}

		float unit { get { return orthographicSize * 2f / pixelHeight; } }

		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 offset = new Vector3((position.x - pixelWidth / 2f) * unit, (position.y - pixelHeight / 2f) * unit, 0f);
			return new Ray(transform.position + offset, new Vector3(0f, 0f, 1f));
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 offset = position - transform.position;
			return new Vector3(offset.x / unit + pixelWidth / 2f, offset.y / unit + pixelHeight / 2f, offset.z);
		}
	}

	public static class Physics {
		// The nearest active box collider that the ray meets within distance.
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) {
			hit = new RaycastHit();
			float best = distance;
			foreach (GameObject go in Engine.objects) {
				BoxCollider box = go.activeInHierarchy ? (BoxCollider)go.GetComponent(typeof(BoxCollider)) : null;
				if (box == null) continue;
				Vector3 from = ray.origin - go.transform.position;
				float[] o = { from.x, from.y, from.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
				float[] half = { box.size.x / 2f, box.size.y / 2f, box.size.z / 2f };
				float near = 0f, far = best;
				for (int i = 0; i < 3; i++) {
					if (d[i] == 0f) {
						if (Math.Abs(o[i]) > half[i]) far = -1f;
						continue;
					}
					float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far) {
					best = near;
					hit.point = ray.origin + ray.direction * near;
					hit.collider = box;
				}
			}
			return hit.collider != null;
		}
	}

	// The host's side of the engine: the world, what the device was asked (log), and one frame at a time.
	public static class Engine {
		public static List<GameObject> objects = new List<GameObject>();
		public static List<string> log = new List<string>();
		public static double time;
		public static bool quit;
		static List<KeyValuePair<IEnumerator, double>> waiting = new List<KeyValuePair<IEnumerator, double>>();

		public static void Reset() {
			objects.Clear();
			log.Clear();
			waiting.Clear();
			Input.touches.Clear();
			Input.keys.Clear();
			time = 0;
			quit = false;
		}

		public static void Log(string line) { log.Add(line); }

		// Start (once) and Update of every active script, then the coroutines whose wait is over.
		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			time += deltaTime;
			foreach (GameObject go in objects.ToArray()) {
				foreach (Component component in go.components.ToArray()) {
					MonoBehaviour script = component as MonoBehaviour;
					if (script == null || !go.activeInHierarchy || !go.components.Contains(script)) continue;
					if (!script.started) {
						script.started = true;
						Call(script, "Start");
					}
					Call(script, "Update");
				}
			}
			foreach (KeyValuePair<IEnumerator, double> routine in waiting.ToArray()) {
				if (routine.Value > time + 1e-4) continue;
				waiting.Remove(routine);
				Resume(routine.Key);
			}
		}

		static void Call(MonoBehaviour script, string name) {
			MethodInfo method = script.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method == null) return;
			try {
				method.Invoke(script, null);
			} catch (TargetInvocationException e) {
				Log("exception " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			}
		}

		// Runs the body up to its next yield; a WaitForSeconds puts it back for that long.
		internal static void Resume(IEnumerator routine) {
			try {
				if (!routine.MoveNext()) return;
			} catch (Exception e) {
				Log("exception " + e.GetType().Name + ": " + e.Message);
				return;
			}
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			// A coroutine that starts in a script's Update and yields null is due at the current
			// time, so Frame resumes it in the same frame; Unity resumes it in the next frame.
			waiting.Add(new KeyValuePair<IEnumerator, double>(routine, time + (wait == null ? 0f : wait.seconds)));
		}
	}
}
