// Stand-in for the Unity engine (host): Input, Touch, Screen, SystemInfo, Handheld, Random, LayerMask (a device whose touches the host hands in; no mouse or keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// The touches handed in for the coming frames (one finger's, one a frame) and this frame's.
		static readonly Queue<(Vector2 position, TouchPhase phase)> coming = new Queue<(Vector2, TouchPhase)>();
		static Touch? current;
		static Vector2 lastPosition;

		internal static void HandIn(Vector2 position, TouchPhase phase) => coming.Enqueue((position, phase));

		// The frame loop's step: this frame's touch is the next one handed in, if any.
		internal static void NextFrame()
		{
			current = null;
			if (coming.Count == 0) return;
			var (position, phase) = coming.Dequeue();
			current = new Touch { fingerId = 0, position = position, phase = phase, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : position - lastPosition };
			lastPosition = position;
		}

		internal static void Clear() { coming.Clear(); current = null; }

		public static int touchCount => current == null ? 0 : 1;
		public static Touch GetTouch(int index) => index == 0 && current != null ? current.Value : throw new ArgumentException("Index out of bounds.");
		public static Vector3 mousePosition => Vector3.zero;
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
		public static bool GetKey(KeyCode key) => false;
		public static bool GetKeyDown(KeyCode key) => false;
	}

	public static class Screen
	{
		public static int width => 720;
		public static int height => 1280;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Linux PC";
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static string deviceUniqueIdentifier => Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public static class Handheld
	{
		// no movie player: the movie counts as played at once
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { }
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, ScaleMode scalingMode) { }
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static int Range(int min, int max) => min == max ? min : min < max ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
				return v;
			}
		}
	}

	public struct LayerMask
	{
		// the built-in layers; the project's own layers get numbers from 8 up as they are first named
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = names.IndexOf(layerName);
			if (i >= 0) return i;
			if (names.Count >= 32) return -1;
			names.Add(layerName);
			return names.Count - 1;
		}
		public static string LayerToName(int layer) => layer >= 0 && layer < names.Count ? names[layer] : "";
	}
}
