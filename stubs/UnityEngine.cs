// Stand-in for the Unity engine, which no registry serves: only what the game's scripts and the
// host's part call. Nothing is drawn and there is no physics; Engine.RunFrame plays one frame.
// The track is flat, so a rotation is kept as a yaw alone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;

		/// <summary>
		/// Only a null reference tests false here, whereas in Unity a destroyed object also tests
		/// false.
		/// </summary>
		public static implicit operator bool (Object o) { return !ReferenceEquals (o, null); }

		public static T FindObjectOfType<T> () where T : Object {
			return Engine.Active ().SelectMany (g => g.components).OfType<T> ().FirstOrDefault ();
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component> ();
		bool active = true;

		public GameObject (string name = "GameObject") {
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive (bool value) { active = value; }

		public T AddComponent<T> () where T : Component, new() {
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () { return components.OfType<T> ().FirstOrDefault (); }

		// Calls the named method on every script of this object that has it.
		public void SendMessage (string methodName) {
			// A message that no script takes is dropped silently here, whereas Unity's SendMessage
			// by default logs an error when nothing receives it.
			foreach (MonoBehaviour script in components.OfType<MonoBehaviour> ().ToList ())
				script.Call (methodName);
		}

		public static GameObject Find (string name) { return Engine.Active ().FirstOrDefault (g => g.name == name); }
		/// <summary>
		/// An unknown tag gives null in this stub, unlike Unity, which throws for a tag that is not
		/// defined. Any tag string is accepted, since the stub keeps no list of tags.
		/// </summary>
		public static GameObject FindGameObjectWithTag (string tag) { return Engine.Active ().FirstOrDefault (g => g.tag == tag); }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public void StartCoroutine (IEnumerator routine) { Engine.Step (routine); }

		internal void Call (string method) {
			MethodInfo m = GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null)
				m.Invoke (this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	/// <summary>
	/// The host's frame loop: the scene's objects and the coroutines that wait.
	/// </summary>
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		static readonly List<(IEnumerator routine, float resumeAt)> routines = new List<(IEnumerator, float)> ();
		static int loads;

		internal static IEnumerable<GameObject> Active () { return objects.Where (g => g.activeInHierarchy).ToList (); }

		static List<MonoBehaviour> Scripts (bool started) {
			// Only enabled scripts get Awake here, whereas Unity also calls Awake on a disabled
			// script of an active object.
			return Active ().SelectMany (g => g.components).OfType<MonoBehaviour> ().Where (b => b.enabled && b.started == started).ToList ();
		}

		// Runs a coroutine up to its next yield; WaitForSeconds counts in scaled time.
		internal static void Step (IEnumerator routine) {
			if (routine.MoveNext ()) {
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				routines.Add ((routine, Time.timeSinceLevelLoad + (wait == null ? 0 : wait.seconds)));
			}
		}

		internal static void Clear () {
			objects.Clear ();
			routines.Clear ();
			loads++;
		}

		/// <summary>
		/// One frame of the given seconds: Awake and Start for new scripts, Update, the coroutines
		/// that are due, LateUpdate. A level load ends the frame.
		/// </summary>
		public static void RunFrame (float seconds) {
			Time.deltaTime = seconds * Time.timeScale;
			Time.timeSinceLevelLoad += Time.deltaTime;
			int level = loads;
			List<MonoBehaviour> fresh;
			while ((fresh = Scripts (false)).Count > 0 && level == loads) {
				fresh.ForEach (b => { b.started = true; b.Call ("Awake"); });
				fresh.ForEach (b => { if (level == loads) b.Call ("Start"); });
			}
			foreach (MonoBehaviour b in Scripts (true).Where (b => level == loads))
				b.Call ("Update");
			foreach (var due in routines.Where (r => r.resumeAt <= Time.timeSinceLevelLoad).ToList ()) {
				if (level != loads)
					return;
				routines.Remove (due);
				Step (due.routine);
			}
			foreach (MonoBehaviour b in Scripts (true).Where (b => level == loads))
				b.Call ("LateUpdate");
		}
	}

	public class Transform : Component {
		public Transform parent { get; private set; }
		readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		float localYaw;

		// Keeps the world position and yaw, as Unity's SetParent does by default.
		public void SetParent (Transform newParent) {
			Vector3 worldPosition = position, worldAngles = eulerAngles;
			if (parent != null)
				parent.children.Remove (this);
			parent = newParent;
			if (parent != null)
				parent.children.Add (this);
			position = worldPosition;
			eulerAngles = worldAngles;
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children [index]; }

		float parentYaw { get { return parent == null ? 0 : parent.eulerAngles.y; } }
		public Vector3 localEulerAngles {
			get { return new Vector3 (0, localYaw, 0); }
			set { localYaw = Mathf.Repeat (value.y, 360); }
		}
		public Vector3 eulerAngles {
			get { return new Vector3 (0, Mathf.Repeat (parentYaw + localYaw, 360), 0); }
			set { localYaw = Mathf.Repeat (value.y - parentYaw, 360); }
		}
		public Vector3 forward { get { return Turn (new Vector3 (0, 0, 1), eulerAngles.y); } }
		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + Turn (localPosition, parentYaw); }
			set { localPosition = parent == null ? value : Turn (value - parent.position, -parentYaw); }
		}

		static Vector3 Turn (Vector3 v, float yaw) {
			float cos = (float)Math.Cos (yaw * Mathf.Deg2Rad), sin = (float)Math.Sin (yaw * Mathf.Deg2Rad);
			return new Vector3 (v.x * cos + v.z * sin, v.y, v.z * cos - v.x * sin);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }

		public static float Distance (Vector3 a, Vector3 b) {
			Vector3 d = a - b;
			return (float)Math.Sqrt (d.x * d.x + d.y * d.y + d.z * d.z);
		}
	}

	public static class Mathf {
		public const float Deg2Rad = (float)(Math.PI / 180), Rad2Deg = (float)(180 / Math.PI);
		public static float Atan2 (float y, float x) { return (float)Math.Atan2 (y, x); }
		public static float Repeat (float t, float length) { return t - (float)Math.Floor (t / length) * length; }

		// Interpolates along the shorter way round.
		public static float LerpAngle (float a, float b, float t) {
			return a + (Repeat (b - a + 180, 360) - 180) * Math.Clamp (t, 0, 1);
		}
	}

	public static class Time {
		public static float timeScale = 1;
		public static float deltaTime { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public static class Application {
		public static int loadedLevel { get; private set; }

		// Drops the scene's objects and coroutines; the host builds the level's scene.
		public static void LoadLevel (int index) {
			// The old scene is dropped within this call, whereas Unity does not load a level
			// during the call itself.
			loadedLevel = index;
			Time.timeSinceLevelLoad = 0;
			Engine.Clear ();
		}
	}

	public static class PlayerPrefs {
		static readonly Dictionary<string, int> ints = new Dictionary<string, int> ();
		public static int GetInt (string key, int defaultValue = 0) { return ints.TryGetValue (key, out int value) ? value : defaultValue; }
		public static void SetInt (string key, int value) { ints [key] = value; }
		/// <summary>
		/// Does nothing, and the values live in memory only for this run, whereas Unity writes them
		/// to storage so they last between runs.
		/// </summary>
		public static void Save () { }
		public static void DeleteAll () { ints.Clear (); }
	}

	public static class Random {
		static readonly System.Random random = new System.Random ();
		public static int Range (int min, int max) { return random.Next (min, max); }
		public static float Range (float min, float max) { return min + (float)random.NextDouble () * (max - min); }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine (message); }
	}

	public static class Screen {
		/// <summary>
		/// A fixed size, whereas Unity reports the real size of the screen or window.
		/// </summary>
		public static readonly int width = 1280, height = 720;
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color (1, 1, 1); } }
		public static Color red { get { return new Color (1, 0, 0); } }
	}

	public class Material : Object {
		public Color color = Color.white;
	}

	public class MeshRenderer : Component {
		public Material material;
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour {
		public LightShadows shadows;
		public float intensity = 1;
	}

	public class Camera : Behaviour {
		public static Camera main {
			get {
				GameObject camera = GameObject.FindGameObjectWithTag ("MainCamera");
				return camera == null ? null : camera.GetComponent<Camera> ();
			}
		}
	}

	public class GUITexture : Behaviour {
		public Rect pixelInset;
	}

	public class ParticleSystem : Component {
		public bool enableEmission;
	}

	public class Collider : Component { }

	public struct ContactPoint {
		public Vector3 point;
	}

	public class Collision {
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}
}

namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text = "";
	}

	public class Image : Behaviour { }
}

namespace UnityEngine.Events { }

namespace UnityEngine.EventSystems { }
