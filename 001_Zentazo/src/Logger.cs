/*
 * Sends messages to Unity's console by severity, prefixing each with the loaded scene name and a
 * bracketed tag. The short overloads pass an empty tag and a fixed severity to the full Log.
 */
using System.Diagnostics;
using UnityEngine;

namespace Zentazo
{
	public static class Logger
	{
		private const string DefaultTag = "";

		private delegate void DebugLogDelegate(object message, Object context);

		/// <summary>
		/// Calls to this method, including evaluation of their arguments, are compiled in only
		/// where UNITY_EDITOR or Dev is defined.
		/// </summary>
		[Conditional("UNITY_EDITOR"), Conditional("Dev")]
		public static void Log(string tag, object message, LogType logType = LogType.Log, Object context = null)
		{
			DebugLogDelegate debugLogDelegate = null;
			// Error and Warning use their matching console call; any other LogType, such as Assert
			// or Exception, falls back to plain Log.
			switch (logType)
			{
			case LogType.Error:
				debugLogDelegate = UnityEngine.Debug.LogError;
				break;
			case LogType.Warning:
				debugLogDelegate = UnityEngine.Debug.LogWarning;
				break;
			default:
				debugLogDelegate = UnityEngine.Debug.Log;
				break;
			}

			if (debugLogDelegate != null)
				debugLogDelegate(string.Format("{0} [{1}] {2}", Application.loadedLevelName, tag, message ?? "null"), context);
		}

		[Conditional("UNITY_EDITOR"), Conditional("Dev"), Conditional("Dev2")]
		public static void Log(object value, Object context = null)
		{
			// With the empty tag, "hello" logged in scene Main prints as "Main [] hello".
			Log(DefaultTag, value, LogType.Log, context);
		}

		[Conditional("UNITY_EDITOR"), Conditional("Dev"), Conditional("Dev2")]
		public static void LogError(object value, Object context = null)
		{
			Log(DefaultTag, value, LogType.Error, context);
		}

		[Conditional("UNITY_EDITOR"), Conditional("Dev"), Conditional("Dev2")]
		public static void LogWarning(object value, Object context = null)
		{
			Log(DefaultTag, value, LogType.Warning, context);
		}
	}
}
