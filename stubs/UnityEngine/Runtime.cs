// Stand-in for Unity's runtime services: Time (driven by PlayerLoop), Debug (to the console), Application,
// Random, PlayerPrefs (kept in a file), SystemInfo, Screen and Input (no device: nothing pressed).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch sClock = Stopwatch.StartNew();
		static float sTime;
		static float sDelta;
		static float sUnscaledDelta;
		static float sScale = 1f;

		internal static void Advance(float dt)
		{
			sUnscaledDelta = dt;
			sDelta = dt * sScale;
			sTime += sDelta;
		}

		public static float time { get { return sTime; } }
		internal static bool sInFixedStep;

		public static float deltaTime { get { return sInFixedStep ? fixedDeltaTime : sDelta; } }
		public static float smoothDeltaTime { get { return sDelta; } }
		public static float unscaledDeltaTime { get { return sUnscaledDelta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return sScale; } set { sScale = value; } }
		public static int frameCount { get { return PlayerLoop.FrameCount; } }
		public static float realtimeSinceStartup { get { return (float)sClock.Elapsed.TotalSeconds; } }
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }

		static void Write(string kind, object message)
		{
			Console.WriteLine(kind + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void Break() { }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		public static bool isPlaying { get { return true; } }

		// reachable while any network interface (the loopback one too: the game server stand-in is there) is not down
		public static NetworkReachability internetReachability
		{
			get
			{
				foreach (System.Net.NetworkInformation.NetworkInterface n in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
				{
					if (n.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Down && n.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.NotPresent)
						return NetworkReachability.ReachableViaLocalAreaNetwork;
				}
				return NetworkReachability.NotReachable;
			}
		}
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate { get; set; } = 30;
		public static bool runInBackground { get; set; }
		public static string version { get { return "1.0"; } }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA") ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string path = Path.Combine(persistentDataPath, "Cache");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath { get { return AppContext.BaseDirectory; } }

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}

		public static void Quit()
		{
			PlayerLoop.QuitRequested = true;
		}
	}

	public static class Random
	{
		static System.Random sRandom = new System.Random();

		public static int seed
		{
			set { sRandom = new System.Random(value); }
		}

		public static void InitState(int s)
		{
			sRandom = new System.Random(s);
		}

		public static float value { get { return (float)sRandom.NextDouble(); } }

		public static float Range(float min, float max)
		{
			return min + (float)sRandom.NextDouble() * (max - min);
		}

		public static int Range(int min, int max)
		{
			return min >= max ? min : sRandom.Next(min, max);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> sValues;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (sValues == null)
				{
					sValues = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return sValues;
			}
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static string GetString(string key) { return GetString(key, ""); }

		public static int GetInt(string key, int defaultValue)
		{
			string v;
			int r;
			return Values.TryGetValue(key, out v) && int.TryParse(v, out r) ? r : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string v;
			float r;
			return Values.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out r) ? r : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return Environment.GetEnvironmentVariable("UNITY_DEVICE_ID") ?? Environment.MachineName.ToLowerInvariant(); }
		}

		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string processorType { get { return Environment.ProcessorCount + " cores"; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static int graphicsMemorySize { get { return 0; } }
		public static string graphicsDeviceName { get { return "none"; } }
		public static string graphicsDeviceVersion { get { return "none"; } }
		public static int graphicsShaderLevel { get { return 0; } }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static int sleepTimeout { get; set; }
	}
}
