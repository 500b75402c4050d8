// Stand-in for UnityEngine (Unity engine): Time, Debug, Application, Screen, SystemInfo, PlayerPrefs, Handheld.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Frame time: advanced by EngineHost.RunFrame with a fixed step.</summary>
	public static class Time
	{
		internal static double levelLoadTime;
		public static float time { get { return (float)EngineHost.time; } }
		public static float unscaledTime { get { return (float)EngineHost.unscaledTime; } }
		/// <summary>
		/// Returns the same value as unscaledTime rather than a wall-clock reading as in Unity, so
		/// it does not advance within a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)EngineHost.unscaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)(EngineHost.time - levelLoadTime); } }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = EngineHost.frameStep;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	/// <summary>Logs to standard output.</summary>
	public static class Debug
	{
		/// <summary>
		/// Always true here. In Unity it is true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			Console.Out.WriteLine(prefix + text);
		}
		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception, null); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception, context); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
		German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
		Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
		ChineseTraditional, Unknown, Hungarian = 18
	}

	public static class Application
	{
		public static string identifier { get; set; } = "com.example.game";
		public static string version { get; set; } = "1.0.0";
		/// <summary>
		/// Settable, with Android by default. Unity's platform is read-only and reports the real
		/// runtime.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		/// <summary>
		/// Always true here. Unity returns false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(EngineHost.persistentDataPath); return EngineHost.persistentDataPath; }
		}
		public static string temporaryCachePath
		{
			get { var p = Path.Combine(EngineHost.persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; }
		}

		/// <summary>URLs the program asked to open (it has no browser): logged and kept.</summary>
		public static readonly List<string> openedUrls = new List<string>();
		public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL: " + url); }
		public static void Quit() { EngineHost.quitRequested = true; Debug.Log("Application.Quit"); }

		// Scenes
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isLoadingLevel { get; internal set; }
		public static void LoadLevel(string name) { EngineHost.LoadScene(name, false); }
		public static void LoadLevelAdditive(string name) { EngineHost.LoadScene(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return LoadAsync(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return LoadAsync(name, true); }
		static AsyncOperation LoadAsync(string name, bool additive)
		{
			var op = new AsyncOperation();
			isLoadingLevel = true;
			op.pending = () => { EngineHost.LoadScene(name, additive); isLoadingLevel = false; };
			op.Schedule();
			return op;
		}
	}

	/// <summary>An operation finished by the frame loop (scene load, asset load); coroutines wait on it.</summary>
	public class AsyncOperation : YieldInstruction, IWaitable
	{
		internal Action pending;
		/// <summary>When set, polled by isDone; true finishes the operation (web requests).</summary>
		internal Func<bool> poll;
		bool done;
		float prog;
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public bool isDone { get { if (!done && poll != null && poll()) Complete(); return done; } }
		public float progress { get { return isDone ? 1f : prog; } }
		/// <summary>
		/// A handler added after completion is never called here. Unity calls such a handler at
		/// once.
		/// </summary>
		public event Action<AsyncOperation> completed;
		bool IWaitable.IsReady { get { return isDone; } }

		/// <summary>Runs the work at the next frame (when activation is allowed), then is done.</summary>
		internal void Schedule()
		{
			EngineHost.nextFrame.Add(Step);
		}
		void Step()
		{
			if (!allowSceneActivation) { prog = 0.9f; EngineHost.nextFrame.Add(Step); return; }
			try { pending?.Invoke(); }
			finally { Complete(); }
		}
		internal void Complete()
		{
			done = true;
			completed?.Invoke(this);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height are settable fixed values and dpi is constant. In Unity they report the
		/// real display and cannot be set this way.
		/// </summary>
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
		public static float dpi { get { return 326f; } }
	}

	public static class SystemInfo
	{
		public static int maxTextureSize { get { return 4096; } }
	}

	public static class Handheld
	{
		/// <summary>
		/// Does nothing here. On a Unity handheld build it vibrates the device.
		/// </summary>
		public static void Vibrate() { }
		public static void PlayFullScreenMovie(string path, Color bgColor) { Debug.Log("PlayFullScreenMovie: " + path); }
	}

	/// <summary>Key/value store saved to playerprefs.txt under the persistent data path (written at each change, so a killed run keeps it).</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(EngineHost.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath) Load();
				return values;
			}
		}

		static void Load()
		{
			values = new Dictionary<string, object>();
			loadedFrom = FilePath;
			if (!File.Exists(loadedFrom)) return;
			foreach (var line in File.ReadAllLines(loadedFrom))
			{
				var parts = line.Split('\t');
				if (parts.Length < 3) continue;
				string key = Unescape(parts[0]), v = Unescape(parts[2]);
				switch (parts[1])
				{
					case "i": values[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
					case "f": values[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
					default: values[key] = v; break;
				}
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		public static void Save()
		{
			Directory.CreateDirectory(EngineHost.persistentDataPath);
			var lines = Values.Select(kv =>
				Escape(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" +
				Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
			File.WriteAllLines(FilePath, lines);
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
	}
}
