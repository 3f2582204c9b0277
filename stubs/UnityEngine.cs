// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement).
// Unity does not run here: this holds only the members the scripts in src/ call, what example/ needs
// to build scenes, and a small frame driver (EngineLoop) that does the engine's own part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public float magnitude => MathF.Sqrt (x * x + y * y + z * z);
		public Vector3 normalized => magnitude > 0 ? new Vector3 (x / magnitude, y / magnitude, z / magnitude) : this;
	}

	public struct Quaternion { public float x, y, z, w; }

	public class Object
	{
		public string name;
		/// <summary>
		/// Unity also accepts a Component and keeps its GameObject; this cast throws for anything
		/// but a GameObject.
		/// </summary>
		public static void DontDestroyOnLoad (Object target) => EngineLoop.persistent.Add ((GameObject) target);
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf = true;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component> ();

		public GameObject (string name) { this.name = name; transform = AddComponent<Transform> (); }
		public GameObject gameObject => this;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Unity runs Awake and OnEnable on activation at once; here newly shown scripts get Awake
		/// and Start only at the next Step.
		/// </summary>
		public void SetActive (bool value) { activeSelf = value; }
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public IEnumerable<Component> GetComponents () => components;
		public T AddComponent<T> () where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add (c);
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
		public override string ToString () => GetType ().Name;
	}

	public class Transform : Component
	{
		public Vector3 position, forward = new Vector3 (0, 0, 1);
		public Quaternion rotation;
		public Transform parent { get; private set; }
		readonly List<Transform> children = new List<Transform> ();

		public Transform GetChild (int index) => children [index];
		public void SetParent (Transform p) { parent?.children.Remove (this); parent = p; p?.children.Add (this); }
		/// <summary>Turns to face the point; forward is the direction it now faces.</summary>
		public void LookAt (Vector3 worldPosition) { forward = (worldPosition - position).normalized; }
		/// <summary>This transform and all below it, depth first.</summary>
		public IEnumerable<Transform> Walk () => new [] { this }.Concat (children.SelectMany (c => c.Walk ()));
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		public override string ToString () => GetType ().Name + (enabled ? "" : " (disabled)");
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		/// <summary>Runs the named IEnumerator method of this script to its first yield; EngineLoop runs the rest.</summary>
		public void StartCoroutine (string methodName) => EngineLoop.Run ((IEnumerator) EngineLoop.Call (this, methodName));
	}

	public class WaitForSeconds
	{
		public readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class Collider : Component { }
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public override string ToString () => isKinematic ? "Rigidbody (kinematic)" : "Rigidbody";
	}

	public class Material : Object { public Material (string name) { this.name = name; } }
	public class AudioClip : Object { public AudioClip (string name) { this.name = name; } }

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		public override string ToString () => "Renderer " + sharedMaterial?.name + (enabled ? "" : " (disabled)");
	}

	public class Animator : Behaviour
	{
		public string lastTrigger;
		public void SetTrigger (string name) { lastTrigger = name; }
		public override string ToString () => ("Animator " + lastTrigger).TrimEnd ();
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public bool isPlaying;
		public AudioClip clip, lastPlayed;
		public void Play () { isPlaying = true; lastPlayed = clip; }
		public void Stop () { isPlaying = false; }
		public void PlayOneShot (AudioClip oneShot) { lastPlayed = oneShot; }
		public override string ToString () => FormattableString.Invariant ($"AudioSource volume {volume:0.##}{(isPlaying ? " playing" : "")}{(lastPlayed != null ? ", last " + lastPlayed.name : "")}");
	}

	public static class Mathf { public static float Floor (float f) => MathF.Floor (f); }

	public static class Time
	{
		public static float timeScale = 1;
		/// <summary>The current frame's time times timeScale.</summary>
		public static float deltaTime { get; internal set; }
	}

	public static class Application
	{
		public static string openedURL;
		public static bool quitRequested;
		public static void OpenURL (string url) { openedURL = url; Console.WriteLine ("URL opened: " + url); }
		/// <summary>
		/// Only sets a flag; Unity would close the player.
		/// </summary>
		public static void Quit () { quitRequested = true; Console.WriteLine ("quit"); }
	}

	/// <summary>Kept as key=value lines in playerprefs.txt in the working directory.</summary>
	public static class PlayerPrefs
	{
		const string file = "playerprefs.txt";
		static Dictionary<string, string> prefs;
		static Dictionary<string, string> Prefs => prefs ??= File.Exists (file)
			? File.ReadAllLines (file).Select (l => l.Split ('=', 2)).ToDictionary (p => p [0], p => p [1])
			: new Dictionary<string, string> ();

		static string Get (string key) => Prefs.TryGetValue (key, out var v) ? v : null;
		static void Set (string key, IFormattable value) => Set (key, value.ToString (null, CultureInfo.InvariantCulture));
		/// <summary>
		/// Every Set rewrites the whole file at once, whereas Unity writes prefs to disk on Save or
		/// on quit.
		/// </summary>
		static void Set (string key, string value)
		{
			Prefs [key] = value;
			File.WriteAllLines (file, Prefs.Select (p => p.Key + "=" + p.Value));
		}
		public static int GetInt (string key, int defaultValue = 0) => Get (key) is string v ? int.Parse (v) : defaultValue;
		public static float GetFloat (string key, float defaultValue = 0) => Get (key) is string v ? float.Parse (v, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString (string key, string defaultValue = "") => Get (key) ?? defaultValue;
		public static void SetInt (string key, int value) => Set (key, value);
		public static void SetFloat (string key, float value) => Set (key, value);
		public static void SetString (string key, string value) => Set (key, value);
		public static void DeleteAll () { Prefs.Clear (); File.Delete (file); }
	}

	/// <summary>
	/// The engine's own part: the loaded scene, Awake then Start on the scripts of active objects, each
	/// frame Update and the running coroutines, and trigger delivery as the physics would do it.
	/// </summary>
	public static class EngineLoop
	{
		internal static readonly List<GameObject> persistent = new List<GameObject> ();
		static readonly List<GameObject> roots = new List<GameObject> ();
		static readonly List<(IEnumerator body, float wait)> routines = new List<(IEnumerator, float)> ();

		public static IEnumerable<GameObject> Roots => roots;

		/// <summary>Replaces the scene (objects kept by DontDestroyOnLoad stay) and starts its scripts.</summary>
		public static void Load (GameObject scene)
		{
			roots.Clear ();
			roots.AddRange (persistent);
			roots.Add (scene);
			routines.Clear ();
			Wake ();
		}

		static List<MonoBehaviour> Scripts () => roots.SelectMany (r => r.transform.Walk ())
			.Where (t => t.gameObject.activeInHierarchy)
			.SelectMany (t => t.gameObject.components.OfType<MonoBehaviour> ()).ToList ();

		static void Wake ()
		{
			var scripts = Scripts ();
			foreach (var s in scripts.Where (s => !s.awoken)) { s.awoken = true; Call (s, "Awake"); }
			foreach (var s in scripts.Where (s => s.enabled && !s.started)) { s.started = true; Call (s, "Start"); }
		}

		/// <summary>One frame of the given length.</summary>
		public static void Step (float seconds)
		{
			Wake ();
			Time.deltaTime = seconds * Time.timeScale;
			foreach (var s in Scripts ().Where (s => s.enabled))
				Call (s, "Update");
			foreach (var r in routines.ToList ()) {
				routines.Remove (r);
				if (r.wait - Time.deltaTime > 0)
					routines.Add ((r.body, r.wait - Time.deltaTime));
				else
					Run (r.body);
			}
		}

		internal static void Run (IEnumerator body)
		{
			if (body.MoveNext ())
				routines.Add ((body, (body.Current as WaitForSeconds)?.seconds ?? 0));
		}

		/// <summary>Two colliders meet: each object's scripts get OnTriggerEnter with the other's collider.</summary>
		public static void Trigger (GameObject a, GameObject b)
		{
			foreach (var (self, other) in new [] { (a, b), (b, a) })
				foreach (var s in self.components.OfType<MonoBehaviour> ().ToList ())
					Call (s, "OnTriggerEnter", other.GetComponent<Collider> ());
		}

		internal static object Call (MonoBehaviour script, string method, params object [] args)
		{
			var m = script.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m?.Invoke (script, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
		public override string ToString () => $"Text \"{text}\"";
	}

	public class Slider : Behaviour
	{
		public float value;
		public override string ToString () => FormattableString.Invariant ($"Slider {value:0.##}");
	}

	public class ScrollRect : Behaviour
	{
		public float horizontalNormalizedPosition;
		public override string ToString () => FormattableString.Invariant ($"ScrollRect {horizontalNormalizedPosition:0.##}");
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static string requestedScene;
		/// <summary>
		/// Only records the name; Game.Run builds the scene after the command, where Unity loads it
		/// itself.
		/// </summary>
		public static void LoadScene (string sceneName) { requestedScene = sceneName; Console.WriteLine ("scene loaded: " + sceneName); }
	}
}
