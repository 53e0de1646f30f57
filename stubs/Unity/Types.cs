// Stand-in for the Unity engine: value types, the static engine services (Debug, Application,
// Screen, Time, Input, Resources), the camera, sprites and the Android bridge. Not Unity; only what
// the project calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
	public partial struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return ((Vector3)this).ToString(); }
	}

	public partial struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 v && v == this; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
		/// <summary>
		/// Prints only x and y, to at most two decimals, unlike Unity, whose Vector3.ToString
		/// includes z.
		/// </summary>
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", x, y); }
	}

	public partial struct Quaternion
	{
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
	}

	public partial struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
		public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
		public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
		public static bool operator !=(Color x, Color y) { return !(x == y); }
		public override bool Equals(object o) { return o is Color c && c == this; }
		public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }
		/// <summary>
		/// Prints a bare tuple, unlike Unity, which prefixes "RGBA" and uses fixed decimals.
		/// </summary>
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.##},{1:0.##},{2:0.##},{3:0.##})", r, g, b, a); }
	}

	public static partial class Mathf
	{
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
	}

	public static partial class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("[Warning] " + message); }
		public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static partial class Application
	{
		public static int targetFrameRate = -1;
		/// <summary>
		/// A settable field that stays LAN unless changed, unlike Unity, where this read-only
		/// property reports the device's real connection.
		/// </summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// The system temp folder stands in here for Unity's per-application storage folder.
		/// </summary>
		public static string persistentDataPath = Path.GetTempPath();
		/// <summary>
		/// Language and version are fixed here; Unity reads them from the device and the player
		/// settings.
		/// </summary>
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static string version = "1.0";

		public static void OpenURL(string url)
		{
			// Only records and prints the URL; Unity opens it in the device's browser or handler.
			Host.OpenedUrls.Add(url);
			Console.WriteLine("[OpenURL] " + url);
		}

		public static void Quit()
		{
			Console.WriteLine("[Quit]");
			// Sets a flag and prints instead of closing the application as Unity does.
			Host.QuitRequested = true;
		}
	}

	public static partial class Screen
	{
		/// <summary>
		/// Settable fields with a fixed portrait default, unlike Unity, which reports the real
		/// display size.
		/// </summary>
		public static int width = 1080, height = 1920;
	}

	public static partial class Time
	{
		public static float time, unscaledTime, timeScale = 1f;
		public static int frameCount;
		/// <summary>
		/// Follows the stepped unscaledTime here rather than the real clock that Unity reads.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }

		internal static void Reset() { time = unscaledTime = 0; timeScale = 1; frameCount = 0; }

		internal static void Step(float dt)
		{
			frameCount++;
			unscaledTime += dt;
			time += dt * timeScale;
		}
	}

	public static partial class Input
	{
		public static bool multiTouchEnabled = true;
		public static Vector3 mousePosition;
		private static bool down, up;

		/// <summary>
		/// Only button 0 can report here, and only from the event passed to NextFrame, not from a
		/// real mouse or touch as in Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

		internal static void Reset() { down = up = false; mousePosition = Vector3.zero; }

		// kind: 0 press, 1 move, 2 release, anything else: no change this frame.
		internal static void NextFrame((int kind, Vector3 pos)? e)
		{
			down = up = false;
			if (e == null || e.Value.kind > 2) return;
			mousePosition = e.Value.pos;
			down = e.Value.kind == 0;
			up = e.Value.kind == 2;
		}
	}

	public partial class Camera : Component
	{
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f);
		public float orthographicSize = 5f;

		public static Camera main
		{
			get { return Host.Live().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}

		private float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			// Treats the camera as orthographic, unrotated and facing along z, unlike Unity, which
			// also handles perspective and rotated cameras.
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3(Screen.width / 2f + (w.x - c.x) / UnitsPerPixel, Screen.height / 2f + (w.y - c.y) / UnitsPerPixel, w.z - c.z);
		}
	}

	public partial class Sprite : Object { }

	public partial class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public partial class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	/// <summary>
	/// Loads from the Resources folder beside the program: a prefab (path.prefab, the plain format
	/// below), a text asset (path.txt or path.json) or, for any other file, a blank sprite.
	/// Prefab: one object a line, two spaces of indent per level: [-]Name [Comp1 field=value, Comp2] "text";
	/// a leading '-' makes the object inactive; the text goes to the object's Text or InputField.
	/// </summary>
	public static partial class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		private static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		public static Object Load(string path)
		{
			Object found;
			if (cache.TryGetValue(path, out found)) return found;
			string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
				? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			switch (Path.GetExtension(file))
			{
				case ".prefab": found = LoadPrefab(File.ReadAllLines(file)); break;
				case ".txt": case ".json": found = new TextAsset { text = File.ReadAllText(file) }; break;
				default: found = new Sprite(); break;
			}
			if (!(found is GameObject)) found.name = Path.GetFileName(path);
			return cache[path] = found;
		}

		/// <summary>
		/// Frees nothing in this stub, unlike Unity, which unloads assets that are no longer
		/// referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		private static GameObject LoadPrefab(string[] lines)
		{
			var stack = new List<GameObject>();
			GameObject root = null;
			Host.BuildingAsset = true;
			try
			{
				foreach (string raw in lines)
				{
					string line = raw.TrimEnd();
					if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
					int depth = (line.Length - line.TrimStart().Length) / 2;
					line = line.Trim();
					string text = null;
					int q = line.IndexOf('"');
					if (q >= 0) { text = line.Substring(q + 1, line.LastIndexOf('"') - q - 1).Replace("\\n", "\n").Replace("\\\"", "\""); line = line.Substring(0, q).Trim(); }
					string comps = null;
					int b = line.IndexOf('[');
					if (b >= 0) { comps = line.Substring(b + 1, line.IndexOf(']') - b - 1); line = line.Substring(0, b).Trim(); }
					var go = new GameObject(line.TrimStart('-'));
					if (line.StartsWith("-")) go.SetActive(false);
					if (depth > 0) go.transform.SetParent(stack[depth - 1].transform, false); else root = go;
					if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
					stack.Add(go);
					foreach (string[] c in (comps ?? "").Split(',').Select(s => s.Trim().Split(' ')).Where(c => c[0].Length > 0))
					{
						Component added = go.AddComponent(FindType(c[0]));
						foreach (string[] kv in c.Skip(1).Select(f => f.Split('=')))
						{
							var field = added.GetType().GetField(kv[0]);
							field.SetValue(added, Convert.ChangeType(kv[1], field.FieldType, CultureInfo.InvariantCulture));
						}
					}
					if (text != null)
					{
						Text t = go.GetComponent<Text>();
						if (t != null) t.text = text; else go.GetComponent<InputField>().text = text;
					}
				}
			}
			finally { Host.BuildingAsset = false; }
			return root;
		}

		private static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
				.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
				?? throw new Exception("Prefab names an unknown component: " + name);
		}
	}

	public partial class AndroidJavaClass : IDisposable
	{
		public static readonly List<string> Calls = new List<string>();
		private readonly string className;

		public AndroidJavaClass(string className) { this.className = className; }

		public void CallStatic(string methodName, params object[] args)
		{
			// Only records and prints the call and ignores its arguments, unlike Unity, which
			// invokes the Java static method.
			Calls.Add(className + "." + methodName);
			Console.WriteLine("[Android] " + className + "." + methodName);
		}

		public void Dispose() { }
	}
}

namespace UnityEngine.SceneManagement
{
	public partial struct Scene { public string name; }

	public static partial class SceneManager
	{
		public static event Action<Scene, Scene> activeSceneChanged;
	}
}

namespace UnityEngine.EventSystems
{
	public partial class EventSystem : Component { }
}
