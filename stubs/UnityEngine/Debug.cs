// Stand-in for the Unity engine (host): Debug (writes to the console and raises Application's log events).
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		static readonly object gate = new object();

		static void Write(LogType type, string text, string stackTrace)
		{
			lock (gate)
			{
				Console.WriteLine((type == LogType.Log ? text : "[" + type + "] " + text) + (type == LogType.Exception ? "\n" + stackTrace : ""));
				Application.RaiseLog(text, stackTrace, type);
			}
		}

		// The player runs as a release build.
		public static bool isDebugBuild => false;

		public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", "");
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", "");
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", "");
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");

		/// <summary>
		/// Draws nothing here. In Unity the line shows in the Scene view, and in the Game view when
		/// gizmos are on.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
	}
}
