// Stand-in for the Unity engine (host): Animator, AnimationEvent, ParticleSystem, AnimationCurve (play nothing).
using System;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; set; }
	}

	public class Animator : Behaviour
	{
		float started = float.NaN;
		// A state "plays" one second from Play (or from the first query): normalizedTime then passes 1.
		public void Play(string stateName) => started = Time.time;
		/// <summary>
		/// layerIndex is ignored, and normalizedTime counts plain seconds since Play, whatever the
		/// state. In Unity it counts loops of the state's clip length.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (float.IsNaN(started)) started = Time.time;
			return new AnimatorStateInfo { normalizedTime = Time.time - started };
		}
	}

	public class AnimationEvent
	{
		public string stringParameter { get; set; }
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public bool isPlaying => playing;
		public bool loop { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public float startLifetime { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public void Play() => playing = true;
		public void Play(bool withChildren) => playing = true;
		public void Stop() => playing = false;
		public void Stop(bool withChildren) => playing = false;
		/// <summary>
		/// Emit does nothing here, so no particle appears. Unity's Emit spawns one particle with
		/// the given position, velocity, size, lifetime and colour.
		/// </summary>
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) { }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	// Hermite curve through keyframes (clamped before the first and after the last key).
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float t = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
		}
		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}
}
