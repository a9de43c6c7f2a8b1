// Plain stand-in for the Unity engine: only the members this project calls, and the engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T> (); }
		public Component GetComponent (string type) { return gameObject.GetComponent (type); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void StartCoroutine (string methodName)
		{
			MethodInfo method = GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Engine.Run ((IEnumerator)method.Invoke (this, BindingFlags.DoNotWrapExceptions, null, null, null));
		}
	}

	public class GameObject
	{
		internal static List<GameObject> scene = new List<GameObject> ();
		internal List<Component> components = new List<Component> ();
		public string name;
		public string tag = "Untagged";
		public bool activeSelf = true;
		public Transform transform;

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			scene.Add (this);
		}

		public GameObject gameObject { get { return this; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive (bool value) { activeSelf = value; }

		public T AddComponent<T> () where T : Component, new()
		{
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () where T : Component
		{
			foreach (Component c in components)
				if (c is T) return (T)c;
			return null;
		}

		public Component GetComponent (string type)
		{
			foreach (Component c in components)
				if (c.GetType ().Name == type) return c;
			return null;
		}

		/// <summary>
		/// Searches inactive children too, whereas Unity's parameterless GetComponentInChildren
		/// skips components on inactive objects.
		/// </summary>
		public T GetComponentInChildren<T> () where T : Component
		{
			T found = GetComponent<T> ();
			foreach (Transform child in transform)
				if (found == null) found = child.gameObject.GetComponentInChildren<T> ();
			return found;
		}

		public static GameObject Find (string name)
		{
			string[] path = name.Split ('/');
			foreach (GameObject go in scene) {
				Transform t = go.transform;
				int i = path.Length - 1;
				while (i >= 0 && t != null && t.gameObject.name == path [i]) {
					t = t.parent;
					i--;
				}
				if (i < 0 && go.activeInHierarchy) return go;
			}
			return null;
		}

		/// <summary>
		/// Calls the method on each component that has it and does nothing when none does, whereas
		/// Unity's SendMessage by default logs an error when no receiver is found.
		/// </summary>
		public void SendMessage (string methodName, object value)
		{
			foreach (Component c in components.ToArray ())
				Engine.Send (c, methodName, value);
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Quaternion rotation;

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null) parentTransform.children.Remove (this);
				parentTransform = value;
				if (value != null) value.children.Add (this);
			}
		}

		/// <summary>
		/// World position is the parent's position plus the local one; unlike Unity, parent
		/// rotation and scale are ignored.
		/// </summary>
		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public IEnumerator GetEnumerator () { return children.GetEnumerator (); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 up { get { return new Vector2 (0, 1); } }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }

		public static float Angle (Vector2 from, Vector2 to)
		{
			double lengths = Math.Sqrt ((from.x * from.x + from.y * from.y) * (to.x * to.x + to.y * to.y));
			if (lengths == 0) return 0;
			return (float)(Math.Acos (Math.Clamp ((from.x * to.x + from.y * to.y) / lengths, -1, 1)) * 180 / Math.PI);
		}

		public static float Distance (Vector2 a, Vector2 b) { return (float)Math.Sqrt ((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y)); }
		public override string ToString () { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public override string ToString () { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Quaternion
	{
		public Vector3 eulerAngles;
		/// <summary>
		/// Keeps the angles as given, so eulerAngles can be negative or beyond 360, whereas Unity
		/// reports them normalized to 0 to 360.
		/// </summary>
		public static Quaternion Euler (float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3 (x, y, z) }; }
	}

	public static class Mathf
	{
		public const float Rad2Deg = (float)(180 / Math.PI);
		public static bool Approximately (float a, float b) { return Math.Abs (b - a) < Math.Max (1E-06f * Math.Max (Math.Abs (a), Math.Abs (b)), float.Epsilon * 8); }
		public static float Abs (float f) { return Math.Abs (f); }
		public static int RoundToInt (float f) { return (int)Math.Round (f); }
		public static float Atan2 (float y, float x) { return (float)Math.Atan2 (y, x); }
	}

	public static class Time
	{
		public static float deltaTime;
		public static float timeScale = 1;
		public static float time;
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> strings = new Dictionary<string, string> ();
		static Dictionary<string, int> ints = new Dictionary<string, int> ();
		public static string GetString (string key) { string v; return strings.TryGetValue (key, out v) ? v : ""; }
		public static void SetString (string key, string value) { strings [key] = value; }
		public static int GetInt (string key) { int v; return ints.TryGetValue (key, out v) ? v : 0; }
		public static void SetInt (string key, int value) { ints [key] = value; }
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string loadedLevelName = "";
		/// <summary>
		/// Only logs the URL; unlike Unity, nothing is opened.
		/// </summary>
		public static void OpenURL (string url) { Debug.Log ("OpenURL " + url); }
		/// <summary>
		/// Only logs and records the name; unlike Unity, no scene is loaded and the current objects
		/// stay.
		/// </summary>
		public static void LoadLevel (string name) { Debug.Log ("LoadLevel " + name); loadedLevelName = name; }
		public static AsyncOperation LoadLevelAsync (string name) { LoadLevel (name); return new AsyncOperation (); }
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying;
		public void Play () { if (enabled) isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool> ();
		public void SetBool (string name, bool value) { bools [name] = value; }
		public bool GetBool (string name) { bool v; return bools.TryGetValue (name, out v) && v; }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Returns the position unchanged, whereas Unity projects it through the camera into pixel
		/// coordinates.
		/// </summary>
		public Vector3 WorldToScreenPoint (Vector3 position) { return position; }
	}

	public struct RaycastHit { }

	public class AsyncOperation { }

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	/// <summary>The engine's own part: the scene, the frame loop and the coroutines.</summary>
	public static class Engine
	{
		class Routine { public IEnumerator body; public double wait; }
		static List<Routine> routines = new List<Routine> ();

		public static void NewScene ()
		{
			GameObject.scene.Clear ();
			routines.Clear ();
			Time.time = 0;
			Time.timeScale = 1;
		}

		public static void Frame (float dt)
		{
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (Routine r in routines)
				r.wait -= Time.deltaTime;
			List<MonoBehaviour> live = new List<MonoBehaviour> ();
			foreach (GameObject go in GameObject.scene.ToArray ())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour && ((MonoBehaviour)c).enabled) live.Add ((MonoBehaviour)c);
			foreach (MonoBehaviour b in live)
				if (!b.started) {
					b.started = true;
					Send (b, "Start", null);
				}
			foreach (MonoBehaviour b in live)
				Send (b, "Update", null);
			foreach (Routine r in routines.ToArray ())
				if (r.wait <= 0) {
					routines.Remove (r);
					Run (r.body);
				}
			foreach (MonoBehaviour b in live)
				Send (b, "LateUpdate", null);
		}

		internal static void Run (IEnumerator body)
		{
			if (!body.MoveNext ()) return;
			WaitForSeconds w = body.Current as WaitForSeconds;
			routines.Add (new Routine { body = body, wait = w == null ? 0 : w.seconds });
		}

		internal static void Send (Component target, string methodName, object value)
		{
			MethodInfo method = target.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
				method.Invoke (target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters ().Length == 0 ? null : new[] { value }, null);
		}
	}
}
