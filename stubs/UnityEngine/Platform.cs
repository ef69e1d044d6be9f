// Stand-in for Unity 4's UnityEngine platform classes: PlayerPrefs, Application, Time, Input, GUI, Screen,
// SystemInfo, Debug. Folders come from TORSATO_DATA_PATH / TORSATO_CACHE_PATH.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_values;
		static string s_file;

		static Dictionary<string, string> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (file != s_file)
				{
					s_file = file;
					s_values = File.Exists(file)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
						: new Dictionary<string, string>();
				}
				return s_values;
			}
		}

		public static string GetString(string key, string defaultValue)
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			// Every SetString writes the whole JSON file at once, while Unity keeps changes in
			// memory until PlayerPrefs.Save or quit.
			Save();
		}

		static void Save()
		{
			string json = JsonSerializer.Serialize(Values);
			File.WriteAllText(s_file, json);
		}
	}

	public static class Application
	{
		public static string persistentDataPath { get { return Folder("TORSATO_DATA_PATH", "data"); } }
		public static string temporaryCachePath { get { return Folder("TORSATO_CACHE_PATH", "cache"); } }

		static string Folder(string variable, string leaf)
		{
			string path = Environment.GetEnvironmentVariable(variable);
			if (string.IsNullOrEmpty(path))
				path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".torsato", leaf);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// Platform and language are fixed here, whereas Unity reports those of the running device.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }

		/// <summary>
		/// Unity opens the URL in a browser; this only prints it.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void Quit() { Engine.QuitRequested = true; }
		public static void LoadLevel(string name) { Engine.QueueLevel(name); }
	}

	public static class Time
	{
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		static float s_last = -1f;

		/// <summary>
		/// This reads the stopwatch live, while Unity's Time.time stays fixed for the whole frame.
		/// </summary>
		public static float time { get { return (float)s_clock.Elapsed.TotalSeconds; } }
		public static float deltaTime { get; private set; }

		internal static void BeginFrame()
		{
			float now = time;
			deltaTime = s_last < 0f ? 1f / 30f : Math.Min(now - s_last, 1f / 3f);
			s_last = now;
		}
	}

	public static class Input
	{
		static HashSet<KeyCode> s_next = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();

		/// <summary>
		/// Pointer, tilt and axes always read zero here, unlike Unity's device input.
		/// </summary>
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static float GetAxis(string axisName) { return 0f; }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return s_down.Contains(KeyCode.Mouse0 + button); }

		public static void SimulateKey(KeyCode key) { s_next.Add(key); }
		public static void SimulateTap() { s_next.Add(KeyCode.Mouse0); }

		internal static void BeginFrame()
		{
			s_down = s_next;
			s_next = new HashSet<KeyCode>();
		}

		internal static void EndFrame() { s_down.Clear(); }
	}

	public static class GUI
	{
		static readonly List<string> s_pressed = new List<string>();

		public static bool Button(Rect position, string text) { return s_pressed.Remove(text); }
		public static void Box(Rect position, string text) { }
		public static void Label(Rect position, string text) { }

		public static void SimulateButton(string caption) { s_pressed.Add(caption); }
	}

	public static class Screen
	{
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		static bool Landscape { get { return orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight; } }
		public static int width { get { return Landscape ? 1334 : 750; } }
		public static int height { get { return Landscape ? 750 : 1334; } }
	}

	public static class SystemInfo
	{
		// one device per save folder, so that each save is its own user on the server stand-in
		public static string deviceUniqueIdentifier { get { return System.Convert.ToHexString( System.Security.Cryptography.SHA1.HashData( System.Text.Encoding.UTF8.GetBytes( Application.persistentDataPath ) ) ).ToLowerInvariant(); } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		public static string deviceModel { get { return "Console Player"; } }
		public static string deviceName { get { return "console"; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Write("[Log] ", message); }
		public static void LogWarning(object message) { Write("[Warning] ", message); }
		public static void LogError(object message) { Write("[Error] ", message); }

		static void Write(string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(prefix + text.Replace("\r", "").Replace("\n", "\\n"));
		}
	}
}
