// Stand-in for the Unity engine (host): Application.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		static LogCallback registered, registeredThreaded;
		public static void RegisterLogCallback(LogCallback handler) { registered = handler; }
		public static void RegisterLogCallbackThreaded(LogCallback handler) { registeredThreaded = handler; }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
			logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
			registered?.Invoke(condition, stackTrace, type);
			registeredThreaded?.Invoke(condition, stackTrace, type);
		}

		/// <summary>
		/// Always LinuxPlayer, and isEditor is always false, whatever machine the code runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static string version => "1.0";
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

		public static string loadedLevelName => EngineHost.currentScene;
		public static void LoadLevel(string name) => EngineHost.RequestScene(name, null);
		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			EngineHost.RequestScene(name, op);
			return op;
		}
		public static void Quit() => EngineHost.Quit();
		public static event System.Action quitting;
		internal static void RaiseQuitting() => quitting?.Invoke();
		/// <summary>
		/// Only logs the address through Debug.Log. Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

		public static string dataPath => EngineHost.AssetsRoot;
		public static string streamingAssetsPath => Path.Combine(EngineHost.AssetsRoot, "StreamingAssets");
		public static string persistentDataPath => EngineHost.PersistentDataPath;
		public static string temporaryCachePath
		{
			get { var p = Path.Combine(EngineHost.PersistentDataPath, "cache"); Directory.CreateDirectory(p); return p; }
		}
	}
}
