// Stand-in for Unity's platform services (engine not rebuilt): input fed by Host, the screen, the application,
// and PlayerPrefs kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Advance takes at most one queued finger event per call and makes it the single touch; that
	/// touch also sets mousePosition and answers the mouse-button queries. PlayerPrefs load lazily
	/// and reload whenever persistentDataPath changes.
	/// </summary>
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static readonly Queue<(TouchPhase phase, Vector2 p)> events = new Queue<(TouchPhase, Vector2)>();
		internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static bool down;
		static Touch touch;
		public static bool multiTouchEnabled = true, simulateMouseWithTouches = true;

		// One queued finger event per frame; a touch with no news becomes Stationary, an ended one goes away.
		internal static void Advance()
		{
			keysUp.Clear();
			keysUp.UnionWith(pendingKeys);
			pendingKeys.Clear();
			if (events.Count > 0)
			{
				var (phase, p) = events.Dequeue();
				Vector2 last = down ? touch.position : (Vector2)mousePosition;
				if (phase == TouchPhase.Ended) p = last;
				touch = new Touch { phase = phase, position = p, deltaPosition = phase == TouchPhase.Moved ? p - last : Vector2.zero };
				down = true;
				mousePosition = p;
			}
			else if (down)
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) down = false;
				else { touch.phase = TouchPhase.Stationary; touch.deltaPosition = Vector2.zero; }
			}
		}

		/// <summary>
		/// At most one touch is ever reported, and only button 0 answers the mouse queries below,
		/// unlike Unity, which tracks several fingers and buttons.
		/// </summary>
		public static int touchCount => down ? 1 : 0;
		public static Touch GetTouch(int index) => down && index == 0 ? touch : throw new ArgumentException("Index out of bounds.");
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) => button == 0 && down && touch.phase == TouchPhase.Began;
		public static bool GetMouseButtonUp(int button) => button == 0 && down && touch.phase == TouchPhase.Ended;
		public static bool GetMouseButton(int button) => button == 0 && down && touch.phase != TouchPhase.Ended;
		public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static Resolution currentResolution => new Resolution { width = width, height = height };
		/// <summary>
		/// The fullscreen argument is ignored.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public static class Application
	{
		static string dataPath;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate { get; set; } = -1;
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(dataPath ??= Path.Combine(Path.GetTempPath(), "unity-persistent-data")); return dataPath; }
			// Unity's persistentDataPath is read-only; here it can be set.
			set => dataPath = value;
		}
		public static void Quit() { Host.QuitRequested = true; Host.Log?.Invoke("Application.Quit"); }
		public static void OpenURL(string url) => Host.Log?.Invoke($"OpenURL: {url}");
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string loadedFrom;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null && loadedFrom == FilePath) return prefs;
				prefs = new Dictionary<string, object>();
				loadedFrom = FilePath;
				if (File.Exists(loadedFrom))
					foreach (var p in JsonDocument.Parse(File.ReadAllText(loadedFrom)).RootElement.EnumerateObject())
						foreach (var kv in p.Value.EnumerateObject())
							prefs[kv.Name] = p.Name == "int" ? kv.Value.GetInt32() : p.Name == "float" ? kv.Value.GetSingle() : (object)kv.Value.GetString();
				return prefs;
			}
		}
		/// <summary>
		/// Every set rewrites the whole file at once, whereas Unity writes to disk on Save or quit.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = value; Save(); }
		static T Get<T>(string key, T fallback) => Prefs.TryGetValue(key, out var v) && v is T t ? t : fallback;

		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
		public static void Save()
		{
			var file = new Dictionary<string, Dictionary<string, object>> { ["int"] = new(), ["float"] = new(), ["string"] = new() };
			foreach (var kv in Prefs) file[kv.Value is int ? "int" : kv.Value is float ? "float" : "string"][kv.Key] = kv.Value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
